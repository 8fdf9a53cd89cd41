/*
 * Exposes window state for XAML bindings: visibility flags, error texts, enable switches, a
 * background brush and counters, each raising PropertyChanged under its property name when set. It
 * also puts an icon in the system tray with a three-item menu, and brings the window back when a
 * custom window message arrives. It keeps a shortcut in the user's Startup folder, and appends
 * timestamped, coloured entries to an output text block through the dispatcher. The registration
 * check writes shared static flags and a time that IsCheckSerial reads, so the server is queried
 * again only when the client is unregistered or a new calendar day has begun.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using IWshRuntimeLibrary;
using MahApps.Metro.Controls;
using IXTATIX.Client.Common;
using IXTATIX.Client.WebSocketService;

namespace IXTATIX.Client
{
    /// <summary>
    /// BraviViaMainWindow.xaml
    /// </summary>
    public partial class BraviViaMainWindow : MetroWindow,INotifyPropertyChanged
    {
        #region 属性
        //编辑按钮显示状态
        public Visibility EditVisibility
        {
            get { return editVisibility; }
            set
            {
                // The field is stored before the event is raised, so a binding that reads the
                // getter while handling the event sees the new value; the event is raised even
                // when the value has not changed.
                this.editVisibility = value;
                // The string must match the property name exactly, because bindings listen by
                // name; a misspelled name compiles but leaves the bound control stale.
                OnPropertyChanged("EditVisibility");
            }
        }        
        //保存按钮显示状态
        public Visibility SaveVisibility
        {
            get { return saveVisibility; }
            set
            {
                this.saveVisibility = value;
                this.OnPropertyChanged("SaveVisibility");
            }
        }
        //申报日期输入错误提示Icon
        public Visibility ErrMsg_Date_Visibility
        {
            get { return errMsgDateVisibility; }
            set
            {
                errMsgDateVisibility = value;
                // The notified name is the underscored property name, which is the binding path,
                // not the camel-case field name.
                OnPropertyChanged("ErrMsg_Date_Visibility");
            }
        }
        //KAK操作员卡输入错误提示Icon
        public Visibility ErrMsg_Kak_Visibility
        {
            get { return errMsgKakVisibility; }
            set
            {
                errMsgKakVisibility = value;
                OnPropertyChanged("ErrMsg_Kak_Visibility");
            }            
        }

        /// <summary>
        /// A separate error-icon flag beside ErrMsg_Kak_Visibility, with its own backing field and
        /// its own change notification.
        /// </summary>
        public Visibility ErrMsg_Kak_Auto_Visibility
        {
            get
            {
                return errMsgKakAutoVisibility;
            }
            set
            {
                errMsgKakAutoVisibility = value;
                OnPropertyChanged("ErrMsg_Kak_Auto_Visibility");
            }
        }
        
        /// <summary>
        /// 申报日期输入错误提示Msg
        /// </summary>
        public string ErrMsg_Date
        {
            get { return errMsgDate; }
            set
            {
                // Holds the message shown next to the date error icon; it is set on its own, apart
                // from ErrMsg_Date_Visibility.
                errMsgDate = value;
                OnPropertyChanged("ErrMsg_Date");
            }
        }
        /// <summary>
        /// KAK操作员卡输入错误提示Msg
        /// </summary>
        public string ErrMsg_Kak
        {
            get { return errMsgKak; }
            set
            {
                errMsgKak = value;
                OnPropertyChanged("ErrMsg_Kak");
            }            
        }
        /// <summary>
        /// 备案未登录或无备案提示显示状态
        /// </summary>
        public Visibility NoAuthorityUser
        {
            get { return noAuthorityUser; }
            set {

                // Setting this also sets RightColour, so the background follows this flag:
                // Collapsed gives Transparent, and any other value (Visible or Hidden) gives
                // White.
                noAuthorityUser = value;
                OnPropertyChanged("NoAuthorityUser");
                if (value == Visibility.Collapsed)
                {
                    RightColour = Brushes.Transparent;
                    return;
                }
                else
                {
                    RightColour = Brushes.White;
                }
            }
        }
        /// <summary>
        /// 备案提示显示(剩余天数)显示状态
        /// </summary>
        public Visibility AuthorityUser
        {
            get { return authorityUser; }
            set
            {
                // Mirrors NoAuthorityUser with the colours swapped, so whichever of the two
                // setters runs last decides RightColour. If both are set to Collapsed,
                // AuthorityUser first gives White and NoAuthorityUser second gives Transparent.
                authorityUser = value;
                OnPropertyChanged("AuthorityUser");
                if (value == Visibility.Collapsed)
                {
                    RightColour = Brushes.White;
                    return;
                }
                else
                {
                    RightColour = Brushes.Transparent;
                }
            }
        }
        /// <summary>
        /// 登录显示状态
        /// </summary>
        public Visibility LoginUser
        {
            get { return loginUser; }
            set
            {
                loginUser = value;
                OnPropertyChanged("LoginUser");
            }
        }
        /// <summary>
        /// 注销显示状态
        /// </summary>
        public Visibility LogoutUser
        {
            get { return logoutUser; }
            set
            {
                logoutUser = value;
                OnPropertyChanged("LogoutUser");
            }
        }
       //背景色
        public Brush RightColour
        {
            get { return rightColour; }
            set {

                // Written directly and by the NoAuthorityUser and AuthorityUser setters; only the
                // latest assignment is kept.
                rightColour = value;
                OnPropertyChanged("RightColour");
            }
        }
        /// <summary>
        /// 菜单的启用和禁止
        /// </summary>
        public bool TabControlEnable
        {
            get { return tabControlEnable; }
            set
            {
                tabControlEnable = value;
                OnPropertyChanged("TabControlEnable");
                // BeginInvoke only queues the empty delegate on the window's dispatcher and
                // returns at once, so the setter never waits for the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                }));
                                   
            }
        }        

        //备案剩余天数
        public string AuthorityEndDate
        {
            get { return authorityEndDate; }
            set
            {
                // Kept as display text, not parsed as a date, so the caller formats it before
                // assigning.
                authorityEndDate = value;
                OnPropertyChanged("AuthorityEndDate");
            }
        }
        //备案剩余数量
        public string AuthorityCount
        {
            get { return authorityCount; }
            set
            {
                authorityCount = value;
                OnPropertyChanged("AuthorityCount");
            }
        }

        public Visibility WaitingState
        {
            get { return waitingState; }
            set
            {
                // A bound visibility flag; the setter only stores the value and notifies.
                waitingState = value;
                OnPropertyChanged("WaitingState");
            }
        }

        /// <summary>
        /// 保存状态
        /// </summary>
        public bool SaveEnable
        {
            get { return saveEnable; }
            set
            {
                // Bound enable flag; changing it only notifies and runs no other logic.
                saveEnable = value;
                OnPropertyChanged("SaveEnable");
            }
        }
        /// <summary>
        /// 卡密码状态
        /// </summary>
        public bool KakPWDEnable
        {
            get { return kakPWDEnable; }
            set
            {
                kakPWDEnable = value;
                OnPropertyChanged("KakPWDEnable");
            }
        }

        public Visibility DownLoading
        {
            get { return downLoading; }
            set
            {
                // A bound visibility flag; the setter only stores the value and notifies.
                downLoading = value;
                OnPropertyChanged("DownLoading");
            }
        }

        public GTaskManager GTaskManager
        {
            // Unlike the other properties, this one raises no PropertyChanged, so bindings to it
            // do not update when it is replaced.
            get { return _taskManager; }
            set { _taskManager = value; }
        }

        #endregion

        #region  创建任务栏图标
        /// <summary>
        /// 停靠条处理
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        IntPtr DockWndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) 
        {
            //响应停靠条消息
            if (msg == TOAD_FrameworkInfomation.POST_MESSAGE)
            {
                // Fits the HwndSourceHook signature; only the custom message held in
                // TOAD_FrameworkInfomation.POST_MESSAGE restores the window, and every other
                // message falls through untouched.
                this.ShowMainWindow();
            }
            // handled is never set, so each message, including the custom one, still goes on to
            // later hooks and default processing.
            return IntPtr.Zero;
        }
        
        /// <summary>
        /// 创建任务栏图标
        /// </summary>
        private void TaskBarIconForm()
        {
            // The three WinForms menu items are wired to the Show, Hide and Close handlers; their
            // order in the array below is the order they appear in the tray menu.
            System.Windows.Forms.MenuItem item1;
            item1 = new System.Windows.Forms.MenuItem("还原");
            item1.Click += new EventHandler(Show);
            System.Windows.Forms.MenuItem item2;
            item2 = new System.Windows.Forms.MenuItem("最小化");
            item2.Click += new EventHandler(Hide);
            System.Windows.Forms.MenuItem item3;
            item3 = new System.Windows.Forms.MenuItem("退出");
            item3.Click += new EventHandler(Close);
            //关联托盘控件
            System.Windows.Forms.MenuItem[] menuItems = new System.Windows.Forms.MenuItem[] { item1, item2, item3 };

            // Kept in a field so the icon object outlives this method; Visible is set last, after
            // the icon, click handler and menu are attached.
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Icon = Properties.Resources.icon;
            // Mouse clicks on the icon go to nIcon_MouseClick, while the context menu is shown by
            // WinForms itself on a right click.
            _notifyIcon.MouseClick += new MouseEventHandler(nIcon_MouseClick);
            _notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(menuItems);
            _notifyIcon.Visible = true;
        }
        /// <summary>
        /// 开机启动
        /// </summary>
        /// <returns></returns>
        private bool IsProtaskBarIconFormStart()
        {
            // The current user's Startup folder; a shortcut placed there starts the program at
            // sign-in.
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            
            // The file name is appended straight to ApplicationBase, so this relies on that path
            // ending with a directory separator.
            string startPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"BraviVia.exe";
            string shortcutFile = startupFolder + @"\BraviVia.exe.lnk";
            try
            {
                var shell = new IWshRuntimeLibrary.WshShellClass();
                // CreateShortcut returns a shortcut object for the path whether or not the file
                // exists; if it exists, its stored target can be read.
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutFile);
                // An existing shortcut whose target already matches, ignoring case, is left
                // unchanged; a missing file or a stale target falls through and the shortcut is
                // rewritten.
                if (System.IO.File.Exists(shortcutFile) && shortcut.TargetPath.Equals(startPath, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                shortcut.TargetPath = startPath;
                shortcut.Description = "跨境出口退税管理平台客户版";
                shortcut.WorkingDirectory = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                shortcut.WindowStyle = 7;
                shortcut.IconLocation = startPath;
                // Save writes or overwrites the .lnk file; a failure here lands in the catch
                // below.
                shortcut.Save();
                return true;
            }
            catch (Exception) { }
            // Any exception, such as a COM or file access failure, is swallowed, so false is the
            // only sign that the shortcut could not be ensured.
            return false;
        }
        //托盘点击事件
        public void ShowMainWindow()
        {
            //窗口位置异常时恢复默认大小并居中
            if (this.Left < 0)
            {
                //设置窗体的宽度
                this.Width = 900;
                //设置窗体的高度
                this.Height = 600;
                // A negative Left counts as off-screen: the window is reset to 900×600 and
                // centred. With a 1920×1040 work area, Left = 960 − 450 = 510 and Top = 520 − 300
                // = 220. A negative Top alone does not trigger this.
                this.Left = SystemParameters.WorkArea.Width / 2 - this.Width / 2;
                this.Top = SystemParameters.WorkArea.Height / 2 - this.Height / 2;
            }
            // Show comes before Activate, because a hidden window cannot be activated; setting
            // WindowState to Normal then restores a minimized window.
            this.Show();
            this.Activate();
            //设置窗体的显示模式
            this.WindowState = System.Windows.WindowState.Normal;
            //窗体置于顶层
            this.Topmost = true;
            // Topmost stays true after this method returns, so the window remains above other
            // windows until it is cleared.
            this.Focus();

        }
        /// <summary>
        /// 日志文件统一处理
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="level"></param>
        /// <param name="clearTextBuffer"></param>
        private void LogMessage(string msg, LogLevel level, bool clearTextBuffer = false)
        {
            //输出信息
            LogMessage(msg, level, new SolidColorBrush(Color.FromArgb(255, 0, 0, 200)), clearTextBuffer);
        }
        /// <summary>
        /// 日志文件统一处理
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="level"></param>
        /// <param name="colour"></param>
        /// <param name="clearTextBuffer"></param>
        private void LogMessage(string msg, LogLevel level, SolidColorBrush colour, bool clearTextBuffer = false)
        {
            //为防止文件被打开时报错到UI界面上,使用 dispatcher 捕获
            try
            {
                // Queuing on the application dispatcher lets this be called from any thread, and
                // calls at the same priority are appended in the order they were made. The catch
                // only covers queuing; an exception thrown while the delegate runs on the UI
                // thread is not caught here.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        //获取编辑状态时的时间
                        DateTime nowTime = DateTime.Now;

                        // Each entry adds a blank separator line, then the timestamp, the level
                        // and the message on their own lines. Only the level and the message take
                        // the colour. clearTextBuffer empties the block first.
                        if (clearTextBuffer)
                        {
                            OutputTextBlock.Inlines.Clear();
                        }
                        OutputTextBlock.Inlines.Add(new System.Windows.Documents.LineBreak()); 
                        // The timestamp uses the current culture's default date and time format.
                        Run run1 = new Run(nowTime.ToString());
                        OutputTextBlock.Inlines.Add(run1);
                        OutputTextBlock.Inlines.Add(new System.Windows.Documents.LineBreak()); 

                        // The level appears as its enum member name.
                        Run run2 = new Run(level.ToString());
                        run2.Foreground = colour;
                        OutputTextBlock.Inlines.Add(run2);
                        OutputTextBlock.Inlines.Add(new System.Windows.Documents.LineBreak());

                        Run run3 = new Run(msg);
                        run3.Foreground = colour;
                        OutputTextBlock.Inlines.Add(run3);

                        OutputTextBlock.Inlines.Add(new System.Windows.Documents.LineBreak()); 
                    }
                    )
                    );
            }
            catch (Exception ex)
            {
                //错误捕获
                CommonUtil.WriteErrorLog(GetType().ToString(), ex.ToString());
            }
        }
        #endregion

        #region 注册与版本检查
        /// <summary>
        /// 是否需要检查注册信息(未注册或已跨天时需要检查)
        /// </summary>
        /// <returns></returns>
        public static bool IsCheckSerial()
        {
            // When the client is not registered, the check is always needed.
            if (!TOAD_FrameworkInfomation.Serial_no_flag)
            {
                return true;
            }
            DateTime nowTime = DateTime.Now;
            // Only calendar dates are compared. A last check at 23:59 yesterday and now 00:01
            // gives 1 day, so true; any time earlier today gives 0, so false; a clock moved
            // backwards gives a negative span, so false.
            TimeSpan span = nowTime.Date - TOAD_FrameworkInfomation.Serial_no_lasttime.Date;
            return span.TotalDays > 0;
        }
        /// <summary>
        ///  注册 与 检查版本
        /// </summary>
        private void CheckSerial_BraviVia()
        {
            try
            {
                // Cleared first, so a failed query or an exception leaves this flag false.
                TOAD_FrameworkInfomation.Serial_bravivia_flag = false;

                //读取本地保存的注册信息
                string serialCode = BizFunction.DESDecrypst(new IniFile().IniReadValue("CPXX", "CPUUID", TOAD_FrameworkInfomation.IniFilePath), TOAD_FrameworkInfomation.KEY);

                // The first query succeeds only with code 200, and then both flags and the check
                // time are set; the second query is sent only if this one does not return 200.
                if (BusinessDataBiz.ClientQuerySerial(ConfigInfo.HGDM, ConfigInfo.Code, ConfigInfo.QYLX, ConfigInfo.CName,
                                                        serialCode, "QUERY_TYPE_1", "").code == 200)
                {
                    TOAD_FrameworkInfomation.Serial_bravivia_flag = true;
                    TOAD_FrameworkInfomation.Serial_no_flag = true;
                    TOAD_FrameworkInfomation.Serial_no_lasttime = DateTime.Now;
                }
                else if (BusinessDataBiz.ClientQuerySerial(ConfigInfo.HGDM, ConfigInfo.Code, ConfigInfo.QYLX, ConfigInfo.CName,
                                                        serialCode, "QUERY_TYPE_2", "QUERY_FLAG").code == 200)
                {
                    // The second query type, on 200, marks the client as registered and records
                    // the time, but leaves Serial_bravivia_flag false.
                    TOAD_FrameworkInfomation.Serial_bravivia_flag = false;
                    TOAD_FrameworkInfomation.Serial_no_flag = true;
                    TOAD_FrameworkInfomation.Serial_no_lasttime = DateTime.Now;
                }
                else
                {
                    // When neither query returns 200, Serial_no_flag becomes false, so
                    // IsCheckSerial returns true and the check runs again next time.
                    CommonUtil.WriteErrorLog(this.GetType().ToString(), "注册出现问题或后台服务器故障.");
                    TOAD_FrameworkInfomation.Serial_no_flag = false;
                }
            }
            catch (Exception ex)
            {
                // On an exception only the log is written; Serial_bravivia_flag stays false, while
                // Serial_no_flag and the last check time keep their earlier values.
                CommonUtil.WriteErrorLog(this.GetType().ToString(), ex.ToString());
            }
        }
        #endregion

        #region 服务端返回的CompactPost的回调函数
        /// <summary>
        /// 服务端返回的CompactPost的回调函数
        /// </summary>
        /// <param name="yRequestCode"></param>
        /// <param name="yText"></param>
        private void CallJson(CompactPostRes yRequestCode, string yText)
        {
        }
        #endregion

        #region 窗口事件
        /// <summary>
        /// 按住鼠标拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove requires the left mouse button to be down, which this handler for the
            // left-button press guarantees; called at any other time it throws
            // InvalidOperationException.
            this.DragMove();
        }
        /// <summary>
        /// 打开帮助链接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The address is passed to Process.Start, which on .NET Framework uses shell execute
            // by default and so opens it with the system's default handler.
            Process.Start("https://help.example/");
        }
        #endregion
    }
}
