/*
 * Backs a login and settings dialog that edits the enterprise configuration held in
 * ConfigurationInfo.CfgEntity and, on a first login, checks the card password (KakPWD) before
 * saving. The window is its own binding source: each property raises PropertyChanged, so the XAML
 * follows ErrMsg, TabControlEnable and the option dictionaries filled in the constructor.
 * Login_Click validates the input, then either saves at once through BusinessDataBiz.QyPzxxUpdate
 * or, when IsLogin is set, starts an STA worker that runs cmd_login, readCard and
 * KakPWDCheckCallback in that order. Those steps share the yhm, HID_RAND_CODE and dict fields and
 * TOAD_FrameworkInfomation.KAKState and CheckErrMsg, which the card handler writes and the
 * callback reads on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.ComponentModel;

using IXTATIX.Client.Log;
using IXTATIX.Client.Common;
using IXTATIX.Client.PopupWindow;
using System.Threading;
using MahApps.Metro.Controls;
using System.Text.RegularExpressions;
using WebBrowser = System.Windows.Forms.WebBrowser;
using HtmlElement = System.Windows.Forms.HtmlElement;
using HtmlElementCollection = System.Windows.Forms.HtmlElementCollection;
using WebBrowserReadyState = System.Windows.Forms.WebBrowserReadyState;
using WebBrowserDocumentCompletedEventHandler = System.Windows.Forms.WebBrowserDocumentCompletedEventHandler;
using WebBrowserDocumentCompletedEventArgs = System.Windows.Forms.WebBrowserDocumentCompletedEventArgs;

namespace IXTATIX.Client.UserInfo
{
    /// <summary>
    /// BraviViaUserLogin.xaml 的交互逻辑
    /// </summary>
    public partial class BraviViaUserLogin : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// 登录中
        /// </summary>
        private Visibility _Loading = Visibility.Collapsed;
        /// <summary>
        /// 标题
        /// </summary>
        private string _TxtTitle;

        /// <summary>
        /// 配置信息
        /// </summary>
        private ConfigEntity _ConfigInfo = new ConfigEntity();

        /// <summary>
        /// 提示消息
        /// </summary>
        private string _ErrMsg = string.Empty;

        /// <summary>
        /// 提示消息是否可见
        /// </summary>
        private Visibility _ErrMsgVisibility = Visibility.Collapsed;

        /// <summary>
        /// 是否可以查询凭证
        /// </summary>
        private bool _IsLogin = false;

        /// <summary>
        /// 申报咨询电话
        /// </summary>
        private string _Phone = string.Empty;

        /// <summary>
        /// Backs SettingRight, which the two-argument constructor sets from its visible argument.
        /// </summary>
        private Visibility _SettingRight = Visibility.Collapsed;

        /// <summary>
        /// Starts true; Login_Click clears it while the card check runs, and KakPWDCheckCallback
        /// sets it back in its finally block.
        /// </summary>
        private bool _TabControlEnable = true;

        /// <summary>
        /// Set in Window_Loaded to whether the configured SwCode is in the online area list.
        /// </summary>
        private bool _ZhfwptmmEnable=false;

        /// <summary>
        /// Filled by the constructor with keys -1, 0 and 1 to 28, so it holds 30 entries.
        /// </summary>
        private Dictionary<int, string> _DateCollection = new Dictionary<int, string>();

        /// <summary>
        /// 系统启动时间
        /// </summary>
        private Dictionary<int, string> _SystemStartDateCollection = new Dictionary<int, string>();

        /// <summary>
        /// Maps the keys 1, 2 and 3 to the three system names added in the constructor.
        /// </summary>
        private Dictionary<int, string> _CKFPTypeCollection = new Dictionary<int, string>();

        /// <summary>
        /// 报关单信息下载时间可选项集合
        /// </summary>
        private Dictionary<int, string> _DownloadBGDDateTimeOffset = new Dictionary<int, string>();

        /// <summary>
        /// 报关单信息下载小时数集合
        /// </summary>
        private Dictionary<int, string> _DownloadBGDHour = new Dictionary<int, string>();

        /// <summary>
        /// Shared by TabSelectedIndex and its alias PwdExpired.
        /// </summary>
        private int _TabSelectedIndex = 0;

        /// <summary>
        /// Only written by wb_cK_DocumentCompleted, which stores the sign data here; the variable
        /// of the same name in cmd_login is a separate local that hides this field.
        /// </summary>
        string result;
        /// <summary>
        /// HID_RAND_CODE, yhm and userCode are read from the input elements named hid_rand_code, id
        /// and kh on the page that cmd_login fetches; HID_RAND_CODE and yhm are then passed to the
        /// page script by wb_cK_DocumentCompleted.
        /// </summary>
        string HID_RAND_CODE;
        string yhm;
        string userCode;
        /// <summary>
        /// Cleared at the start of each card read and filled with retDetail, certNo, certUrl and
        /// signData only when the script reports success.
        /// </summary>
        Dictionary<string, string> dict = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so setters can run before any
        /// binding exists.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 登录中
        /// </summary>
        public Visibility Loading
        {
            get { return _Loading; }
            set
            {
                _Loading = value;
                OnPropertyChanged("Loading");
            }
        }
        /// <summary>
        /// 窗口标题
        /// </summary>
        public string TxtTitle
        {
            get { return _TxtTitle; }
            set
            {
                _TxtTitle = value;
                OnPropertyChanged("TxtTitle");
            }
        }

        /// <summary>
        /// 配置信息
        /// </summary>
        public ConfigEntity ConfigInfo
        {
            set
            {
                _ConfigInfo = value;
                OnPropertyChanged("ConfigInfo");
            }
            get { return this._ConfigInfo; }
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        public string ErrMsg
        {
            get { return _ErrMsg; }
            set
            {
                _ErrMsg = value;
                OnPropertyChanged("ErrMsg");
            }
        }

        /// <summary>
        /// 提示消息是否可见
        /// </summary>
        public Visibility ErrMsgVisibility
        {
            get { return _ErrMsgVisibility; }
            set
            {
                _ErrMsgVisibility = value;
                OnPropertyChanged("ErrMsgVisibility");
            }
        }

        /// <summary>
        /// 是否可以查询凭证
        /// </summary>
        public bool IsLogin
        {
            get { return _IsLogin; }
            set
            {
                _IsLogin = value;
                OnPropertyChanged("IsLogin");
            }
        }

        /// <summary>
        /// 申报咨询电话
        /// </summary>
        public string Phone
        {
            get { return _Phone; }
            set
            {
                _Phone = value;
                OnPropertyChanged("Phone");
            }
        }

        /// <summary>
        /// 登陆设置按钮是否显示
        /// </summary>
        public Visibility SettingRight
        {
            get { return _SettingRight; }
            set
            {
                _SettingRight = value;
                OnPropertyChanged("SettingRight");
            }
        }
        /// <summary>
        /// 设置是否可编辑
        /// </summary>
        public bool TabControlEnable
        {
            // Setting false shows the wait cursor and setting true restores the arrow. The cursor
            // change goes through Dispatcher.Invoke because KakPWDCheckCallback sets this property
            // from the worker thread in its finally block.
            get { return _TabControlEnable; }
            set
            {
                _TabControlEnable = value;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (_TabControlEnable)
                    {
                        this.Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        this.Cursor = Cursors.Wait;
                    }
                }));
                OnPropertyChanged("TabControlEnable");
            }
        }

        public bool ZhfwptmmEnable
        {
            get { return _ZhfwptmmEnable; }
            set  { _ZhfwptmmEnable = value; OnPropertyChanged("ZhfwptmmEnable");}
        }

        /// <summary>
        /// 报关单信息下载时间可选项集合
        /// </summary>
        public Dictionary<int, string> DateCollection
        {
            get { return _DateCollection; }
            set
            {
                _DateCollection = value;
                OnPropertyChanged("DateCollection");
            }
        }

        /// <summary>
        /// 系统启动时间
        /// </summary>
        public Dictionary<int, string> SystemStartDateCollection
        {
            get { return _SystemStartDateCollection; }
            set
            {
                _SystemStartDateCollection = value;
                OnPropertyChanged("SystemStartDateCollection");
            }
        }
        public Dictionary<int, string> CKFPTypeCollection
        {
            get { return _CKFPTypeCollection; }
            set
            {
                _CKFPTypeCollection = value;
                OnPropertyChanged("CKFPTypeCollection");
            }
        }
        /// <summary>
        /// 报关单信息下载时间可选项集合
        /// </summary>
        public Dictionary<int, string> DownloadBGDDateTimeOffset
        {
            get { return _DownloadBGDDateTimeOffset; }
            set
            {
                _DownloadBGDDateTimeOffset = value;
                OnPropertyChanged("DownloadBGDDateTimeOffset");
            }
        }

        /// <summary>
        /// 报关单信息下载小时数集合
        /// </summary>
        public Dictionary<int, string> DownloadBGDHour
        {
            get { return _DownloadBGDHour; }
            set
            {
                _DownloadBGDHour = value;
                OnPropertyChanged("DownloadBGDHour");
            }
        }

        public int TabSelectedIndex
        {
            get
            {
                return _TabSelectedIndex;
            }
            set
            {
                _TabSelectedIndex = value;
                OnPropertyChanged("TabSelectedIndex");
            }
        }

        /// <summary>
        /// 打开时显示的页：0 企业信息，1 登录信息，2 设置（申报下载管理打开此页）
        /// </summary>
        public int PwdExpired
        {
            // Reads and writes TabSelectedIndex, so a caller choosing the opening page and the
            // bound tab control share one value.
            get { return TabSelectedIndex; }
            set { TabSelectedIndex = value; }
        }

        /// <summary>
        /// 保存成功后是否把保存的配置交给所有者窗口（其 ConfigInfo）；调用方自行刷新时为 false
        /// </summary>
        public bool UpdateWindow { get; set; }
        /// <summary>
        /// 用户登录
        /// </summary>
        public BraviViaUserLogin()
        {
            // DataContext is the window itself, so bindings resolve against its properties; the
            // collections below are filled after this, and since they are changed in place without
            // PropertyChanged, the constructor is the point where their contents are set.
            InitializeComponent();
            this.DataContext = this;

            DateCollection.Add(-1, "不限");
            DateCollection.Add(0, "本天内");
            // Keys 1 to 28 give labels for 1 to 28 months; together with -1 and 0 above, the key
            // is the month count.
            for (int i = 1; i < 29; i++)
            {
                DateCollection.Add(i, i.ToString() + "个月内");
            }

            for (int i = 1; i < 29; i++)
            {
                SystemStartDateCollection.Add(i, "系统启动前" + i.ToString() + "个月");
            }

            CKFPTypeCollection.Add(1, "发票系统");
            CKFPTypeCollection.Add(2, "查验系统");
            CKFPTypeCollection.Add(3, "进销项系统");

            // One entry per hour of the day, keys 0 to 23.
            for (int i = 0; i < 24; i++)
            {
                DownloadBGDHour.Add(i, i.ToString() + "点");
            }

            // The loop bound 3 gives just two entries, keys 1 and 2.
            for (int i = 1; i < 3; i++)
            {
                DownloadBGDDateTimeOffset.Add(i, i.ToString() + "天");
            }
        }

        /// <summary>
        /// 编辑当前配置打开
        /// </summary>
        /// <param name="visible">设置页是否显示</param>
        /// <param name="isLogin">是否为首次登录（注册后）：以口岸卡登录校验，保存后记录登录并首次同步报关单，退出即退出程序</param>
        public BraviViaUserLogin(Visibility visible, bool isLogin)
            : this()
        {
            // Chains to the default constructor first, so the option collections already exist.
            // The configuration is replaced only when a saved CfgEntity exists; otherwise the
            // empty ConfigEntity from the field initializer stays bound.
            SettingRight = visible;
            IsLogin = isLogin;
            if (ConfigurationInfo.CfgEntity != null)
            {
                ConfigInfo = ConfigurationInfo.CfgEntity;
            }
        }
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtUserName.Focus();
            // Removes every hyphen from the configured phone, so a value such as 010-1234 is shown
            // as 0101234.
            Phone = Regex.Replace(ConfigInfo.Phone, "-", "");
            // GetOnlineAreas returns null when the area list cannot be fetched.
            List<string> onlineAreas = BusinessDataBiz.GetOnlineAreas();
            // A null area list is treated like a list without this SwCode, so the flag turns false
            // rather than throwing.
            ZhfwptmmEnable = onlineAreas != null && onlineAreas.Contains(ConfigInfo.SwCode);
            // Subscribing here rather than in XAML means selection changes made before Loaded do
            // not raise the warning; Window_Closed removes the same handler.
            cb_serviceStartTime.SelectionChanged += new SelectionChangedEventHandler(ComboBox_SelectionChanged);
        }
        /// <summary>
        /// onclose
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this detaches the
            // handler attached in Window_Loaded.
            cb_serviceStartTime.SelectionChanged -= new SelectionChangedEventHandler(ComboBox_SelectionChanged);
        }

        private void TxtCtrl_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            // Clears the message before validating, so only the first failing check below is
            // shown.
            ErrMsg = string.Empty;
            ErrMsgVisibility = Visibility.Hidden;
            if (string.IsNullOrEmpty(ConfigInfo.UserName))
            {
                ErrMsg = "请输入用户名";
                ErrMsgVisibility = Visibility.Visible;
                return;
            }
            if (string.IsNullOrEmpty(ConfigInfo.SkpPWD))
            {
                ErrMsg = "请输入税控盘密码";
                ErrMsgVisibility = Visibility.Visible;
                return;
            }
            // The length check trims KakPWD, but the pattern below tests the untrimmed value, so a
            // password with surrounding spaces passes this check and is then reported as holding
            // non-digit characters.
            if (ConfigInfo.KakPWD.Trim().Length != 8)
            {
                ErrMsg = "口岸卡密码长度错误，现在口岸卡密码为8位且仅包含数字。";
                ErrMsgVisibility = Visibility.Visible;
                return;
            }
            // The pattern demands a first digit from 1 to 9 followed only by digits; with the
            // length check above, 12345678 passes and 1234567a fails.
            if (!new Regex("^[1-9]\\d{0,999}$").IsMatch(ConfigInfo.KakPWD))
            {
                ErrMsg = "口岸卡密码包含了非数字字符（该口岸卡还是旧系统发行的，口岸卡密码只能包含数字）";
                ErrMsgVisibility = Visibility.Visible;
                return;
            }
            // The prompt appears only when Mail is empty; answering No sets Xthxsb to false, every
            // other path sets it true, and in both cases the login goes on below.
            if (string.IsNullOrEmpty(ConfigInfo.Mail) && PopupMSGBox.Show("登陆信息未填写邮箱，是否继续登陆？", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                PopupMSGBox.Show("XTHXSB_DISABLED_NOTICE");
                ConfigInfo.Xthxsb = false;
            }
            else
            {
                ConfigInfo.Xthxsb = true;
            }

            // On a first login the configuration is saved only after the card check succeeds,
            // inside KakPWDCheckCallback, so this path returns without touching the server.
            if (IsLogin)
            {
                // 首次登录：先以口岸卡登录校验，KakPWDCheckCallback 再修改企业配置、保存、记录登录并首次同步
                TabControlEnable = false;
                // cmd_login and KakPWDCheckCallback run one after the other on this thread, so the
                // callback always sees the KAKState left by the card read.
                Thread kakThread = new Thread(() =>
                {
                    cmd_login();
                    KakPWDCheckCallback();
                });
                // The WinForms WebBrowser controls created in cmd_login and readCard need a
                // single-threaded apartment; background status lets the process exit even if the
                // message pumps never finish.
                kakThread.SetApartmentState(ApartmentState.STA);
                kakThread.IsBackground = true;
                kakThread.Start();
                return;
            }

            // Any code other than 200 shows the server message and keeps the dialog open without
            // saving locally.
            var updateResult = BusinessDataBiz.QyPzxxUpdate(ConfigInfo);
            if (updateResult.code != 200)
            {
                ErrMsg = updateResult.msg;
                ErrMsgVisibility = Visibility.Visible; return;
            }
            // The local configuration is replaced and written only after the server update
            // succeeds.
            ConfigurationInfo.CfgEntity = ConfigInfo;

            ConfigurationInfo.SaveConfiguration();

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The owner is reached through dynamic, so an owner without a settable ConfigInfo
                // fails at run time; the assignment happens only when UpdateWindow is set.
                if (UpdateWindow && this.Owner != null)
                {
                    ((dynamic)this.Owner).ConfigInfo = ConfigurationInfo.CfgEntity;
                }
                this.DialogResult = true;
                this.Close();
            }));
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Outside a first login, cancelling just closes the dialog; during one, confirming
            // ends the whole process, first through Shutdown and then Environment.Exit(0).
            if (!IsLogin)
            {
                Close();
            }
            else
            {
                if (PopupMSGBox.Show("退出后将无法使用增值服务系统,是否退出?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }
            }
        }
        
        private void SettingFrame_click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownLoad_Click(object sender, RoutedEventArgs e)
        {
            // Opens the returned URL with the system's default handler; an empty or null result
            // does nothing.
            string url = BusinessDataBiz.GetXufeiUrl(ConfigInfo);
            if (!string.IsNullOrEmpty(url))
            {
                System.Diagnostics.Process.Start(url);
            }
        }

        private void OpenSQLogin(object sender,RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://sqcx.chinatax.gov.cn");
        }

        #region 清税控盘相关操作
        private void PNclearSKP()
        {
            // The phone number passed here is read from the Authorization section, Phone key of
            // the framework INI file and decrypted with BizFunction.DESDecrypst and
            // TOAD_FrameworkInfomation.KEY before the call.
            BusinessDataBiz
                .ClientQuerySerial(
                    this.ConfigInfo.HGDM, 
                    this.ConfigInfo.Code, 
                    this.ConfigInfo.QYLX, 
                    this.ConfigInfo.CName, 
                    BizFunction.DESDecrypst(new IniFile().IniReadValue("Authorization", "Phone", TOAD_FrameworkInfomation.IniFilePath), TOAD_FrameworkInfomation.KEY), 
                    "ONLINE", 
                    "WEIXIN");
        }
        #endregion

        #region 显示和关闭帮助界面
        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            this.fyBuylist.IsOpen = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.fyBuylist.IsOpen = false;
        }
        #endregion

        #region 选择报关单信息下载时间
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Warns for any ServiceStartTime above 10; it does not undo the selection.
            if (ConfigInfo.ServiceStartTime > 10)
            {
                PopupMSGBox.Show("请注意选择此项将会增加服务器压力！");
            }
        }
        #endregion

        #region 选择进项数据范围
        private void rbYjRange_checked(object sender, RoutedEventArgs e)
        {
            // Only InvType 1 and 2 have an explanation; any other value shows nothing.
            switch (ConfigInfo.InvType)
            {
                case 1: PopupMSGBox.Show("此选项表示：\r\n" + "只下载最近4个月内（根据开票日期统计）的发票。"); break;
                case 2: PopupMSGBox.Show("此选项表示：\r\n" + "只下载最近5个月内的发票。"); break;
            }
        }
        #endregion
        public void cmd_login()
        {
            try
            {
                // This local result hides the field of the same name, so the fetched page never
                // reaches the field.
                string nsrxx_url = "http://cert.example/qz_cert/qzcert!nsrxx.do",result="";
                // The request allows 180000 ms, three minutes, before timing out; the response is
                // read as UTF-8 and disposed by the using block.
                HttpWebResponse response = HttpHelpers.CreateGetHttpResponse(nsrxx_url, 180000, null, null);
                using (response)
                {
                    result = HttpHelpers.GetResponseString(response, System.Text.Encoding.UTF8);
                }
                WebBrowser wb = new WebBrowser();
                wb.ScriptErrorsSuppressed=true;
                wb.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(wb_DocumentCompleted);
                // Navigating to about:blank first gives the control a document before DocumentText
                // is set; wb_DocumentCompleted then reads the hidden input values.
                wb.Navigate("about:blank");
                wb.DocumentText = result;
                try
                {
                    // Pumps WinForms messages on this STA thread until the page has loaded, since
                    // DocumentCompleted is raised only while messages are processed.
                    while (wb.ReadyState != WebBrowserReadyState.Complete || wb.IsBusy)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Writer.Error(ex.Message);
                }
                // If the completed event left HID_RAND_CODE empty, the page is written again and
                // the same three inputs are read directly, so the values do not depend only on the
                // event having fired.
                if (string.IsNullOrEmpty(HID_RAND_CODE))
                {
                    wb.Navigate("about:blank");
                    wb.Document.Write(result);
                    HtmlElementCollection eles = wb.Document.GetElementsByTagName("input");
                    foreach (HtmlElement item in eles)
                    {
                        if (item.Name == "id")
                        {
                            yhm = item.GetAttribute("value");
                        }
                        if (item.Name == "hid_rand_code")
                        {
                            HID_RAND_CODE = item.GetAttribute("value");
                        }
                        if (item.Name == "kh")
                        {
                            userCode = item.GetAttribute("value");
                        }
                    }
                }
                wb.Dispose();
                // Invokes readCard through the delegate on this same thread, so the card read
                // finishes before cmd_login returns and KakPWDCheckCallback runs.
                new WBReadCard(readCard).Invoke();
            }
            catch (Exception e2)
            {
                Logger.Writer.Error(e2.Message);
                TOAD_FrameworkInfomation.CheckErrMsg = "口岸卡登录异常";
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
            }
        }

        private void wb_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs  e)
        {
            try
            {
                // Copies the value attributes of the inputs named id, hid_rand_code and kh into
                // the shared fields; inputs with other names are ignored.
                HtmlElementCollection orgs = ((WebBrowser)sender).Document.GetElementsByTagName("input");
                foreach (HtmlElement item in orgs)
                {
                    if (item.Name == "id")
                    {
                        yhm = item.GetAttribute("value");
                    }
                    if (item.Name == "hid_rand_code")
                    {
                        HID_RAND_CODE = item.GetAttribute("value");
                    }
                    if (item.Name == "kh")
                    {
                        userCode = item.GetAttribute("value");
                    }
                }
            }
            catch (Exception ee)
            {
                Logger.Writer.Error(ee.ToString());
            }
        }

        public  void readCard()
        {
            WebBrowser wb_cK = new WebBrowser();
            wb_cK.ScriptErrorsSuppressed = true;
            string readCardPage = "";
            // Loads the local WBCallbackFunction.html from the application folder, with
            // backslashes turned into forward slashes for navigation.
            readCardPage = (AppDomain.CurrentDomain.BaseDirectory + "Utils/WBCallbackFunction.html").Replace("\\", "/");
            wb_cK.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(wb_cK_DocumentCompleted);
            wb_cK.Navigate(readCardPage);
            try
            {
                // Pumps messages until the page has loaded, so wb_cK_DocumentCompleted runs and
                // sets KAKState before readCard returns; any exception from the loop is swallowed.
                while (wb_cK.ReadyState != WebBrowserReadyState.Complete || wb_cK.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch { }
        }

        private void wb_cK_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            dict.Clear();
            WebBrowser wb_cK = (WebBrowser)sender;
            wb_cK.ScriptErrorsSuppressed = true;
            // Calls the page's readCard function with the rand code, the user id and the card
            // password; the returned text decides which KAKState is set below.
            object JQDKdatas = wb_cK.Document.InvokeScript("readCard", new string[] { HID_RAND_CODE, yhm, this.ConfigInfo.KakPWD });
            if (JQDKdatas == null)
            {
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
                TOAD_FrameworkInfomation.CheckErrMsg = "口岸卡登录异常";
                Thread.Sleep(1000);
                return;
            }

            // Only the exact text succ counts as success; the certificate number, certificate URL
            // and sign data are then read from three more script functions.
            if (JQDKdatas.ToString() == "succ")
            {
                dict["retDetail"] = JQDKdatas.ToString();
                dict["certNo"] = wb_cK.Document.InvokeScript("getCertNo").ToString();
                dict["certUrl"] = wb_cK.Document.InvokeScript("getCertUrl").ToString();
                dict["signData"] = result = wb_cK.Document.InvokeScript("getSignData").ToString();
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.成功;
                wb_cK.Dispose();
                return;
            }

            // Results containing 0x are sorted by content: a card-missing code, an error with a
            // retry count, any other error, and otherwise a general failure.
            if (JQDKdatas.ToString().Contains("0x"))
            {
                if (JQDKdatas.ToString().Contains("0x10") || JQDKdatas.ToString().Contains("没有插入口岸卡"))
                {
                    TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.未连接口岸卡;
                    TOAD_FrameworkInfomation.CheckErrMsg = TOAD_RemoteResult.未连接口岸卡.ToString();
                    Thread.Sleep(1000);
                    return;
                }

                if (JQDKdatas.ToString().Contains("error"))
                {
                    // The two characters taken start one before the retry marker; with the marker
                    // at index 10, characters 9 and 10 are put into the message.
                    if (JQDKdatas.ToString().IndexOf("PASSWORD_RETRY_COUNT") > -1)
                    {
                        TOAD_FrameworkInfomation.CheckErrMsg = "PASSWORD_ERROR_PREFIX"
                            + JQDKdatas.ToString().Substring(JQDKdatas.ToString().IndexOf("PASSWORD_RETRY_COUNT") - 1, 2)
                            + "（该口岸卡可能暂时锁定，请稍后再试或联系国际代售中心）";
                    }
                    else
                    {
                        // For other errors the message is the returned text with the ckphsyts:
                        // prefix removed.
                        TOAD_FrameworkInfomation.CheckErrMsg = JQDKdatas.ToString().Replace("ckphsyts:", "");
                    }
                    Thread.Sleep(1000);
                    TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.口岸卡密码错误次数;
                    return;
                }

                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
                TOAD_FrameworkInfomation.CheckErrMsg = "口岸卡登录异常";
                Thread.Sleep(1000);
                return;
            }

            // Any result that is neither succ nor holds 0x ends as a general card-login failure.
            TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
            TOAD_FrameworkInfomation.CheckErrMsg = "口岸卡登录异常";
            Thread.Sleep(1000);
        }

        public void KakPWDCheckCallback()
        {
            try
            {
                // Dispatcher.Invoke runs the checks on the UI thread and blocks this worker until
                // they finish, so the finally block resets the state only after the message has
                // been shown.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Any state other than success shows CheckErrMsg as set by the card read or by
                    // the catch in cmd_login, and leaves the dialog open.
                    if (TOAD_FrameworkInfomation.KAKState != TOAD_RemoteResult.成功)
                    {
                        ErrMsg = TOAD_FrameworkInfomation.CheckErrMsg;
                        ErrMsgVisibility = Visibility.Visible;
                        return;
                    }
                    if (!new Regex("^[1-9]\\d{0,999}$").IsMatch(ConfigInfo.KakPWD))
                    {
                        ErrMsg = "口岸卡密码包含了非数字字符（该口岸卡还是旧系统发行的，口岸卡密码只能包含数字）";
                        ErrMsgVisibility = Visibility.Visible;
                        return;
                    }

                    // The server update runs only after the card check succeeds; a code other than
                    // 200 shows its message and nothing is saved.
                    var updateResult = BusinessDataBiz.QyPzxxUpdate(ConfigInfo);
                    if (updateResult.code != 200)
                    {
                        ErrMsg = updateResult.msg;
                        ErrMsgVisibility = Visibility.Visible; return;
                    }
                    if (IsLogin)
                    {
                        ConfigurationInfo.CfgEntity = ConfigInfo;

                        ConfigurationInfo.SaveConfiguration();

                        // The login record is sent on a background thread and its exceptions are
                        // swallowed, so a failed upload does not block or undo the local save.
                        Thread uploadlogin_th = new Thread(new ThreadStart(delegate
                        {
                            try
                            {
                                BusinessDataBiz.UplodeLoginInfo(ConfigInfo.HGDM, ConfigInfo.Code, ConfigInfo.CName, ConfigInfo.QYLX, ConfigInfo.Phone);
                            }
                            catch { }
                        }));
                        uploadlogin_th.IsBackground = true;
                        uploadlogin_th.Start();
                    }

                    // Closing is queued with BeginInvoke after the current dispatcher work;
                    // SystemLoading is shown after Close only on a first login with IsInit false,
                    // and it gets this configuration.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DialogResult = true;
                        Close();
                        if (IsLogin && !ConfigInfo.IsInit)
                        {
                            SystemLoading sloading = new SystemLoading();
                            sloading.ConfigInfo = this.ConfigInfo;
                            sloading.ShowDialog();
                        }
                    }));
                }));
            }
            catch (System.Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            finally
            {
                // Resets the shared card state for the next attempt whether or not the check
                // succeeded, and sets TabControlEnable back to true, which restores the arrow
                // cursor.
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.未连接口岸卡;
                TOAD_FrameworkInfomation.CheckErrMsg = string.Empty;
                this.TabControlEnable = true;
            }
        }

        /// <summary>
        /// 自助服务签收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenZzfwqs_Click(object sender, RoutedEventArgs e)
        {
            // Opens the receipt window modally with a null argument; this dialog waits until it is
            // closed.
            BraviViaExportReceipt braviViaExportReceipt = new BraviViaExportReceipt(null);
            braviViaExportReceipt.ShowDialog();
        }

        /// <summary>
        /// Lets cmd_login call readCard through a delegate; Invoke runs it synchronously on the
        /// calling thread.
        /// </summary>
        public delegate void WBReadCard();
    }
}
