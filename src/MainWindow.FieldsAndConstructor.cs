/*
 * Partial definition of the main WPF window that holds its state and sets it up, with every
 * bindable value exposed as a property. The constructor builds the XAML content and makes the
 * window its own DataContext, so the properties here are what its bindings read. Most setters
 * raise PropertyChanged so the view refreshes. The feature flags combine a static switch in
 * TOAD_FrameworkInfomation with the window-wide IsFunctionEnable flag. Once the native handle
 * exists, the window routes its Win32 messages through WindowMessageHook and relaxes the message
 * filter for one posted message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using MahApps.Metro;
using System.Timers;
using IXTATIX.Client.Common;
using System.Collections.ObjectModel;
using IXTATIX.Client.Log;
using System.Threading;
using System.ComponentModel;
using System.Web;

namespace IXTATIX.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "<挂起>")]
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow, INotifyPropertyChanged
    {

        private bool IsBackDoor = true;
        private MainButton selectedButton;
        private System.Windows.Forms.NotifyIcon notifyIcon = null;
        private string ExePath = string.Empty;
        private string appFullName = string.Empty;
        private System.Timers.Timer t;

        /// <summary>
        /// 证书展示数据
        /// </summary>
        private List<string> allcerlist;
        /// <summary>
        /// 金税设备信息
        /// </summary>
        private List<string> deviceInfo;

        private bool isShowJsServerDialog;
        private string strBT_DOWNLOADED = string.Empty;
        private DateTime CheckXmlRequestTime = DateTime.MinValue;
        private string CrackJsonString = string.Empty;
        private IXTATIX.Client.Common.WindowWebBrowser HJWebBrowser;
        private string GoodsXMLURL = string.Empty;
        private string VersionXMLURL = string.Empty;
        public string alertText = "";
        private string httpServerUrl = "";
        private string httpServerPort = "";

        private string jsonString = string.Empty;
        private bool isAutoLogin;

        private Dictionary<string, string> updateReqParamDic = new Dictionary<string, string>();
        private Thread LoginCheckFPCRQTread;

        private List<Dictionary<string, string>> listGreenDatas = new List<Dictionary<string, string>>();
        private bool isFirstJSConnected;
        private int workingCount;
        private string UserNameDecrypt;
        private string AppidDecrypt;
        private string pToolnameDecrypt;
        private string pTakenDecrypt;
        private string UploadServerDecrypt;
        private string version;
        private string zipPath;
        private Dictionary<string, string> checkReqParamDic = new Dictionary<string, string>();

        private bool checkResult;
        private string cpcodeselected = string.Empty;
        /// <summary>
        /// This copies a reference, not the contents, so the window and TOAD_FrameworkInfomation
        /// share one dictionary until the ComboBoxData_Company setter assigns another.
        /// </summary>
        private Dictionary<string, string> comboBoxData_Company = TOAD_FrameworkInfomation.ComboBoxData_Company;
        private string cpcode;
        private int passwordBoxWidth = 135;
        /// <summary>
        /// The static UploadOSS flag is read once, when the field is initialized; later changes to
        /// it reach the view only through the CmbcpcodeVisibal setter.
        /// </summary>
        private bool cmbcpcodeVisibal = TOAD_FrameworkInfomation.UploadOSS;
        private bool pwdUp;
        private object jqModel;
        private object sjqyModel;
        /// <summary>
        /// Both dates start at the moment the window is created; the constructor then moves the
        /// start date back to the first day of the month.
        /// </summary>
        private DateTime sDate = DateTime.Now;
        private DateTime eDate = DateTime.Now;
        private bool isFunctionEnable;
        private bool isFlyBGDDownload;
        private bool isFlyJQ;
        private bool isFlySJQY;
        private bool waitImg;
        private ObservableCollection<DisPlayLogData> logData;
        private ObservableCollection<DisPlayLogData> logDetailData;
        private bool isBusy;
        private bool isFirstLoad = true;
        private ConfigEntity configInfo = new ConfigEntity();
        private Visibility panel1Visibility;
        private Visibility panel2Visibility = Visibility.Collapsed;
        private Visibility panel3Visibility = Visibility.Collapsed;
        private Visibility panel4Visibility = Visibility.Collapsed;
        private Visibility panel5Visibility = Visibility.Collapsed;
        private string displayText1 = string.Empty;
        private string displayText2 = string.Empty;
        private string displayText3 = string.Empty;
        private Visibility panel6Visibility = Visibility.Collapsed;
        private Visibility panel7Visibility = Visibility.Collapsed;
        private Visibility panel8Visibility = Visibility.Collapsed;
        private Visibility panel9Visibility = Visibility.Collapsed;
        private Brush foregroundBrush1 = Brushes.Transparent;
        private bool optionEnabled1 = true;
        private string displayText4 = string.Empty;
        private string displayText5 = string.Empty;
        private Visibility panel10Visibility;
        private bool optionEnabled2 = true;
        private bool optionEnabled3 = true;
        private Visibility panel11Visibility = Visibility.Collapsed;
        private Visibility panel12Visibility;
        private string displayText6;
        private Brush foregroundBrush2;
        private string displayText7;
        private bool optionEnabled4;
        private string displayText8;
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// SetLastError lets the caller read the Win32 error code after a false return; this filter
        /// change applies to the whole process, not just this window.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ChangeWindowMessageFilter", SetLastError = true)]
        private static extern bool ChangeWindowMessageFilter(uint message, int flags);

        /// <summary>
        /// The setter calls OnSelectedButtonChanged on every assignment, even when the same button
        /// is assigned again.
        /// </summary>
        private MainButton SelectedButton
        {
            get { return selectedButton; }
            set { selectedButton = value; this.OnSelectedButtonChanged(); }
        }

        /// <summary>
        /// 公司代码
        /// </summary>
        public Dictionary<string, string> HgCpcodeDic { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// 选中的公司代码
        /// </summary>
        public string HgCpcodeSelected { get; set; }

        /// <summary>
        /// 选中的公司代码的位置
        /// </summary>
        public int HgCpcodeSelectedIndex { get; set; }

        /// <summary>
        /// The steps run in this order because hyperlink0 only exists after InitializeComponent.
        /// The event handlers are attached before the window is shown, so SourceInitialized cannot
        /// fire before MainWindow_SourceInitialized is subscribed.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The help link's address comes from the ini, the XAML's address the default.
            this.hyperlink0.NavigateUri = new Uri(TOAD_FrameworkInfomation.ReadIniSetting("ProServerURL", "HelpDocumentUrl", this.hyperlink0.NavigateUri.OriginalString));
            this.DataContext = this;
            this.InitializeMainWindow();
            this.SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
            this.Closing += new CancelEventHandler(Window_Closing);
            this.IsFunctionEnable = true;
            // Worked example: a window opened at 15:30 on 17 March gets SDate = 1 March at 00:00,
            // while EDate keeps 17 March at 15:30.
            this.SDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            this.InitializeWindowHook();
        }

        /// <summary>
        /// 登录的企业
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long", Justification = "<挂起>")]
        public Dictionary<string, string> ComboBoxData_Company
        {
            get { return comboBoxData_Company; }
            set { comboBoxData_Company = value; this.OnPropertyChanged("ComboBoxData_Company"); }
        }

        public string Cpcode
        {
            get { return cpcode; }
            set { cpcode = value; this.OnPropertyChanged("Cpcode"); }
        }

        public int PasswordBoxWidth
        {

            get { return passwordBoxWidth; }
            set { passwordBoxWidth = value; this.OnPropertyChanged("PasswordBoxWidth"); }

        }
        /// <summary>
        /// 公司代码的显示隐藏
        /// </summary>
        public bool CmbcpcodeVisibal
        {
            get
            {
                return cmbcpcodeVisibal;
            }
            set
            {
                cmbcpcodeVisibal = value;
                this.OnPropertyChanged("CmbcpcodeVisibal");
            }
        }

        /// <summary>
        /// SourceInitialized is the earliest point at which WindowInteropHelper.Handle is a real
        /// window handle, so both the filter change and the hook must wait for it.
        /// </summary>
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                // POST_MESSAGE (0xAA) is allowed through the UIPI message filter (flag 1 adds it)
                // so a lower-integrity process can still post it to this window; failure is
                // ignored because the hook below works without it.
                ChangeWindowMessageFilter(TOAD_FrameworkInfomation.POST_MESSAGE, 1);
            }
            catch
            {
            }
            // From here on, every message sent to this window's handle passes through
            // WindowMessageHook before WPF handles it.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(WindowMessageHook));
        }

        public bool PWDUp
        {
            get { return pwdUp; }
            set { pwdUp = value; this.OnPropertyChanged("PWDUp"); }
        }

        public object JQModel
        {
            get { return jqModel; }
            set { jqModel = value; this.OnPropertyChanged("JQModel"); }
        }

        public object SJQYModel
        {
            get { return sjqyModel; }
            set { sjqyModel = value; this.OnPropertyChanged("SJQYModel"); }
        }

        public DateTime SDate
        {
            get { return sDate; }
            set { sDate = value; this.OnPropertyChanged("SDate"); }
        }

        public DateTime EDate
        {
            get { return eDate; }
            set { eDate = value; this.OnPropertyChanged("EDate"); }
        }

        /// <summary>
        /// The getter has no setter of its own. It is true only when the static switch and
        /// IsFunctionEnable are both true: with the switch on and IsFunctionEnable false, the
        /// button is disabled.
        /// </summary>
        public bool BGDDownloadEnable
        {
            get { return TOAD_FrameworkInfomation.BGDDownloadEnable && IsFunctionEnable; }
        }

        public bool JQEnable
        {
            get { return TOAD_FrameworkInfomation.JQEnable && IsFunctionEnable; }
        }

        public bool SJQYEnable
        {
            get { return TOAD_FrameworkInfomation.SJQYEnable && IsFunctionEnable; }
        }

        /// <summary>
        /// Visibility depends only on the static switch. A feature switched off in configuration is
        /// hidden, while IsFunctionEnable only greys out features that are visible.
        /// </summary>
        public Visibility JQVisible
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

        public Visibility BGDDownloadVisible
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

        public Visibility SJQYVisible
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

        /// <summary>
        /// The three *Enable properties are computed and have no setters, so this setter must raise
        /// their notifications too, or their bindings would keep stale values.
        /// </summary>
        public bool IsFunctionEnable
        {
            get { return isFunctionEnable; }
            set
            {
                isFunctionEnable = value;
                this.OnPropertyChanged("IsFunctionEnable");
                this.OnPropertyChanged("JQEnable");
                this.OnPropertyChanged("BGDDownloadEnable");
                this.OnPropertyChanged("SJQYEnable");
            }
        }

        /// <summary>
        /// The three IsFly flags are exclusive only when one is set true: that flag clears the
        /// other two. Setting one false leaves the others unchanged, so all three can end up false.
        /// </summary>
        public bool IsFlyBGDDownload
        {
            get { return isFlyBGDDownload; }
            set
            {
                isFlyBGDDownload = value;
                if (value)
                {
                    // Assigning false to a sibling skips the sibling's own clearing branch, so the
                    // calls stop after one level. The siblings raise their notifications before
                    // this property raises its own.
                    IsFlyJQ = !value;
                    IsFlySJQY = !value;
                }
                this.OnPropertyChanged("IsFlyBGDDownload");
            }
        }

        public bool IsFlyJQ
        {
            get { return isFlyJQ; }
            set
            {
                isFlyJQ = value;
                if (value)
                {
                    // Example: with IsFlyBGDDownload true, setting IsFlyJQ true sets
                    // IsFlyBGDDownload and IsFlySJQY to false, then notifies IsFlyJQ.
                    IsFlyBGDDownload = !value;
                    IsFlySJQY = !value;
                }
                this.OnPropertyChanged("IsFlyJQ");
            }
        }

        public bool IsFlySJQY
        {
            get { return isFlySJQY; }
            set
            {
                isFlySJQY = value;
                if (value)
                {
                    // The same clearing as in the two sibling setters; the order of notifications
                    // is IsFlyBGDDownload, IsFlyJQ, then IsFlySJQY.
                    IsFlyBGDDownload = !value;
                    IsFlyJQ = !value;
                }
                this.OnPropertyChanged("IsFlySJQY");
            }
        }

        public bool WaitImg
        {
            get { return waitImg; }
            set { waitImg = value; this.OnPropertyChanged("WaitImg"); }
        }

        /// <summary>
        /// The field stays null until a collection is assigned. Replacing it raises LogData, while
        /// adding or removing items inside the collection notifies through ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<DisPlayLogData> LogData
        {
            get { return logData; }
            set { logData = value; this.OnPropertyChanged("LogData"); }
        }

        public ObservableCollection<DisPlayLogData> LogDetailData
        {
            get { return logDetailData; }
            set { logDetailData = value; this.OnPropertyChanged("LogDetailData"); }
        }

        /// <summary>
        /// No change notification exists for this value, so bindings read it once and do not see
        /// later changes to CurrSysVersion.
        /// </summary>
        public string CurrentVersion
        {
            get { return TOAD_FrameworkInfomation.CurrSysVersion; }
        }

        /// <summary>
        /// Formatting with "{0}" returns the same text, so the only effect of the getter is to turn
        /// a null value into "": it never returns null.
        /// </summary>
        public string HGDM
        {
            get
            {
                if (!string.IsNullOrEmpty(TOAD_FrameworkInfomation.HGDM))
                {
                    return string.Format("{0}", TOAD_FrameworkInfomation.HGDM);
                }
                return "";
            }
        }
    }
}
