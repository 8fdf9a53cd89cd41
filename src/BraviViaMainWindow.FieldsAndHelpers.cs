/*
 * Holds the main window's bound UI state and connects startup, settings, logging, timers, the
 * download queue and server messages. LoadSettings reloads the configuration while keeping an HGDM
 * that was already set, then sets up the tray, startup shortcut and resources, and hooks Loaded.
 * Log lines pass through WriteLog onto the UI thread, where they reach both the log list and
 * LogList; LogList's change handler shows the newest line. A download runs from ExportInfomation
 * to getPreLog on the UI thread, then to getRes on a worker thread. getRes stamps each queued row
 * with the company identity and runs the card login. If loginSucceeded was set by the login page
 * handler, getRes continues to cmd_loginCompleted; otherwise it empties the queue and resets the
 * UI. Most flags live in the shared static TOAD_FrameworkInfomation and in ConfigInfo, so the
 * timers, the login handlers and the UI all see the same state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IXTATIX.Client.PopupWindow;
using IXTATIX.Client.Service;

namespace IXTATIX.Client
{
    /// <summary>
    /// BraviViaMainWindow 的字段与各任务的衔接：启动、设置、日志、定时器、下载队列与消息
    /// </summary>
    public partial class BraviViaMainWindow
    {
        #region 字段
        /// <summary>
        /// Stores the subscribers of INotifyPropertyChanged, which the window implements, so bound
        /// properties can raise change notifications.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// The window starts in view mode: the edit entry is shown and the save entry is hidden.
        /// </summary>
        private Visibility editVisibility = Visibility.Visible;
        private Visibility saveVisibility = Visibility.Collapsed;
        /// <summary>
        /// The three error rows start hidden; CheckOpeWin shows or hides the automatic card check
        /// row depending on the check code.
        /// </summary>
        private Visibility errMsgDateVisibility = Visibility.Collapsed;
        private Visibility errMsgKakVisibility = Visibility.Collapsed;
        private Visibility errMsgKakAutoVisibility = Visibility.Collapsed;
        private string errMsgDate = string.Empty;
        private string errMsgKak = string.Empty;
        /// <summary>
        /// NoAuthorityUser and AuthorityUser are always set as an opposite pair by
        /// ShowUserInformation, based on whether EndDate is empty.
        /// </summary>
        private Visibility noAuthorityUser = Visibility.Visible;
        private Visibility authorityUser = Visibility.Collapsed;
        /// <summary>
        /// LoginUser and LogoutUser are always opposite. They are set by SetLoginState, and the
        /// window starts in the logged-out layout.
        /// </summary>
        private Visibility loginUser = Visibility.Visible;
        private Visibility logoutUser = Visibility.Collapsed;
        private Brush rightColour;
        /// <summary>
        /// LoadAccountList sets this back to true when a download ends with nothing left to fetch.
        /// </summary>
        private bool tabControlEnable = true;
        private string authorityEndDate = string.Empty;
        private string authorityCount = string.Empty;
        private Visibility waitingState = Visibility.Collapsed;
        private bool saveEnable = true;
        /// <summary>
        /// Defaults to false, so the card password box starts read-only until something enables it.
        /// </summary>
        private bool kakPWDEnable;
        /// <summary>
        /// LoadAccountList collapses this indicator when the queue empties.
        /// </summary>
        private Visibility downLoading = Visibility.Collapsed;

        //编辑前的口岸卡密码
        private string kakPWDBeforeEdit;
        //每天2点30分的升级检查定时器
        private System.Timers.Timer dayTimer;
        //最新一行日志（ForegroundTextBlock 显示）
        private ObservableCollection<DisPlayLogData> LogList = new ObservableCollection<DisPlayLogData>();

        //下载队列：每行一个身份（KAKLX、ALKEYSJSWJG、ALKEYNSRSBH）与日期区间（bdate、edate）
        private List<Dictionary<string, string>> downloadQueue = new List<Dictionary<string, string>>();
        /// <summary>
        /// File contents and file names are kept as two lists. The BusinessDataBiz upload methods
        /// pair them by index, so both lists must have the same count and order.
        /// </summary>
        private List<string> bgdDataList = new List<string>();
        private List<string> bgdFileNames = new List<string>();
        /// <summary>
        /// Counts consecutive network errors. BusinessDataBiz.CountNetError resets such a counter
        /// to zero on a reply and returns false on the seventh failure in a row.
        /// </summary>
        private int netErrorCount;
        /// <summary>
        /// getRes sets this to false before each login. Only OnLoginPageCompleted sets it to true,
        /// on a successful certClick, and getRes reads it after cmd_login returns.
        /// </summary>
        private bool loginSucceeded;
        private bool tXPlHwY3Gs;
        /// <summary>
        /// ResetBatchDownFlag clears this flag.
        /// </summary>
        private bool isBatchDown;
        private Thread cmdThread;
        private List<Dictionary<string, string>> loginRecords = new List<Dictionary<string, string>>();
        private string loginResult = string.Empty;

        //电子税务局登录页与读卡的结果
        private Dictionary<string, string> cardLoginData = new Dictionary<string, string>();
        /// <summary>
        /// ReadLoginInputs fills org, execution and appid from the login page. OnLoginPageCompleted
        /// sets loginRandomCheck. doLoginPost posts all of these fields back.
        /// </summary>
        private string loginOrg = string.Empty;
        private string loginExecution = string.Empty;
        private string loginAppId = string.Empty;
        private string loginSignCheck = string.Empty;
        private string loginMobileNum = string.Empty;
        private string loginRandomCheck = string.Empty;
        private string loginGnmwsukey = string.Empty;
        #endregion

        #region 启动与设置
        /// <summary>
        /// 载入配置（安装配置 BraviVia_ 中的海关代码优先），托盘图标、开机启动快捷方式与内置资源
        /// </summary>
        private void LoadSettings()
        {
            // LoadConfiguration replaces CfgEntity, so a non-empty HGDM is captured first and
            // written back afterwards. This lets an already-set code win over the one in the file.
            // An empty value leaves the file's code in place.
            string hgdm = ConfigurationInfo.CfgEntity.HGDM;
            ConfigurationInfo.LoadConfiguration();
            if (!string.IsNullOrEmpty(hgdm))
            {
                ConfigurationInfo.CfgEntity.HGDM = hgdm;
            }
            TaskBarIconForm();
            IsProtaskBarIconFormStart();
            ReleaseResourceFiles();
            // The Loaded handler is attached last, so MainWindow_Load runs only after the
            // settings, tray icon and resources are in place.
            Loaded += new RoutedEventHandler(MainWindow_Load);
        }

        /// <summary>
        /// 日志列表；最新一行日志显示在 ForegroundTextBlock
        /// </summary>
        private void InitData()
        {
            LogData = new ObservableCollection<DisPlayLogData>();
            LogDetailData = new ObservableCollection<DisPlayLogData>();
            // Every WriteLog call adds to LogList, so this handler fires once per log line and
            // drives the single-line display.
            LogList.CollectionChanged += LogList_CollectionChanged;
        }

        private void ShowBalloonTip(BraviViaMainWindow window)
        {
            // The balloon is shown with a 3000 ms timeout and the window title as its heading.
            window._notifyIcon.ShowBalloonTip(3000, window.Title, "客户端已在后台运行", System.Windows.Forms.ToolTipIcon.Info);
        }

        //托盘单击显示主窗口
        private void nIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button opens the window; other buttons are ignored here.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                ShowMainWindow();
            }
        }

        /// <summary>
        /// 重新载入配置
        /// </summary>
        private void ReLoadData()
        {
            ConfigurationInfo.LoadConfiguration();
            // Re-points the bound ConfigInfo at the freshly loaded entity, so bindings and later
            // reads see the new values.
            ConfigInfo = ConfigurationInfo.CfgEntity;
        }

        /// <summary>
        /// 清除上次未完成的远程操作
        /// </summary>
        private void DelRemoteOperate()
        {
            // Clears the queued rows and both remote-operation flags. After this,
            // IsRemoteOperating returns false unless IsQuerying is still set.
            downloadQueue.Clear();
            TOAD_FrameworkInfomation.IsRemoteOperate = false;
            TOAD_FrameworkInfomation.RemoteOperating = false;
        }

        /// <summary>
        /// 比较当前版本与服务器上的最新版本：小于0表示有新版本
        /// </summary>
        private int CheckVersion()
        {
            // Runs before the comparison, which reads CurrSysVersion and NewSysVersion.
            UpdateHelper.CheckNeedUpdate();
            Version current, latest;
            // Version.TryParse compares numerically, so "1.2.3" against "1.2.10" gives -1 and
            // counts as a newer release, where a string comparison would not.
            if (!Version.TryParse(TOAD_FrameworkInfomation.CurrSysVersion, out current) || !Version.TryParse(TOAD_FrameworkInfomation.NewSysVersion, out latest))
            {
                // If either version is empty or unparsable, the result is 0, treated as equal, so
                // no update is reported.
                return 0;
            }
            return current.CompareTo(latest);
        }

        private bool IsRemoteOperating()
        {
            // Any one of the three flags counts as busy.
            return TOAD_FrameworkInfomation.IsRemoteOperate || TOAD_FrameworkInfomation.RemoteOperating || TOAD_FrameworkInfomation.IsQuerying;
        }
        #endregion

        #region 日志
        /// <summary>
        /// 日志列表显示（在界面线程），并作为最新一行日志
        /// </summary>
        private void WriteLog(string message, LogLevel logLevel, SolidColorBrush brush, bool hideDetail = false)
        {
            // BeginInvoke queues the work without waiting, so worker threads such as the login
            // handlers can log without blocking. Lines from one thread keep their order on the
            // dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                showDAT(message, logLevel, brush, hideDetail);
                // Adding here raises LogList_CollectionChanged, which updates the single
                // newest-line display.
                LogList.Add(new DisPlayLogData { DisPlayColour = brush, DisPlayInfo = message });
            }));
        }

        private void ShowMsgInfo(SVMsgInfo msgInfo)
        {
            // A null message is ignored. Otherwise the title and content are joined with one
            // space.
            if (msgInfo == null)
            {
                return;
            }
            WriteLog(msgInfo.msgTitle + " " + msgInfo.msgContent, LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR);
        }
        #endregion

        #region 登录、账户与任务
        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            Logout();
        }

        /// <summary>
        /// 启动报关单下载服务：下载与口岸卡检测定时器
        /// </summary>
        private void StartBGDService()
        {
            // Passes true to ChangeAutoInterval, while the auto-download checkbox passes false.
            // The flag is forwarded to BeforeHour_ResetTimer.
            ChangeAutoInterval(true);
        }

        /// <summary>
        /// 按设置的下载时间重设下载定时器；开启自动下载时另设口岸卡检测定时器
        /// </summary>
        private void ChangeAutoInterval(bool enabled)
        {
            // The download timer is reset whether or not auto download is on. Only the two
            // card-check timers depend on AutoDown.
            Auto_DownloadIn();
            if (ConfigInfo.AutoDown)
            {
                BeforeHour_ResetTimer(enabled);
                Before_ResetTimer();
            }
            else
            {
                StopBeforeHour();
                StopBefore();
            }
        }

        private void ckbAutoDown_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit true enables auto download. The
            // value is saved before ChangeAutoInterval reads ConfigInfo.AutoDown.
            ConfigInfo.AutoDown = ckbAutoDown.IsChecked == true;
            ConfigurationInfo.CfgEntity = ConfigInfo;
            ConfigurationInfo.SaveConfiguration();
            ChangeAutoInterval(false);
        }

        /// <summary>
        /// 已登录时显示注销入口
        /// </summary>
        private void skipLogin()
        {
            // Being logged in is judged only by a non-empty UserName.
            SetLoginState(!string.IsNullOrEmpty(ConfigInfo.UserName));
            ShowUserInformation();
        }

        private void SetLoginState(bool isLogin)
        {
            LoginUser = isLogin ? Visibility.Collapsed : Visibility.Visible;
            LogoutUser = isLogin ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 授权剩余数量与到期日
        /// </summary>
        private void ShowUserInformation()
        {
            // An empty EndDate hides the authority panel and shows the no-authority panel. Any
            // non-empty EndDate does the opposite.
            AuthorityCount = ConfigInfo.authCount;
            AuthorityEndDate = ConfigInfo.EndDate;
            AuthorityUser = string.IsNullOrEmpty(ConfigInfo.EndDate) ? Visibility.Collapsed : Visibility.Visible;
            NoAuthorityUser = string.IsNullOrEmpty(ConfigInfo.EndDate) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RefreshAccountSelection()
        {
            // Only the reference is reassigned; nothing is reloaded from disk here.
            ConfigInfo = ConfigurationInfo.CfgEntity;
        }

        /// <summary>
        /// 载入任务列表（服务器上的消息）
        /// </summary>
        private void InitTask(bool clear)
        {
            // When clear is true, existing tasks are dropped before the server result is fetched,
            // so stale tasks do not mix with new ones.
            if (clear)
            {
                GTaskManager.Clear();
            }
            getWebSocketResult();
        }

        private void NotifyMsgQueryCompleted(Task<bool> task)
        {
            // Reading Result waits for the task and rethrows its exception if it faulted.
            LogMessage(task.Result ? "任务列表已刷新" : "任务列表刷新失败", LogLevel.Info);
        }

        /// <summary>
        /// 提醒同一业务的消息（资源文件更新等）；提醒关闭后由 OnClosePopupRemind 处理
        /// </summary>
        private void ShowNotifyMsg(CompactPostRes result, string businessId)
        {
            // With no messages nothing is shown. Otherwise every message with a matching
            // BusinessId is shown, one reminder each.
            if (result.SVMsgInfo == null)
            {
                return;
            }
            foreach (SVMsgInfo msg in result.SVMsgInfo)
            {
                if (msg.BusinessId == businessId)
                {
                    RemindManager.Show(msg);
                }
            }
        }
        #endregion

        #region 口岸卡检测
        /// <summary>
        /// 正在检测口岸卡
        /// </summary>
        private bool GetKAKCheck()
        {
            return TOAD_FrameworkInfomation.IsKakChecking;
        }

        private void ModalCheckOpe(Action<DelegateInfo> operate, DelegateInfo delegateInfo)
        {
            // Shows the check window before running operate. The same DelegateInfo is passed on,
            // and CheckOpeWin uses its checkWindow as the owner of the failure popup.
            delegateInfo.checkWindow.ShowMainWindow();
            operate(delegateInfo);
        }

        /// <summary>
        /// 显示口岸卡检测结果；未通过时提示并显示自动检测错误
        /// </summary>
        private void CheckOpeWin(DelegateInfo delegateInfo)
        {
            // The check code is a string compared with "200". Any other value, including an empty
            // one, takes the failure path.
            if (TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode == 200.ToString())
            {
                ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
                WriteLog("口岸卡检测通过", LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR);
                return;
            }
            ErrMsg_Kak_Auto_Visibility = Visibility.Visible;
            WriteLog(TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg, LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
            // ShowDialog blocks until the user closes the reminder.
            new PopupRemind(TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg) { Owner = delegateInfo.checkWindow }.ShowDialog();
        }

        private void KakAttentionBeforeHour()
        {
            WriteLog("自动下载前检测口岸卡，请插好口岸卡", LogLevel.Operate, TOAD_FrameworkInfomation.IMP_LEVEL_COLOR);
        }

        private bool IsKakCheckTime()
        {
            // Whether it is time to check the card depends only on the AutoDown setting.
            return ConfigInfo.AutoDown;
        }

        private void EnableAutoDeclareBefore(bool enabled)
        {
            if (enabled)
            {
                Before_ResetTimer();
            }
            else
            {
                StopBefore();
            }
        }

        private void IniToolSaveCheck(bool saving)
        {
            // The check-state flag and the waiting image are always switched together.
            TOAD_FrameworkInfomation.IsCheckState = saving;
            WaitImg = saving;
        }

        /// <summary>
        /// 保存口岸卡密码（配置、加密的 KAK/KakPWD、定时下载读取的 PARAMETER/CLEAR_LOG_UIN），再用新密码检测口岸卡
        /// </summary>
        private void SaveConfigInfo()
        {
            // The configuration is saved first. The encrypted password is stored next, and then
            // the ini key that the timed download reads, so every store holds the new password.
            ConfigurationInfo.CfgEntity = ConfigInfo;
            ConfigurationInfo.SaveConfiguration();
            SaveKAKPWD();
            new IniFile().IniWriteValue("PARAMETER", "CLEAR_LOG_UIN", ConfigInfo.KakPWD, TOAD_FrameworkInfomation.IniFilePath);
            // The card check runs last, after every store is updated, so it uses the new password.
            EditKakPWDFlash();
        }

        /// <summary>
        /// 立即执行下载（与确认下载消息相同）
        /// </summary>
        private void ConfirmOperate()
        {
            // Setting BGD_Download_Auto to false makes IsDownloadTime return true regardless of
            // the schedule.
            TOAD_FrameworkInfomation.BGD_Download_Auto = false;
            StartBGDService();
            // Set after StartBGDService so this is the last interval written, which makes the
            // upload timer fire about one second later.
            TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = 1000;
        }
        #endregion

        #region 定时下载
        private void ResetUpTimerInterval()
        {
            // Milliseconds until the next scheduled run, capped at Timer_Interval_Max. For
            // example, a run 10 hours away gives 36,000,000 ms, and a smaller cap wins over it.
            double interval = (BusinessDataBiz.GetNextAutoDownTime(DateTime.Now, ConfigInfo.DateIndex, ConfigInfo.TimeIndex) - DateTime.Now).TotalMilliseconds;
            TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = Math.Min(interval, TOAD_FrameworkInfomation.Timer_Interval_Max);
        }

        /// <summary>
        /// 要求立即下载（BGD_Download_Auto 为 false），或开启自动下载且今天是下载日
        /// </summary>
        private bool IsDownloadTime()
        {
            // For example, with BGD_Download_Auto true and AutoDown false, the result is false.
            // With BGD_Download_Auto false, it is true even when AutoDown is off.
            return !TOAD_FrameworkInfomation.BGD_Download_Auto
                || (ConfigInfo.AutoDown && BusinessDataBiz.IsStartDownBgd(DateTime.Now, ConfigInfo.DateIndex));
        }

        private string GetSerialNo()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 上次口岸卡检测未通过
        /// </summary>
        private bool IsNeedCheckCode()
        {
            // An empty code means no check has been recorded, so the answer is false. Only a
            // recorded code other than "200" returns true.
            return !string.IsNullOrEmpty(TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode) && TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode != 200.ToString();
        }

        private void ModifyBGDCheckCode()
        {
            // Clearing both values makes IsNeedCheckCode return false until the next check.
            TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = string.Empty;
            TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = string.Empty;
        }

        /// <summary>
        /// 下载报关单：在界面线程上开始（getPreLog 的工作线程执行 getRes）
        /// </summary>
        private void ExportInfomation(DateTime beginTime, DateTime endTime, ActionCommand actionCommand, bool relodFlag)
        {
            // Invoke is synchronous, so the caller waits until getPreLog has returned on the UI
            // thread.
            Dispatcher.Invoke(new Action(() => getPreLog(beginTime, endTime, actionCommand, relodFlag)));
        }

        /// <summary>
        /// 按月分段排入下载队列，每段带上当前企业的身份；口岸卡登录成功后开始下载
        /// </summary>
        private void getRes(DateTime beginTime, DateTime endTime, bool relodFlag)
        {
            // Every row queued after this call receives the same identity below, so all rows are
            // fetched for the current company's taxpayer.
            Force_PreLog(beginTime, endTime);
            foreach (Dictionary<string, string> row in downloadQueue)
            {
                row["KAKLX"] = "2";
                row["ALKEYSJSWJG"] = ConfigInfo.SwCode;
                row["ALKEYNSRSBH"] = ConfigInfo.Code;
            }
            // Reset before the login, so a true value left over from an earlier run cannot skip
            // the result check below.
            loginSucceeded = false;
            // 大厅更新中或需确认时不登录（提示在界面线程上）
            if (Dispatcher.Invoke(new Func<bool>(downloadBGD)))
            {
                // cmd_login runs on this worker thread. loginSucceeded is set only by
                // OnLoginPageCompleted during that call.
                cmd_login();
            }
            if (loginSucceeded)
            {
                // On success the download continues with the same range and reload flag, and the
                // queue is left as it is.
                cmd_loginCompleted(relodFlag, beginTime, endTime);
                return;
            }
            // An empty account list removes every row, so the queue empties and LoadAccountList
            // resets the UI.
            LoadAccountList(new List<string>());
        }

        /// <summary>
        /// 只留下列出的纳税人的下载；没有可下载的身份时结束本次下载
        /// </summary>
        private void LoadAccountList(List<string> accounts)
        {
            // Rows without ALKEYNSRSBH are dropped as well. For example, with accounts ["A"], rows
            // for A and B leave only A, and the method returns early.
            downloadQueue.RemoveAll(row => !row.ContainsKey("ALKEYNSRSBH") || !accounts.Contains(row["ALKEYNSRSBH"]));
            if (downloadQueue.Count > 0)
            {
                return;
            }
            // Only when nothing is left does this end the query, hide the waiting state and
            // re-enable the tabs.
            TOAD_FrameworkInfomation.IsQuerying = false;
            IniToolSaveCheck(false);
            TabControlEnable = true;
            DownLoading = Visibility.Collapsed;
        }

        private void WriteLoginTime(DateTime beginTime, DateTime endTime)
        {
            // Both ends are formatted as yyyy-MM-dd in one log line.
            LogMessage(string.Format("下载区间：{0:yyyy-MM-dd} 至 {1:yyyy-MM-dd}", beginTime, endTime), LogLevel.Info);
        }

        /// <summary>
        /// 定时下载的结果上传后通知服务器
        /// </summary>
        private void PushBGD(object sender, EventArgs e)
        {
            // Always reports success for the current upload command; sender and e are not read.
            WebSocketService.MessageCenter.GetInstance().CheckStateNotify(TOAD_FrameworkInfomation.BGD_Up_Expand.COMMAND, TOAD_RemoteResult.成功);
        }

        private void ResetConfigCacheFlag()
        {
            ConfigInfo._HGDMIsDirty = false;
        }

        private void ResetBatchDownFlag()
        {
            isBatchDown = false;
        }

        private void SetLoadBGZT(bool loading)
        {
            WaitImg = loading;
        }
        #endregion
    }
}
