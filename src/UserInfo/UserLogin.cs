/*
 * Drives the customer login dialog as a view model bound to itself: each bindable property raises
 * PropertyChanged so the XAML follows it. The constructor's visibility argument chooses between a
 * read-only view of the saved customer and an edit form. In edit mode, Loaded asks the server for
 * the registered tax number and company name, and it keeps polling every five seconds until both
 * arrive. Clicking login runs LoginThread on a background thread, which validates the fields,
 * checks the SMS code and the server registration, saves the configuration and closes the dialog
 * through the Dispatcher. A one-second timer counts down the send-code button, and after a
 * purchase the owner window's authority data is refreshed through dynamic calls.
 */
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXTATIX.Client.Common;
using IXTATIX.Client.PopupWindow;

namespace IXTATIX.Client.UserInfo
{
    /// <summary>
    /// UserLogin.xaml 的交互逻辑
    /// </summary>
    public partial class UserLogin : INotifyPropertyChanged
    {

        #region 成员变量及属性
        /// <summary>
        /// Visible while a login attempt runs: btnLogin_Click sets it and LoginThread's finally
        /// block collapses it again.
        /// </summary>
        private Visibility _loading;

        public Visibility Loading
        {
            get { return _loading; }
            set { _loading = value; this.OnPropertyChanged("Loading"); }
        }
 
     
        private String _txtTitle;

        public String TxtTitle
        {
            get { return _txtTitle; }
            set { _txtTitle = value; this.OnPropertyChanged("TxtTitle"); }
        }
      
        /// <summary>
        /// The entity the form edits. Loaded, queryTimer_Elapsed and the login check all write its
        /// Code and CName from the server reply, and on success this same instance becomes
        /// ConfigurationInfo.CfgEntity.
        /// </summary>
        private ConfigEntity _configInfo = new ConfigEntity();
        public ConfigEntity ConfigInfo
        {
            set { this._configInfo = value; this.OnPropertyChanged("ConfigInfo"); }
            get { return _configInfo; }
        }

        /// <summary>
        /// Starts collapsed, so the parameterless constructor leaves both EditVisibility and
        /// ViewVisibility collapsed, and Loaded then takes its view-mode branch.
        /// </summary>
        private Visibility _editVisibility = Visibility.Collapsed;

        public Visibility EditVisibility
        {
            get { return _editVisibility; }
            set { _editVisibility = value; this.OnPropertyChanged("EditVisibility"); }
        }

        /// <summary>
        /// Set false while a login runs and set true again in LoginThread's finally block.
        /// </summary>
        private bool _CtrlEnable = false;
        /// <summary>
        /// 控件是否获得焦点
        /// </summary>
        public bool CtrlEnable 
        {
            get { return _CtrlEnable; }
            set { _CtrlEnable = value; this.OnPropertyChanged("CtrlEnable"); }        
        }

        /// <summary>
        /// Per-field messages. LoginThread clears NSRNOTip, HGDMTip, CNameTip and PhoneTip at its
        /// start and refills only those whose field fails.
        /// </summary>
        private String _nSRNOTip = string.Empty;

        public String NSRNOTip
        {
            get { return _nSRNOTip; }
            set { _nSRNOTip = value; this.OnPropertyChanged("NSRNOTip"); }
        }

        private string _hGDMTip = string.Empty;

        public string HGDMTip
        {
            get { return _hGDMTip; }
            set { _hGDMTip = value; this.OnPropertyChanged("HGDMTip"); }
        }

        private string _cNameTip = string.Empty;

        public string CNameTip
        {
            get { return _cNameTip; }
            set { _cNameTip = value; this.OnPropertyChanged("CNameTip"); }
        }

        private string _PhoneTip = string.Empty;

        public string PhoneTip
        {
            get { return _PhoneTip; }
            set { _PhoneTip = value; this.OnPropertyChanged("PhoneTip"); }
        }

        /// <summary>
        /// Shared summary message. Every empty required field writes the same text, and
        /// ErrMsgVisibility decides whether it shows.
        /// </summary>
        private string _errMsg = string.Empty;

        public string ErrMsg
        {
            get { return _errMsg; }
            set { _errMsg = value; this.OnPropertyChanged("ErrMsg"); }
        }

        private Visibility _viewVisibility = Visibility.Collapsed;

        public Visibility ViewVisibility
        {
            get { return _viewVisibility; }
            set { _viewVisibility = value; this.OnPropertyChanged("ViewVisibility"); }
        }

        private String _PhoneYZM = string.Empty;

        public String PhoneYZM
        {
            get { return _PhoneYZM; }
            set 
            {
                // Any non-empty code enables the login button and clears the red mark. Clearing
                // the code disables the button but leaves the brush as it was.
                _PhoneYZM = value; if (!string.IsNullOrEmpty(_PhoneYZM))
                {
                    SaveEnable = true;
                    Color_YZM = Brushes.White;
                }
                else
                    SaveEnable = false;
                this.OnPropertyChanged("PhoneYZM");
            }
        }

        private Visibility _errMsgVisibility = Visibility.Collapsed;

        public Visibility ErrMsgVisibility
        {
            get { return _errMsgVisibility; }
            set { _errMsgVisibility = value; this.OnPropertyChanged("ErrMsgVisibility"); }
        }

        /// <summary>
        /// Red marks a field that failed validation and white one that passed. A brush returns to
        /// white only through a later passing check or, for the code, by typing one.
        /// </summary>
        private Brush _Color_HGDM = Brushes.White;

        public Brush Color_HGDM
        {
            get { return _Color_HGDM; }
            set { _Color_HGDM = value; this.OnPropertyChanged("Color_HGDM"); }
        }

        private Brush _Color_Nsrsbh = Brushes.White;

        public Brush Color_Nsrsbh
        {
            get { return _Color_Nsrsbh; }
            set { _Color_Nsrsbh = value; this.OnPropertyChanged("Color_Nsrsbh"); }
        }

        private Brush _Color_CName = Brushes.White;

        public Brush Color_CName
        {
            get { return _Color_CName; }
            set { _Color_CName = value; this.OnPropertyChanged("Color_CName"); }
        }

        private Brush _Color_QYLX = Brushes.White;

        public Brush Color_QYLX
        {
            get { return _Color_QYLX; }
            set { _Color_QYLX = value; this.OnPropertyChanged("Color_QYLX"); }
        }

        private Brush _Color_Phone = Brushes.White;

        public Brush Color_Phone
        {
            get { return _Color_Phone; }
            set { _Color_Phone = value; this.OnPropertyChanged("Color_Phone"); }
        }

        private Brush _Color_YZM = Brushes.White;

        public Brush Color_YZM
        {
            get { return _Color_YZM; }
            set { _Color_YZM = value; this.OnPropertyChanged("Color_YZM"); }
        }

        /// <summary>
        /// Starts false and becomes true once PhoneYZM is non-empty. LoginThread's finally block
        /// sets it true again whatever the outcome.
        /// </summary>
        private bool _SaveEnable = false;

        public bool SaveEnable
        {
            get { return _SaveEnable; }
            set { _SaveEnable = value; this.OnPropertyChanged("SaveEnable"); }
        }

        /// <summary>
        /// Caption of the send-code button: the fixed prompt at rest, and the remaining seconds
        /// while timer_Elapsed counts down.
        /// </summary>
        private String _YZM_Msg = "发送验证码";

        public String YZM_Msg
        {
            get { return _YZM_Msg; }
            set { _YZM_Msg = value; this.OnPropertyChanged("YZM_Msg"); }
        }

        /// <summary>
        /// Cleared by btnYZM_Click when a code is sent and set again when the countdown reaches
        /// zero.
        /// </summary>
        private bool _YZMEnbale = true;

        public bool YZMEnbale
        {
            get { return _YZMEnbale; }
            set { _YZMEnbale = value; this.OnPropertyChanged("YZMEnbale"); }
        }

        private System.Windows.Visibility _HaveRight = Visibility.Collapsed;

        public System.Windows.Visibility HaveRight
        {
            get { return _HaveRight; }
            set { _HaveRight = value; this.OnPropertyChanged("HaveRight"); }
        }

        /// <summary>
        /// Filled by GetDayCountThread from the serial query and then copied to the owner window.
        /// The date is kept as a yyyy-MM-dd string and the count as the text of the server's
        /// number.
        /// </summary>
        private String _AuthorityEndDate = string.Empty;

        public String AuthorityEndDate
        {
            get { return _AuthorityEndDate; }
            set { _AuthorityEndDate = value; this.OnPropertyChanged("AuthorityEndDate"); }
        }

        private string _authorityCount = string.Empty;

        public string AuthorityCount
        {
            get { return _authorityCount; }
            set { _authorityCount = value; this.OnPropertyChanged("AuthorityCount"); }
        }

        /// <summary>
        /// 已授权用户：授权到期日与次数一栏（HaveRight）是否显示
        /// </summary>
        public Visibility AuthorityUser
        {
            // Alias of HaveRight: the setter writes HaveRight, which raises its own notification,
            // then also raises AuthorityUser, so bindings to either name update.
            get { return HaveRight; }
            set { HaveRight = value; this.OnPropertyChanged("AuthorityUser"); }
        }

        private Visibility _noAuthorityUser = Visibility.Visible;

        /// <summary>
        /// 未授权用户：查看界面的购买链接是否显示
        /// </summary>
        public Visibility NoAuthorityUser
        {
            get { return _noAuthorityUser; }
            set { _noAuthorityUser = value; this.OnPropertyChanged("NoAuthorityUser"); }
        }

        /// <summary>
        /// 登录成功后是否把保存的配置交给所有者窗口（其 ConfigInfo）；调用方自行刷新时为 false
        /// </summary>
        public bool UpdateWindow { get; set; }

        private string _currentUserData = string.Empty;

        /// <summary>
        /// 查看界面的标题
        /// </summary>
        public string CurrentUserData
        {
            get { return _currentUserData; }
            set { _currentUserData = value; this.OnPropertyChanged("CurrentUserData"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name and does nothing when no handler is attached.
        /// LoginThread and the timer callbacks also call it, off the UI thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Polls the server every five seconds while the registered tax number or name is still
        /// empty. Loaded creates it only in edit mode, and UserLogin_Closed disposes it.
        /// </summary>
        private System.Timers.Timer queryTimer;

        /// <summary>
        /// One-second countdown for the send-code button. btnYZM_Click creates a new one for each
        /// send, and timer_Elapsed disposes it at zero.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Seconds left in the current countdown: counts from 60 down to 0 and is reset to 60 when
        /// it ends.
        /// </summary>
        private int smsSecondsLeft = 60;

        #endregion

        #region 初始化

        public UserLogin()
        {
            InitializeComponent();
            // Using the window itself as DataContext makes every property above a binding source
            // for the XAML.
            this.DataContext = this;
            this.Loading = Visibility.Collapsed;
            this.TxtTitle = "客户登录";
            if (CtrlEnable)
            {
                tbHGDM.Focus();
            }
        }

        /// <summary>
        /// 按主窗口的授权状态打开：已授权用户查看当前信息（查看界面），未授权用户填写登录信息（编辑界面）
        /// </summary>
        public UserLogin(Visibility authorityUser)
            : this()
        {
            // Visible gives the view layout for an authorised user. Collapsed or Hidden both give
            // the edit layout: for example, Collapsed makes NoAuthorityUser and EditVisibility
            // Visible and ViewVisibility Collapsed.
            Visibility noAuthorityUser = authorityUser == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            AuthorityUser = authorityUser;
            NoAuthorityUser = noAuthorityUser;
            ViewVisibility = authorityUser;
            EditVisibility = noAuthorityUser;
        }

        #endregion


        #region 事件

        #region 登录

        void UserLogin_Loaded(object sender, RoutedEventArgs e)
        {
            // Edit mode prefills the tax number and company name from the server, because
            // LoginThread later requires the entered values to equal the server's exactly.
            if (this.EditVisibility == Visibility.Visible)
            {
                string mismatchTip = string.Empty;
                string nsrsbh = string.Empty;
                string cname = string.Empty;
                GetNsrsbhCName(ref nsrsbh, ref cname, ref mismatchTip);
                ConfigInfo.Code = nsrsbh;
                ConfigInfo.CName = cname;
                if (string.IsNullOrEmpty(nsrsbh) || string.IsNullOrEmpty(cname))
                {
                    // If the first query leaves either value empty, poll every 5000 ms on a timer
                    // thread. queryTimer_Elapsed disables the timer once both are present.
                    queryTimer = new System.Timers.Timer(5000);
                    queryTimer.Elapsed += new System.Timers.ElapsedEventHandler(queryTimer_Elapsed);
                    queryTimer.Enabled = true;
                }
            }
            else
            {
                // View mode rewrites ConfigInfo.Phone in place through a regex replacement before
                // it is displayed.
                ConfigInfo.Phone = Regex.Replace(ConfigInfo.Phone, "PHONE_MASK_PATTERN", "PHONE_MASK_REPLACEMENT");
            }
        }

        /// <summary>
        /// 查询定时器随窗口结束，不再向所有者的配置写入空的 Code、CName
        /// </summary>
        void UserLogin_Closed(object sender, EventArgs e)
        {
            if (queryTimer != null)
            {
                queryTimer.Dispose();
            }
        }

        /// <summary>
        /// 向服务器查询企业配置，取服务器登记的纳税人识别号和企业名称；查不到时二者为空。
        /// mismatchTip 为显示在不一致一栏下的提示。
        /// </summary>
        private void GetNsrsbhCName(ref string nsrsbh, ref string cname, ref string mismatchTip)
        {
            // Queries with the whole ConfigInfo as entered. A reply counts only when its Code is
            // 200 and it carries Data, and null fields in the data become empty strings.
            CompactPostRes res = BusinessDataBiz.QyPzxxQuery(ConfigInfo);
            if (res.Code == 200 && res.Data != null)
            {
                nsrsbh = res.Data.shxyNo ?? string.Empty;
                cname = res.Data.qyMc ?? string.Empty;
                // The tip is set on success too, so the caller has the text ready if the entered
                // values differ from the returned ones.
                mismatchTip = "与服务器登记的企业信息不一致";
            }
            else
            {
                // On failure, nsrsbh and cname keep what the caller passed in (empty strings from
                // every caller here). The tip is the server's message, or a fixed not-found text
                // when that message is empty.
                mismatchTip = string.IsNullOrEmpty(res.msg) ? "服务器未查到该企业的登记信息" : res.msg;
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Turn the button and inputs off and show the loading state before the thread starts.
            // LoginThread's finally block undoes all three.
            this.SaveEnable = false;
            this.CtrlEnable = false;
            this.Loading = Visibility.Visible;
            Thread loginThread = new Thread(new ThreadStart(LoginThread));
            // A background thread does not keep the process alive if the application exits during
            // a login.
            loginThread.IsBackground = true;
            loginThread.Start();
        }
        #endregion

        #region 关闭程序

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing from this dialog ends the whole program: Shutdown stops the WPF application,
            // then Environment.Exit(0) ends the process with exit code 0.
            Application.Current.Shutdown();
            System.Environment.Exit(0);
        }

        #endregion

        #region 返回
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 发送验证码

        private void btnYZM_Click(object sender, RoutedEventArgs e)
        {
            // The number must pass the same mobile check LoginThread uses before a code is sent.
            // On failure only the tip is set and no timer starts.
            if (!BusinessDataBiz.IsMobilePhone(this.ConfigInfo.Phone))
            {
                this.PhoneTip = "手机号输入错误";

            }
            else
            {
                txtYZM.Focus();
                // The send button is turned off here and turned back on only when timer_Elapsed
                // reaches zero.
                this.YZMEnbale = false;
                timer = new System.Timers.Timer(1000);
                timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
                timer.Enabled = true;
                // The SMS request runs on its own thread so the click returns at once. The
                // countdown starts whether or not sending succeeds.
                Thread sendThread = new Thread(new ThreadStart(SendMessageThread));
                sendThread.Start();
            }
        }

        #endregion

        #region 关于我们

        private void btAbout_Click(object sender, RoutedEventArgs e)
        {
            // Opens the fyBuylist flyout; btnError_Click closes it.
            fyBuylist.IsOpen = true;
        }

        private void btnError_Click(object sender, RoutedEventArgs e)
        {
            fyBuylist.IsOpen = false;
        }

        #endregion

        #region 求助与帮助

        private void btnLegalNote_Click(object sender, RoutedEventArgs e)
        {
            // Hands a fixed document address to the shell, which opens it with the system's
            // default handler.
            Process.Start("http://www.cyrino.com:4040/upload/出口退税报关单服务工具用户手册.pdf");
        }
        #endregion

        #region 注册
        /// <summary>
        /// 打开注册页：注册并通过序列号查询后转到 BraviVia 登录
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the register window closes. With this dialog as owner, that
            // window stays above it.
            UserRegister userRegister = new UserRegister();
            userRegister.Owner = this;
            userRegister.ShowDialog();
        }
        #endregion

        #region 购买
        private void btbBuy_Click(object sender, RoutedEventArgs e)
        {
            PopupBuy popupBuy = new PopupBuy();
            popupBuy.Owner = this;
            popupBuy.ShowDialog();
            // After the purchase dialog closes, the authority data is queried again on a separate
            // thread and pushed to this dialog's owner by QueryCustomorInfoThread.
            Thread SaveThread = new Thread(new ThreadStart(QueryCustomorInfoThread));
            SaveThread.Start();
        }
        #endregion


        #endregion

        #region 验证

        private void TxtCtrl_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs when a bound input loses focus. It rechecks only the customs code, type and
            // phone, and a field left empty keeps whatever mark it had.
            ErrMsgVisibility = Visibility.Collapsed;

            if (!string.IsNullOrEmpty(ConfigInfo.HGDM))
            {
                // Length is counted after trimming, so " 123456789 " has 9 characters and is
                // marked red, while any 10 or more passes.
                if (ConfigInfo.HGDM.Trim().Length < 10)
                {
                    Color_HGDM = Brushes.Red;
                    HGDMTip = "海关代码场站代码必须是10位数";
                }
                else
                {
                    HGDMTip = string.Empty;
                    Color_HGDM = Brushes.White;
                }
            }

            if (!string.IsNullOrEmpty(ConfigInfo.QYLX))
            {
                Color_QYLX = Brushes.White;
            }
            // A non-empty phone loses its red mark even when the format check fails; only the tip
            // reports a bad number.
            if (!string.IsNullOrEmpty(ConfigInfo.Phone))
            {
                Color_Phone = Brushes.White;
                if (!BusinessDataBiz.IsMobilePhone(ConfigInfo.Phone))
                {
                    PhoneTip = "手机号输入错误";
                }
                else
                {
                    PhoneTip = string.Empty;
                }
            }
        }


        #endregion

        #region 线程方法

        /// <summary>
        /// 线程登录
        /// </summary>
        private void LoginThread()
        {
            try
            {

                // All tips are cleared first so that only fields failing this attempt show a
                // message.
                HGDMTip = string.Empty;
                NSRNOTip = string.Empty;
                CNameTip = string.Empty;
                PhoneTip = string.Empty;
                ErrMsg = string.Empty;
                string mismatchTip = string.Empty;
                string nsrsbh = string.Empty;
                string cname = string.Empty;
                // ischeck starts true, and each failing check sets it false without stopping, so
                // every field gets its mark in one pass.
                Boolean ischeck = true;
                ErrMsgVisibility = Visibility.Collapsed;
                if (string.IsNullOrEmpty(ConfigInfo.HGDM))
                {
                    ErrMsgVisibility = Visibility.Visible;
                    ErrMsg = "请将红框标注内容补充完整";
                    Color_HGDM = Brushes.Red;
                    ischeck = false;
                }
                else if (ConfigInfo.HGDM.Trim().Length < 10)
                {
                    // An entered code shorter than 10 characters after trimming gets the length
                    // tip but no summary message.
                    Color_HGDM = Brushes.Red;
                    HGDMTip = "海关代码场站代码必须是10位数";
                    ischeck = false;
                }
                else
                {
                    Color_HGDM = Brushes.White;
                }
                if (string.IsNullOrEmpty(ConfigInfo.Code))
                {
                    ErrMsgVisibility = Visibility.Visible;
                    ErrMsg = "请将红框标注内容补充完整";
                    Color_Nsrsbh = Brushes.Red;
                    ischeck = false;
                }
                else
                {
                    Color_Nsrsbh = Brushes.White;
                }

                if (string.IsNullOrEmpty(ConfigInfo.CName))
                {
                    ErrMsgVisibility = Visibility.Visible;
                    ErrMsg = "请将红框标注内容补充完整";
                    Color_CName = Brushes.Red;
                    ischeck = false;
                }
                else
                {
                    Color_CName = Brushes.White;
                }
                if (string.IsNullOrEmpty(ConfigInfo.QYLX))
                {
                    ErrMsgVisibility = Visibility.Visible;
                    ErrMsg = "请将红框标注内容补充完整";
                    Color_QYLX = Brushes.Red;
                    ischeck = false;
                }
                else
                {
                    Color_QYLX = Brushes.White;
                }

                if (string.IsNullOrEmpty(ConfigInfo.Phone))
                {
                    ErrMsgVisibility = Visibility.Visible;
                    ErrMsg = "请将红框标注内容补充完整";
                    Color_Phone = Brushes.Red;
                    ischeck = false;
                }
                else if (!BusinessDataBiz.IsMobilePhone(ConfigInfo.Phone))
                {
                    // A badly formatted phone gets only the tip; its brush is not changed here.
                    PhoneTip = "手机号输入错误";
                    ischeck = false;
                }
                else
                {
                    PhoneTip = string.Empty;
                    Color_Phone = Brushes.White;
                }
                if (string.IsNullOrEmpty(PhoneYZM))
                {
                    ErrMsgVisibility = Visibility.Visible;
                    ErrMsg = "请将红框标注内容补充完整";
                    Color_YZM = Brushes.Red;
                    ischeck = false;
                }
                else
                {

                    // The code is checked only if every earlier field passed, since
                    // ValidateMessage sends all the entered values with it.
                    if (ischeck)
                    {
                        // A code that fails the local format check gets the same mismatch message
                        // without a server call.
                        if (BusinessDataBiz.IsMobileYZM(PhoneYZM))
                        {
                            if (!BusinessDataBiz.ValidateMessage(ConfigInfo.Phone, PhoneYZM, ConfigInfo.CName, ConfigInfo.HGDM, ConfigInfo.Code, ConfigInfo.QYLX, ConfigInfo.Khjlh))
                            {
                                ErrMsgVisibility = Visibility.Visible;
                                ErrMsg = "验证码不匹配，请检查录入的验证码和填写的登录信息是否都正确";
                                ischeck = false;
                            }


                        }
                        else
                        {
                            ErrMsgVisibility = Visibility.Visible;
                            ErrMsg = "验证码不匹配，请检查录入的验证码和填写的登录信息是否都正确";
                            ischeck = false;
                        }
                    }

                    // Any non-empty code gets a white brush here even when it was rejected; the
                    // rejection shows only in ErrMsg.
                    Color_YZM = Brushes.White;
                }
                // Code and CName must equal the values returned here. On a mismatch, the returned
                // mismatchTip is shown under the field that differs and login stops.
                GetNsrsbhCName(ref nsrsbh, ref cname, ref mismatchTip);
                if (!ConfigInfo.Code.Equals(nsrsbh))
                {
                    NSRNOTip = mismatchTip;
                    ischeck = false;
                }
                if (!ConfigInfo.CName.Equals(cname))
                {
                    CNameTip = mismatchTip;
                    ischeck = false;
                }


                // Saving happens only when every check above passed, including the server
                // comparison.
                if (ischeck)
                {
                    // SwCode is carried over from the configuration being replaced, because the
                    // form does not edit it. The instance is then installed as the global
                    // configuration and written out.
                    ConfigInfo.SwCode = ConfigurationInfo.CfgEntity.SwCode;
                    ConfigurationInfo.CfgEntity = ConfigInfo;
                    ConfigurationInfo.SaveConfiguration();
                    // Closing must happen on the UI thread, so it is queued with BeginInvoke. The
                    // login thread goes on to upload the login info without waiting for the window
                    // to close.
                    this.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        // The owner is reached through dynamic, so it only needs a settable
                        // ConfigInfo member at run time.
                        if (UpdateWindow && this.Owner != null)
                        {
                            ((dynamic)this.Owner).ConfigInfo = ConfigurationInfo.CfgEntity;
                        }
                        // A true DialogResult makes the caller's ShowDialog return true.
                        this.DialogResult = true;
                        this.Close();
                    }));

                    BusinessDataBiz.UplodeLoginInfo(ConfigInfo.HGDM, ConfigInfo.Code, ConfigInfo.CName, ConfigInfo.QYLX, ConfigInfo.Phone);
                   
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every path, a successful save included, so the form is enabled and the
                // loading state cleared. An exception above is swallowed by the empty catch before
                // this runs.
                this.SaveEnable = true;
                this.CtrlEnable = true;
                this.Loading = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 发送验证码线程
        /// </summary>
        private void SendMessageThread()
        {
            // Runs on the thread started by btnYZM_Click and reads the phone at the time it runs.
            BusinessDataBiz.SendMessage(ConfigInfo.Phone);
        }

        /// <summary>
        /// 时间线程
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // With smsSecondsLeft starting at 60, the first tick shows "59秒" and the 60th tick reaches 0.
            // Each tick decrements before it displays.
            smsSecondsLeft--;
            YZM_Msg = string.Format("{0}秒", smsSecondsLeft);
            // At zero the timer is stopped and disposed, and smsSecondsLeft is reset to 60 so the next
            // send starts a full countdown. Each send creates a new timer.
            if (smsSecondsLeft == 0)
            {
                timer.Enabled = false;
                timer.Stop();
                timer.Dispose();
                smsSecondsLeft = 60;
                YZM_Msg = "发送验证码";
                this.YZMEnbale = true;
            }
        }

        /// <summary>
        /// Runs on a timer thread every five seconds. Each tick overwrites Code and CName with the
        /// latest reply, empty values included, and disables the timer once both are present.
        /// </summary>
        private void queryTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            string mismatchTip = string.Empty;
            string nsrsbh = string.Empty;
            string cname = string.Empty;
            GetNsrsbhCName(ref nsrsbh, ref cname, ref mismatchTip);
            ConfigInfo.Code = nsrsbh;
            ConfigInfo.CName = cname;
            if (!string.IsNullOrEmpty(nsrsbh) && !string.IsNullOrEmpty(cname))
            {
                queryTimer.Enabled = false;
            }
        }

        /// <summary>
        /// The owner is either main window (MainWindow or BraviViaMainWindow); both have
        /// WaitingState, AuthorityEndDate and AuthorityCount. Invoke waits for the UI thread, so
        /// the waiting state is shown before the query starts.
        /// </summary>
        private void QueryCustomorInfoThread()
        {
            this.Dispatcher.Invoke(new Action(delegate()
            {
                ((dynamic)this.Owner).WaitingState = Visibility.Visible;
            }));
            // The server query runs here on the worker thread, between the two Invoke calls, so it
            // does not block the UI.
            GetDayCountThread();
            this.Dispatcher.Invoke(new Action(delegate()
            {
                // If the query failed, the previous values (empty strings at first) are still
                // pushed to the owner, and the waiting state is cleared either way.
                dynamic mainWindow = this.Owner;
                mainWindow.AuthorityEndDate = AuthorityEndDate;
                mainWindow.AuthorityCount = AuthorityCount;
                mainWindow.WaitingState = Visibility.Collapsed;
            }));
        }

        private void GetDayCountThread()
        {
            // The saved login phone is read from the ini file (SaveConfiguration writes it
            // DES-encrypted with the framework key) and decrypted before it is sent with the query.
            string key = BizFunction.DESDecrypst(new IniFile().IniReadValue("UserSign", "Phone", TOAD_FrameworkInfomation.IniFilePath), TOAD_FrameworkInfomation.KEY);
            // Sends the entered customs code, tax number, type and name with the decrypted phone
            // and two fixed arguments.
            CompactPostRes res = BusinessDataBiz.ClientQuerySerial(ConfigInfo.HGDM, ConfigInfo.Code, ConfigInfo.QYLX, ConfigInfo.CName, key, "QUERY_ARG_1", "QUERY_ARG_2");
            // Only a reply with code 200 updates the two values; any other reply leaves them as
            // they were.
            if (res.code == 200)
            {
                AuthorityCount = res.SerialPostRes.dataCount.ToString();
                // The end date is parsed with Convert.ToDateTime and reformatted to yyyy-MM-dd,
                // dropping any time part.
                AuthorityEndDate = Convert.ToDateTime(res.SerialPostRes.endDate).ToString("yyyy-MM-dd");
            }
        }

        #endregion
    }
}
