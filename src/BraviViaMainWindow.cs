/*
 * Holds the bindable state for the main WPF window of the client: login, JQ, SJQY and BGD download
 * panels, date and declaration-number query fields, logs and configuration. The constructor
 * subscribes to popup-close events and installs a window message hook once the native handle
 * exists. It loads settings before opening the websocket, subscribes to its messages, and then
 * seeds default values. Each settable property calls OnPropertyChanged with its own name so that
 * bindings refresh. Whether a feature can be used depends on static TOAD_FrameworkInfomation flags
 * combined with IsFunctionEnable. The three IsFly flags act as a single choice, so at most one of
 * them is true.
 */
namespace IXTATIX.Client {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using Client.Common;
    using Client.PopupWindow;
    using Client.WebSocketService;
    using MahApps.Metro.Controls;
    using Timer = global::System.Timers.Timer;
    using global::System.ComponentModel;

    public partial class BraviViaMainWindow : MetroWindow, INotifyPropertyChanged {
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        private string _url = string.Empty;
        private string _userInfo = string.Empty;
        private Timer _loginTimer;
        private List<string> _detailItems;
        private List<string> _jqDetailColumns;//加签的几个明细表字段
        private bool _isTimer;
        private string _lastTime = string.Empty;
        private DateTime _logDateTime = DateTime.MinValue;
        private string _logSaveDirPath = string.Empty;
        private Dictionary<string, string> _donwLoadState = new Dictionary<string, string>();
        private Thread _downloadThread;
        private List<Dictionary<string, string>> _jqArray = new List<Dictionary<string, string>>();
        private bool _downloadState;
        private int _downloadProcess;
        private/*状态描述*/ string _progress;
        private/*最近一次发出状态变更报文时间*/ string _lastProgressTime;
        private string _fhxx;
        private string _zxjg;
        private string _resultPath;
        private string _bwdm;
        private string _bwmc;
        private Dictionary<string, string> mandatoryInfo = new Dictionary<string, string>();
        private bool _isBusy;

        //保存所有登录界面的CP_CODE及其对应的单位名称，以供报关单下载界面使用
        public Dictionary<string, string> HgCpcodeDic { get { return _hgCpcodeNameDic; } set { _hgCpcodeNameDic = value; } }
        /// <summary>
        /// Backing store for HgCpcodeDic. The public setter swaps in the caller's dictionary
        /// reference rather than filling this one, so the caller and this window share the same
        /// instance afterwards.
        /// </summary>
        private Dictionary<string, string> _hgCpcodeNameDic = new Dictionary<string, string>();

        //登录界面选择的出口业务申报编码
        public string HgCpcodeSelected { get { return _hgCpcodeSelected; } set { _hgCpcodeSelected = value; } }
        private string _hgCpcodeSelected;

        //登录界面选择的出口业务申报编码所在行
        public int HgCpcodeSelectedIndex { get { return _hgCpcodeSelectedIndex; } set { _hgCpcodeSelectedIndex = value; } }
        /// <summary>
        /// Stays 0 until the login screen sets it, so row 0 is the default selection.
        /// </summary>
        private int _hgCpcodeSelectedIndex;

        // ReSharper disable once InconsistentNaming
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ChangeWindowMessageFilter(uint message, int flag);

        public BraviViaMainWindow() {
            InitializeComponent();
            // This is a static event, so the subscription keeps this window reachable for as long
            // as RemindManager holds the handler.
            RemindManager.Closed += new ClosePopupRemindHandler(OnClosePopupRemind);
            // Setting the window itself as DataContext lets the XAML bindings resolve directly
            // against the properties declared here.
            DataContext = this;
            InitWindow();
            // WPF creates the native window handle only after SourceInitialized fires, so the hook
            // that needs that handle is installed from this handler.
            SourceInitialized += new EventHandler(Window_SourceInitialized);
            Closing += new CancelEventHandler(MainWindow_Closing);
            // 先载入配置：websocket 的连接令牌带配置中的企业（QyId）
            LoadSettings();
            // The listener is added right after the socket is set up, so OnMessage receives every
            // Message action from then on.
            MessageCenter.GetInstance().InitWebSocket();
            MessageCenter.GetInstance().AddEventListener(ActionType.Message, new WebSocketEventHandler(OnMessage));
            // Besides IsFunctionEnable itself, this raises change notifications for JQEnable,
            // BGDDownloadEnable and SJQYEnable, so those three bindings read their combined
            // values.
            IsFunctionEnable = true;
            // Sets the start date to midnight on the first day of the current month. For example,
            // running on the 17th gives the 1st of that month. EDate keeps the DateTime.Now value
            // from its field initializer.
            SDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            InitData();
            // Replaces the empty ConfigEntity from the field initializer with the shared
            // configuration entity and raises ConfigInfo so bound fields pick it up.
            ConfigInfo = ConfigurationInfo.CfgEntity;
        }

        /// <summary>
        /// ShowMsgInfo runs before the null check, so it is called even when MsgInfo is null. The
        /// window closes only for a non-null message whose id is none of the three XTSV codes.
        /// </summary>
        private void OnClosePopupRemind(object sender, CloseRemindEventArgs e) {
            ShowMsgInfo(e.MsgInfo);
            if (e.MsgInfo == null) {
                return;
            }
            // MsgId is a string, so it is compared against the names of the enum members produced
            // by ToString.
            if (e.MsgInfo.MsgId == IXTATIX.Client.Common.MsgId.XTSV1001.ToString()
                || e.MsgInfo.MsgId == IXTATIX.Client.Common.MsgId.XTSV1002.ToString()
                || e.MsgInfo.MsgId == IXTATIX.Client.Common.MsgId.XTSV1003.ToString()) {
                return;
            }
            // Passing null sender and arguments means Close must not read either of them.
            Close(null, null);
        }

        /// <summary>
        /// Flag 1 adds POST_MESSAGE to the window's UIPI message filter so that processes at lower
        /// integrity can post it. Any exception from the call is swallowed, so the hook below is
        /// installed even if the filter change fails.
        /// </summary>
        private void Window_SourceInitialized(object sender, System.EventArgs e) {
            try {
                ChangeWindowMessageFilter(TOAD_FrameworkInfomation.POST_MESSAGE, 1);
            } catch { }
            // DockWndProc now sees every message sent to this window's handle before WPF handles
            // it.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(DockWndProc));
        }
        #region 登录属性

        private bool _pwdUp;

        public bool PWDUp
        {
            get => _pwdUp;
            set
            {
                _pwdUp = value;
                OnPropertyChanged("PWDUp");
            }
        }

        #endregion 登录属性

        #region 网银属性
        private object _jqModel;
        public object JQModel { get => _jqModel; set { _jqModel = value; OnPropertyChanged("JQModel"); } }
        #endregion

        #region 三级企验属性
        private object _sjqyModel;

        public object SJQYModel
        {
            get => _sjqyModel;
            set
            {
                _sjqyModel = value;
                OnPropertyChanged("SJQYModel");
            }
        }
        #endregion

        #region BGD
        private DateTime _sDate = DateTime.Now;
        private DateTime _eDate = DateTime.Now;

        public DateTime SDate
        {
            get => _sDate;
            set
            {
                _sDate = value;
                OnPropertyChanged("SDate");
            }
        }

        public DateTime EDate
        {
            get => _eDate;
            set
            {
                _eDate = value;
                OnPropertyChanged("EDate");
            }
        }
        #endregion


        /// <summary>
        /// 报关单下载可用
        /// </summary>
        public bool BGDDownloadEnable
        {
            // This property has no setter, so bindings only re-read it when the IsFunctionEnable
            // setter raises its name. A change to the static flag on its own does not refresh the
            // UI.
            get { return TOAD_FrameworkInfomation.BGDDownloadEnable && IsFunctionEnable; }
        }
        public bool JQEnable
        {
            get { return TOAD_FrameworkInfomation.JQEnable && IsFunctionEnable; }
        }
        /// <summary>
        /// 三级企验可用
        /// </summary>
        public bool SJQYEnable
        {
            get { return TOAD_FrameworkInfomation.SJQYEnable && IsFunctionEnable; }
        }


        #region visible

        /// <summary>
        /// Depends only on the static flag and not on IsFunctionEnable. A feature that is switched
        /// on therefore stays visible, possibly disabled, while one that is switched off is
        /// collapsed. No change notification is raised for this property.
        /// </summary>
        public System.Windows.Visibility JQVisible
        {
            get
            {
                if (!TOAD_FrameworkInfomation.JQEnable)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        //报关单
        public System.Windows.Visibility BGDDownloadVisible
        {
            get
            {
                if (!TOAD_FrameworkInfomation.BGDDownloadEnable)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        //三级企验
        public System.Windows.Visibility SJQYVisible
        {
            get
            {
                if (!TOAD_FrameworkInfomation.SJQYEnable)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        #endregion visible


        #region To Fly

        private bool _isFunctionEnable;
        private bool _isFlyBgdDownload;

        /// <summary>
        /// Also notifies the three derived Enable properties, since each of them combines its
        /// static flag with this value.
        /// </summary>
        public bool IsFunctionEnable
        {
            get => _isFunctionEnable;
            set
            {
                _isFunctionEnable = value;
                OnPropertyChanged("IsFunctionEnable");
                OnPropertyChanged("JQEnable");
                OnPropertyChanged("BGDDownloadEnable");
                OnPropertyChanged("SJQYEnable");


            }
        }
        /// <summary>
        /// 报关单下载
        /// </summary>
        public bool IsFlyBGDDownload
        {
            get => _isFlyBgdDownload;
            set
            {
                _isFlyBgdDownload = value;

                // The guard is required. Without it, setting false would assign true to the other
                // flags, and they would set this one back and recurse. Example: setting IsFlyJQ to
                // true sets IsFlyBGDDownload and IsFlySJQY to false, and their own guards skip
                // further work.
                if (value){
                    IsFlyJQ = !value;
                    IsFlySJQY = !value;
                }

                OnPropertyChanged("IsFlyBGDDownload");
            }
        }

        private bool _isFlyJq;
        public bool IsFlyJQ
        {
            get => _isFlyJq;
            set
            {
                _isFlyJq = value;
                
                // Setting false leaves the other two flags unchanged, so all three can end up
                // false at once.
                if (value){
                    IsFlyBGDDownload = !value;
                    IsFlySJQY = !value;
                }

                OnPropertyChanged("IsFlyJQ");
            }
        }

        private bool _isFlySjqy;
        /// <summary>
        /// 三级企验
        /// </summary>
        public bool IsFlySJQY
        {
            get => _isFlySjqy;
            set
            {
                _isFlySjqy = value;

                if (value){
                    IsFlyBGDDownload = !value;
                    IsFlyJQ = !value;
                }

                OnPropertyChanged("IsFlySJQY");
            }
        }
        #endregion



        private bool _waitImg;

        public bool WaitImg
        {
            get => _waitImg;
            set
            {
                _waitImg = value;
                OnPropertyChanged("WaitImg");
            }
        }

        /// <summary>
        /// Replacing the whole collection raises LogData. Items added to the existing collection
        /// notify through ObservableCollection itself.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<IXTATIX.Client.Log.DisPlayLogData> _logData;

        public System.Collections.ObjectModel.ObservableCollection<IXTATIX.Client.Log.DisPlayLogData> LogData
        {
            get => _logData;
            set
            {
                _logData = value;
                OnPropertyChanged("LogData");
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<IXTATIX.Client.Log.DisPlayLogData> _logDetailData;

        public System.Collections.ObjectModel.ObservableCollection<IXTATIX.Client.Log.DisPlayLogData> LogDetailData
        {
            get => _logDetailData;
            set
            {
                _logDetailData = value;
                OnPropertyChanged("LogDetailData");
            }
        }

        /// <summary>
        /// A read-only passthrough with no change notification, so the binding reads it once.
        /// </summary>
        public string CurrentVersion => TOAD_FrameworkInfomation.CurrSysVersion;

        public string HGDM
        {
            // The getter reads the framework value and adds a dash, so "5300" becomes "5300-",
            // while null or empty gives an empty string.
            get => string.IsNullOrEmpty(TOAD_FrameworkInfomation.HGDM) ? string.Empty : $"{TOAD_FrameworkInfomation.HGDM}-";
            set
            {
                // The setter writes to the configuration entity instead of the source the getter
                // reads, and turns a null value into an empty string.
                ConfigurationInfo.CfgEntity.HGDM = value ?? string.Empty;
                OnPropertyChanged("HGDM");
            }
        }

        private string _bgdNo = string.Empty;

        public string BgdNo
        {
            get => _bgdNo;
            set
            {
                _bgdNo = value;
                OnPropertyChanged("BgdNo");
            }
        }

        private bool _isByBgdNo;

        public bool IsByBgdNo
        {
            get => _isByBgdNo;
            set
            {
                _isByBgdNo = value;
                OnPropertyChanged("IsByBgdNo");
            }
        }

        /// <summary>
        /// Query by date starts as true and query by BgdNo starts as false, so the date range is
        /// the initial query mode.
        /// </summary>
        private bool _isByDate = true;

        public bool IsByDate
        {
            get => _isByDate;
            set
            {
                _isByDate = value;
                OnPropertyChanged("IsByDate");
            }
        }

        /// <summary>
        /// This placeholder keeps ConfigInfo non-null until the constructor assigns the shared
        /// entity.
        /// </summary>
        private ConfigEntity _configInfo = new ConfigEntity();

        public ConfigEntity ConfigInfo
        {
            set
            {
                _configInfo = value;
                OnPropertyChanged("ConfigInfo");
            }
            get => _configInfo;
        }

        /// <summary>
        /// Left at the enum default, which is Visible, so this is the only one of the first five
        /// panels shown at start.
        /// </summary>
        private System.Windows.Visibility _panelVisibility1;

        private System.Windows.Visibility _panelVisibility2 = System.Windows.Visibility.Collapsed;

        private System.Windows.Visibility _panelVisibility3 = System.Windows.Visibility.Collapsed;

        private System.Windows.Visibility _panelVisibility4 = System.Windows.Visibility.Collapsed;

        private System.Windows.Visibility _panelVisibility5 = System.Windows.Visibility.Collapsed;

        private string _panelText1 = string.Empty;
        private string _panelText2 = string.Empty;
        private System.Windows.Visibility _panelVisibility6 = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _panelVisibility7 = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _panelVisibility8 = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _panelVisibility9 = System.Windows.Visibility.Collapsed;

        private System.Windows.Media.Brush _statusBrush;

        /// <summary>
        /// The first two flags start true and _panelFlag3 starts false.
        /// </summary>
        private bool _panelFlag1 = true;

        private string _panelText3 = string.Empty;

        private string _panelText4 = string.Empty;

        private System.Windows.Visibility _panelVisibility10;

        private bool _panelFlag2 = true;
        private bool _panelFlag3;
        private System.Windows.Visibility _panelVisibility11 = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Captures the shared GTaskManager instance once, when the field is initialized.
        /// </summary>
        private IXTATIX.Client.WebSocketService.GTaskManager _taskManager = IXTATIX.Client.WebSocketService.GTaskManager.Instance;
    }
}
