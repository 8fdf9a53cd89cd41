/*
 * Holds MainWindow's bindable backing fields and the download and login state shared by its
 * partial files, plus helpers that those files call: start-up, the tax login and card check, the
 * waiting display, reloading the tax page with a query, and manual upload of one declaration file.
 * Download state lives in downloadQueue, downloadedBgds and downloadRecords. Login results flow
 * through isTaxLoggedIn, the session fields and the static state of TOAD_FrameworkInfomation. UI
 * changes go through property setters that raise OnPropertyChanged, so the bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Media;
using MahApps.Metro.Controls;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IXTATIX.Client.Service;

namespace IXTATIX.Client
{
    /// <summary>
    /// MainWindow 的字段与各部分文件调用的成员
    /// </summary>
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        #region 属性的字段
        private bool isByBgdNo;
        /// <summary>
        /// Querying by date is the default selection; isByBgdNo starts false.
        /// </summary>
        private bool isByDate = true;
        private Visibility editVisibility = Visibility.Visible;
        private Visibility saveVisibility = Visibility.Collapsed;
        private Visibility errMsgDateVisibility = Visibility.Collapsed;
        private Visibility errMsgKakVisibility = Visibility.Collapsed;
        private Visibility errMsgKakAutoVisibility = Visibility.Collapsed;
        private string errMsgDate;
        private string errMsgKak;
        private string autoDownHeader;
        private Visibility noAuthorityUser;
        private Visibility authorityUser;
        private Visibility loginUser;
        private Visibility logoutUser;
        private Brush rightColour;
        private bool tabControlEnable = true;
        private string authorityEndDate;
        private string authorityCount;
        private Visibility waitingState = Visibility.Collapsed;
        private bool saveEnable = true;
        private bool kakPWDEnable;
        private Visibility downLoading = Visibility.Collapsed;
        private Visibility firstBgdlogDisplay = Visibility.Collapsed;
        private string progressInfoText;
        private Brush progressInfoBrush = Brushes.Black;
        private string xmlFilePath;
        private bool isHandling;
        private string waiting;
        #endregion

        #region 下载与登录的状态
        /// <summary>
        /// 下载队列：每行一个查询（API_CODE、区间 RQ 与 RQ1），队首在 0
        /// </summary>
        private List<Dictionary<string, string>> downloadQueue = new List<Dictionary<string, string>>();
        /// <summary>
        /// 本次下载到的报关单（解密后的 XML）与对应的记录行
        /// </summary>
        private List<string> downloadedBgds = new List<string>();
        /// <summary>
        /// RecordNum is derived from this list, so clearing it resets the progress figure.
        /// </summary>
        private List<string> downloadRecords = new List<string>();
        /// <summary>
        /// 已登录税局（口岸卡验证通过）
        /// </summary>
        private bool isTaxLoggedIn;
        /// <summary>
        /// 队列中有多条下载请求
        /// </summary>
        private bool hasMultipleRequests;
        /// <summary>
        /// 下载失败的次数（超过 5 次后重新登录）
        /// </summary>
        private int downloadFailCount;
        /// <summary>
        /// 读卡得到的口岸卡信息
        /// </summary>
        private Dictionary<string, string> cardInfo = new Dictionary<string, string>();
        /// <summary>
        /// 登录页的会话参数与读卡结果
        /// </summary>
        private string loginSig;
        /// <summary>
        /// Holds the login page's uuid field; it is posted back as uuid and passed to getAQInfo.
        /// </summary>
        private string nodeSessionId;
        /// <summary>
        /// Holds the login page's accountId field, which DoLoginPost posts back as accountId.
        /// </summary>
        private string jSessionId;
        /// <summary>
        /// Set from the card's account id in OnReadCardDocumentCompleted and posted as corppwdma.
        /// </summary>
        private string cardUserId;
        private string tknBzS0fvk;
        private string enrK72L5bo;
        /// <summary>
        /// 页面返回的已下载最大报关单号
        /// </summary>
        private string maxDownloadedBgdNo;
        /// <summary>
        /// 登录信息中的客户名与税务号
        /// </summary>
        private string custName;
        private string swh;
        /// <summary>
        /// 登录后浏览器会话的 Cookie
        /// </summary>
        private string sessionCookie;
        /// <summary>
        /// 登录税局用的浏览器
        /// </summary>
        private WindowWebBrowser taxBrowser;
        /// <summary>
        /// 队列下载线程、夜间重启定时器
        /// </summary>
        private Thread downloadThread;
        private System.Timers.Timer restartTimer;
        /// <summary>
        /// 修改前的口岸卡密码（取消时恢复）
        /// </summary>
        private string savedKakPWD;
        /// <summary>
        /// 定时下载正在进行
        /// </summary>
        private bool IsInFlag;
        /// <summary>
        /// 抄报的发起方式
        /// </summary>
        private KakType KakAction;
        /// <summary>
        /// 本次下载记下的记录数（进度条）
        /// </summary>
        private int RecordNum
        {
            // Derived rather than counted separately, so it always equals downloadRecords.Count.
            get { return downloadRecords.Count; }
        }
        private object channelParam;
        private bool Konghu;
        private WaitState waitState;
        private bool isProgressEnabled;
        private ConnectStatus connectStatus;

        /// <summary>
        /// 税局登录页、登录信息接口的地址：[ProServerURL] 下的 i9UBXylIe9、DBuB1CSvX4 键
        /// </summary>
        private string TaxLoginPageUrl
        {
            // Both keys are read through ServerUrl, so with no ini entry the URL ends in the key
            // name itself.
            get { return TOAD_FrameworkInfomation.ServerUrl("i9UBXylIe9"); }
        }

        private string LoginInfoUrl
        {
            get { return TOAD_FrameworkInfomation.ServerUrl("DBuB1CSvX4"); }
        }

        /// <summary>
        /// 报文上传进行中
        /// </summary>
        public bool IsProgressEnabled
        {
            get { return isProgressEnabled; }
            // The setter raises the notification even when the value has not changed.
            set { isProgressEnabled = value; this.OnPropertyChanged("IsProgressEnabled"); }
        }

        /// <summary>
        /// 报文上传的连接状态
        /// </summary>
        public ConnectStatus ConnectStatus
        {
            get { return connectStatus; }
            set { connectStatus = value; this.OnPropertyChanged("ConnectStatus"); }
        }
        #endregion

        /// <summary>
        /// 主界面的功能按钮（与三个弹出面板对应）
        /// </summary>
        private enum MainButton
        {
            None,
            BGDDownload,
            JQ,
            SJQY
        }

        /// <summary>
        /// 抄报的发起方式
        /// </summary>
        private enum KakType
        {
            None,
            Btn
        }

        /// <summary>
        /// 等待提示的状态
        /// </summary>
        private enum WaitState
        {
            None,
            Login,
            Verify,
            Download,
            Upload
        }

        /// <summary>
        /// 向界面排队显示提示文字
        /// </summary>
        private sealed class ShowTipContext
        {
            public MainWindow window;
            public string text;

            internal void Show()
            {
                // Lets a queued delegate carry the window and the text to the UI thread; Show only
                // forwards to ShowTip.
                window.ShowTip(text);
            }
        }

        /// <summary>
        /// 混淆器的字符串表（不解码，见 ObfuscatorRuntime）
        /// </summary>
        private string eVv5vHWhh285mfQDS8r(int id)
        {
            return (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(id);
        }

        /// <summary>
        /// 窗口初始化：载入 ini 中的用户配置，登记为下载窗口，按保存的设置安排自动下载，创建开机启动快捷方式
        /// </summary>
        private void InitializeMainWindow()
        {
            // ConfigInfo is taken from CfgEntity only after loading, so both it and the AutoDown
            // test below reflect the ini values.
            ConfigurationInfo.LoadConfiguration();
            ConfigInfo = ConfigurationInfo.CfgEntity;
            // 标题栏的海关代码取自刚载入的配置
            OnPropertyChanged("HGDM");
            // The window is registered with THREAD_ThreadWork before any automatic download is
            // scheduled.
            THREAD_ThreadWork.Window = this;
            if (ConfigInfo.AutoDown)
            {
                KakAutoDown(false);
            }
            CreateShortcut();
        }

        /// <summary>
        /// 托盘图标：菜单显示、隐藏、退出，双击切换显示
        /// </summary>
        private void InitializeWindowHook()
        {
            InitTrayIcon();
        }

        /// <summary>
        /// 选中的功能按钮决定打开哪个弹出面板
        /// </summary>
        private void OnSelectedButtonChanged()
        {
            // For a selected button exactly one flag is true, and for None all three are false, so
            // at most one flyout is open at a time.
            IsFlyBGDDownload = selectedButton == MainButton.BGDDownload;
            IsFlyJQ = selectedButton == MainButton.JQ;
            IsFlySJQY = selectedButton == MainButton.SJQY;
        }

        /// <summary>
        /// 按 TabControlEnable 启用或锁定页签
        /// </summary>
        private void RefreshTabControl()
        {
            tabControl.IsEnabled = TabControlEnable;
        }

        /// <summary>
        /// 序列号校验：结果在 Serial_no_flag
        /// </summary>
        private void REAQjp0Ndg()
        {
            BusinessDataBiz.CheckZcsq(ConfigInfo.HGDM, ConfigInfo.NsrdjNo, ConfigInfo.Code, ConfigInfo.QYLX);
        }

        /// <summary>
        /// 队列下载的开始：清空队列，由 WorkStartContext 做序列号校验、排队（按区间或按报关单号加一条记录）并启动 doCmd 线程
        /// </summary>
        internal void StartWork(bool addRecord, DateTime startDate, DateTime endDate)
        {
            // The queue is emptied before the context starts, so a new run never inherits rows
            // left by an earlier one.
            ClearRows(downloadQueue);
            WorkStartContext context = new WorkStartContext();
            context.window = this;
            context.addRecord = addRecord;
            context.startDate = startDate;
            context.endDate = endDate;
            context.Start();
        }

        /// <summary>
        /// 检查本机口岸卡适配服务（ToolServer）；连不上时提示到服务器下载最新版本，选择重试则再检查
        /// </summary>
        private void CheckToolServer()
        {
            try
            {
                // The response body is not read; any reply within 5 seconds counts as the service
                // running, and the response is disposed at once.
                using (HttpHelpers.CreateGetHttpResponse("http://" + TOAD_FrameworkInfomation.ComputerIP + ":12305/Adapter", 5000, null, null))
                {
                }
                return;
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // 服务已应答（如不支持 GET），视为在运行
                ex.Response.Close();
                return;
            }
            catch (Exception ex)
            {
                // Timeouts, refused connections and other failures that bring no response are
                // logged here and fall through to the prompt.
                Logger.Writer.Error(ex.ToString());
            }
            UpdatePromptContext prompt = new UpdatePromptContext();
            prompt.window = this;
            prompt.serverUrl = "http://" + TOAD_FrameworkInfomation.URL_WEB_SERVER;
            // BeginInvoke posts the prompt to the UI thread without waiting, so this method
            // returns before the user answers.
            Dispatcher.BeginInvoke(new Action(prompt.Show));
        }

        /// <summary>
        /// 登录税局：打开登录页填写口岸卡密码并等待密保验证，通过后取页面的验证结果。
        /// cmd_login（读卡 → doLoginPost）与 Login（ReadCard → DoLoginPost）是同一登录的旧写法与另一税局的写法，
        /// 只置登录标志；队列下载所用的浏览器会话 taxBrowser 与 Cookie sessionCookie 只由 TryConnect 建立，
        /// 故下载与抄报都经 cmd_login_new 到此
        /// </summary>
        private void DoLogin()
        {
            TryConnect();
            if (isTaxLoggedIn)
            {
                // The result is fetched only when TryConnect has set isTaxLoggedIn; otherwise
                // nothing more is done.
                GetResultFromTax();
            }
        }

        /// <summary>
        /// 抄报：用口岸卡密码登录验证，结果记入 BGD_Up_PWD_CheckCode/CheckMsg 并显示，最后经 HnBGD_UP 复位状态
        /// （结果码取口岸卡状态，成功为 0：抄报不上传，HnBGD_UP 只记日志）
        /// </summary>
        private void SubCheck()
        {
            try
            {
                KakAuthentication();
                // "200" marks success and "0" marks failure; the failure text comes from
                // CheckErrMsg, which SetKakState sets.
                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = isTaxLoggedIn ? "200" : "0";
                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = isTaxLoggedIn ? "验证成功" : TOAD_FrameworkInfomation.CheckErrMsg;
                // 验证失败后须修改密码才能再次抄报
                TOAD_FrameworkInfomation.KakPWD_Agin = !isTaxLoggedIn;
                if (!isTaxLoggedIn)
                {
                    ErrMsg_Kak = TOAD_FrameworkInfomation.CheckErrMsg;
                    ErrMsg_Kak_Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            finally
            {
                // The finally block runs even after an exception, so the action, the handling
                // state and the expand code and message are always reset and recorded.
                KakAction = KakType.None;
                SetHandlingState(false);
                SetExpandCode(TOAD_FrameworkInfomation.BGD_Up_Expand, ((int)TOAD_FrameworkInfomation.KAKState).ToString());
                SetExpandMessage(TOAD_FrameworkInfomation.BGD_Up_Expand, TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg);
                HnBGD_UP(new List<string>(), null);
            }
        }

        /// <summary>
        /// 记录口岸卡验证失败
        /// </summary>
        private void SetKakState(string message)
        {
            // The card-reading failure paths in the login code all end here, leaving KAKState at
            // 失败 and writing the message to the log in the error colour.
            TOAD_FrameworkInfomation.CheckErrMsg = message;
            TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
            Write(message, LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
        }

        /// <summary>
        /// 显示提示文字
        /// </summary>
        private void ShowTip(string text)
        {
            ProgressInfoText = text;
        }

        /// <summary>
        /// 登录进行中时锁定各功能
        /// </summary>
        private void SetLoggingIn(bool isLogin)
        {
            IsFunctionEnable = !isLogin;
        }

        private WaitState GetWaitState()
        {
            return waitState;
        }

        private void SetWaitState(WaitState state)
        {
            waitState = state;
            // UpdateWaiting runs after both fields are set, so it sees the new state; any state
            // other than None shows the waiting indicator.
            WaitingState = state == WaitState.None ? Visibility.Collapsed : Visibility.Visible;
            UpdateWaiting();
        }

        /// <summary>
        /// 重新载入登录后的页面，页面脚本经 testrest 回传 resultText
        /// </summary>
        private void reloadBgdBrowser()
        {
            // resultText is cleared before navigating, so a reader waiting for it cannot pick up
            // the previous page's result.
            taxBrowser.resultText = string.Empty;
            taxBrowser.Navigate(taxBrowser.Url);
        }

        /// <summary>
        /// 带上查询条件重新载入页面，页面脚本经 testsgin 回传签名 signText
        /// </summary>
        private void reloadBgdBrowserSign(ModelDataXML data)
        {
            // GetLeftPart(UriPartial.Path) keeps scheme, host and path but drops any query and
            // fragment, so repeated calls do not stack parameters: …/page?data=old becomes
            // …/page?data= followed by the URL-encoded JSON of data.
            taxBrowser.Navigate(taxBrowser.Url.GetLeftPart(UriPartial.Path) + "?data=" + HttpUtility.UrlEncode(data.serializeToJSON()));
        }

        /// <summary>
        /// 网络不可用时为 true
        /// </summary>
        private bool IsNetworkUnavailable()
        {
            // Reports only whether a network interface is up, not whether the server can be
            // reached.
            return !System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// 把报文复制为上传用的文件（与原文件同名时不复制）
        /// </summary>
        private void CopyUploadFile(string sourceFile, string uploadFile, bool overwrite)
        {
            // Full paths are compared without regard to case, so relative and absolute spellings
            // of the same file are recognised and a file is never copied onto itself.
            if (!string.Equals(Path.GetFullPath(sourceFile), Path.GetFullPath(uploadFile), StringComparison.OrdinalIgnoreCase))
            {
                CopyFile(sourceFile, uploadFile, overwrite);
            }
        }

        /// <summary>
        /// 保存修改的口岸卡密码与自动下载设置，并按新设置重新安排自动下载
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Settings are saved first; the verification-code update runs only when AutoVerCode is
            // set.
            ConfigurationInfo.SaveConfiguration();
            if (!string.IsNullOrEmpty(ConfigInfo.AutoVerCode))
            {
                Btn_KakVerUpdate();
            }
            // Clearing KakPWD_Agin lifts the flag that SubCheck sets after a failed verification;
            // the editing controls then return to their read-only state.
            TOAD_FrameworkInfomation.KakPWD_Agin = false;
            this.EditVisibility = Visibility.Visible;
            this.SaveVisibility = Visibility.Collapsed;
            this.KakPWDEnable = false;
            this.PWDUp = false;
            // Automatic download is scheduled again with the new settings, or its timer is stopped
            // when it has been turned off.
            if (ConfigInfo.AutoDown)
            {
                KakAutoDown(true);
            }
            else
            {
                TimerStop();
            }
        }

        /// <summary>
        /// 手动上传报文：开启 OSS 上传时取令牌、上传并通知，否则经关务系统接口上传
        /// </summary>
        private sealed class MyUpload
        {
            public MainWindow owner;
            public string uploadFile;
            public MD5Operate md5Operate;
            /// <summary>
            /// Cleared by dealTask when the upload task ends.
            /// </summary>
            public bool isUploading;
            /// <summary>
            /// Stays false unless Upload reaches a successful result; dealTask reads it after the
            /// task completes.
            /// </summary>
            private bool uploaded;

            public void Upload()
            {
                if (TOAD_FrameworkInfomation.UploadOSS)
                {
                    OSSTokenResponse token = BgdUploadOSS.Instance.GetOssToken();
                    // A missing token or a failed upload returns early with uploaded still false.
                    if (token.data == null || !BgdUploadOSS.Instance.UploadBgdToYDTOSS(uploadFile, token.data))
                    {
                        return;
                    }
                    string name = Path.GetFileName(uploadFile);
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param["notifyFileName"] = name;
                    param["fileName"] = name;
                    param["fileMd5"] = md5Operate.GetMD5HashFromFile(uploadFile);
                    // Success requires the notification reply's success field to be exactly the
                    // string "true".
                    uploaded = "true".Equals(BgdUploadOSS.Instance.NotifyResult(param).success);
                }
                else
                {
                    Expand expand = new Expand();
                    expand.CPCODE = owner.ConfigInfo.HGDM;
                    expand.CODE = 200.ToString();
                    expand.MSG = string.Empty;
                    expand.COMMAND = TOAD_FrameworkInfomation.BgdInterfaceCommandSd;
                    // 报文以自己的记录行（税号、文件名、时间）上传，结果取关务系统的回复
                    string row = owner.ConfigInfo.Nsrsbh + "," + Path.GetFileName(uploadFile) + "," + DateTime.Now.ToString("yyyyMMddHHmmss") + ",成功";
                    // HnBGD_UP's return value becomes the upload result; the row is the tax
                    // number, the file name, the 14-digit time and 成功, joined by commas.
                    uploaded = owner.HnBGD_UP(new List<string> { File.ReadAllText(uploadFile) }, expand, new List<string> { row });
                }
            }

            /// <summary>
            /// Handles the finished upload task: it runs whether or not Upload threw, and reads
            /// task.Exception only when the task faulted.
            /// </summary>
            public void dealTask(Task task)
            {
                isUploading = false;
                if (task.IsFaulted)
                {
                    Logger.Writer.Error(task.Exception.ToString());
                }
                try
                {
                    // 只删上传用的副本
                    if (!string.Equals(Path.GetFullPath(owner.XmlFilePath), Path.GetFullPath(uploadFile), StringComparison.OrdinalIgnoreCase) && File.Exists(uploadFile))
                    {
                        // A failed deletion is only logged, so the progress and status reset below
                        // still run.
                        File.Delete(uploadFile);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Writer.Error(ex.ToString());
                }
                owner.IsProgressEnabled = false;
                owner.ConnectStatus = ConnectStatus.None;
                // The success message needs both a task that did not fault and uploaded set; if
                // either fails, the failure message is shown.
                owner.ShowInfoMessage(!task.IsFaulted && uploaded ? "报文上传成功" : "报文上传失败");
            }
        }
    }
}
