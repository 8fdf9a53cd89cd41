/*
 * Downloads a new program version from object storage and shows the download progress in a window,
 * then hands off to UpdateHelper.NewUpdate. The constructor binds the window to itself and calls
 * init, which fills the version texts and the list of change notes, then starts UpdateProgram on a
 * background task. That path runs DownloadZip, which checks connectivity, clears the local
 * download folder and streams the zip in fixed 10240-byte ranges through GetObjectPartly2. The
 * bound properties carry sizes and progress to the view, while failures are written straight to
 * txbDownloadState through the dispatcher.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Resources;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ServiceModel;
using Aliyun.OpenServices.OpenStorageService;
using System.Net.NetworkInformation;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using System.Windows.Interop;

namespace IXTATIX.Client
{
    /// <summary>
    /// Interaction logic for OnlineUpdate.xaml
    /// </summary>
    public partial class OnlineUpdate : MahApps.Metro.Controls.MetroWindow, INotifyPropertyChanged
    {
        #region property

        private string _TotalSize = "";
        public string TotalSize
        {
            get { return _TotalSize; }
            set
            {
                _TotalSize = value;
                this.OnPropertyChanged("TotalSize");
            }
        }

        private string _DownloadedSize = "";
        public string DownloadedSize
        {
            get { return _DownloadedSize; }
            set
            {
                _DownloadedSize = value;
                this.OnPropertyChanged("DownloadedSize");
            }
        }
        /// <summary>
        /// Percent complete from 1 to 100, set on the background download task.
        /// </summary>
        private int _ProgressValue;
        public int ProgressValue
        {
            get { return _ProgressValue; }
            set
            {
                _ProgressValue = value;
                this.OnPropertyChanged("ProgressValue");
            }
        }

        private string _DownloadState = "";
        public string DownloadState
        {
            get { return _DownloadState; }
            set
            {
                _DownloadState = value;
            }
        }

        private string _VersionInfo = "";
        public string VersionInfo
        {
            get { return _VersionInfo; }
            set
            {
                _VersionInfo = value;
                this.OnPropertyChanged("VersionInfo");
            }
        }
        private string _VersionInfoNew;
        public string VersionInfoNew
        {
            get { return _VersionInfoNew; }
            set
            {
                _VersionInfoNew = value;
                this.OnPropertyChanged("VersionInfoNew");
            }
        }
        /// <summary>
        /// One entry per non-empty line of the update details, filled once by init.
        /// </summary>
        private ObservableCollection<string> _updateInfoCollection = new ObservableCollection<string>();
        public ObservableCollection<string> UpdateInfoCollection
        {
            get { return _updateInfoCollection; }
            set
            {
                _updateInfoCollection = value;
                this.OnPropertyChanged("UpdateInfoCollection");
            }
        }
        private Visibility _ProgressBarVisibility;
        public Visibility ProgressBarVisibility
        {
            get { return _ProgressBarVisibility; }
            set
            {
                _ProgressBarVisibility = value;
                this.OnPropertyChanged("ProgressBarVisibility");
            }
        }

        private string _UpdReminder = "";
        public string UpdReminder
        {
            get { return _UpdReminder; }
            set
            {
                _UpdReminder = value;
                this.OnPropertyChanged("UpdReminder");
            }
        }

        DataSet dataSource = new DataSet();

        #endregion
        #region constructor funcion
        /// <summary>
        /// DataContext is set to the window itself so the XAML bindings resolve against these
        /// properties; init runs after InitializeComponent because its failure paths use named
        /// controls.
        /// </summary>
        public OnlineUpdate()
        {
            InitializeComponent();
            this.DataContext = this;
            init();
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every bound setter calls this; without it the view would keep showing the old value.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region function
        /// <summary>
        /// Version texts and notes are filled first on the UI thread; the download then starts and
        /// does not block the window.
        /// </summary>
        private void init()
        {
            VersionInfo = TOAD_FrameworkInfomation.CurrSysVersion;
            VersionInfoNew = TOAD_FrameworkInfomation.NewSysVersion;
            try
            {
                // Splitting on CRLF with StringSplitOptions.None leaves empty entries for blank
                // lines, which the check below drops.
                string[] sArray = TOAD_FrameworkInfomation.UpdatedDetail.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                foreach (string temp in sArray)
                {
                    if (!string.IsNullOrEmpty(temp))
                        UpdateInfoCollection.Add(temp);
                }
            }
            catch { }
            Task.Factory.StartNew(() =>
            {
                UpdateProgram();
            });
        }

        /// <summary>
        /// Runs on a pool thread, so any exception that escapes DownloadZip ends here, is logged
        /// and shown in red.
        /// </summary>
        public void UpdateProgram()
        {
            try
            {
                Logger.Writer.Log("计划升级到", LogLevel.Warn, "升级");
                DownloadZip();
            }
            catch (Exception e)
            {
                // The status text block belongs to the UI thread, so it must be changed through
                // the dispatcher from this task.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    txbDownloadState.Text = "升级失败";
                    txbDownloadState.Foreground = Brushes.Red;
                    Logger.Writer.Log(e.ToString(), LogLevel.Error, "升级");
                }));
            }

        }
        public void DownloadZip()
        {
            // With no connection the method stops before touching the local folder.
            if (!UpdateHelper.IsConnectedInternet())
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    txbDownloadState.Text = "升级失败"; ///没有连接到升级服务器
                    txbDownloadState.Foreground = Brushes.Red;
                }));
                return;
            }
            try
            {
                // The version info is saved before the download, so it is recorded even if the
                // download fails later.
                UpdateHelper.SaveSysVerInfo(TOAD_FrameworkInfomation.NewSysVerUrl);
                // The whole local download folder is deleted recursively, so files from an earlier
                // attempt are removed first.
                if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                            TOAD_FrameworkInfomation.LocalFilePathName)))
                    Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                            TOAD_FrameworkInfomation.LocalFilePathName), true);

                // The object key is folder/version/version.zip, and the same key is used to ask
                // for the object size that bounds the ranged reads.
                GetObjectPartly2(TOAD_FrameworkInfomation.BucketName, TOAD_FrameworkInfomation.NewSysVerFol + "/" + TOAD_FrameworkInfomation.NewSysVerUrl + "/" + TOAD_FrameworkInfomation.NewSysVerUrl + ".zip",
                    UpdateHelper.GetDir(TOAD_FrameworkInfomation.LocalFilePathName) + @"\" + TOAD_FrameworkInfomation.NewSysVerUrl + ".zip",
                    UpdateHelper.GetObjectSize(TOAD_FrameworkInfomation.BucketName,
                    TOAD_FrameworkInfomation.NewSysVerFol + "/" + TOAD_FrameworkInfomation.NewSysVerUrl + "/" + TOAD_FrameworkInfomation.NewSysVerUrl + ".zip"));

                // Reached only when the whole download finished without an exception.
                UpdateHelper.NewUpdate();
            }
            catch (OssException e)
            {
                Logger.Writer.Log(string.Format("错误代码:'{0}'; 错误信息:'{1}'", e.ErrorCode, e.Message), LogLevel.Error, "升级");
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // A PermanentRedirect error code gets its own message about the server; every
                    // other storage error shows the plain failure text.
                    if ("PermanentRedirect".Equals(e.ErrorCode))
                    {
                        txbDownloadState.Text = "升级失败:没有连接到升级服务器";
                        txbDownloadState.Foreground = Brushes.Red;
                    }
                    else
                    {
                        txbDownloadState.Text = "升级失败";
                        txbDownloadState.Foreground = Brushes.Red;
                    }
                }));
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Logger.Writer.Log(e.ToString(), LogLevel.Error, "升级");
                    txbDownloadState.Text = "升级失败";
                    txbDownloadState.Foreground = Brushes.Red;
                }));
            }
        }

        #region 局部下载文件
        /// <summary>
        /// 传入每次下载流的开始位置和结束位置来下载文件
        /// 与GetObject方法相比 该方法传入下载进度
        /// </summary>
        /// <param name="bucketName">存储空间名称</param>
        /// <param name="key">key</param>
        /// <param name="localFilePath">要下载的本地路径，例如d://test.txt</param>
        /// <param name="fileLength">远端储存文件大小</param>  
        public void GetObjectPartly2(string bucketName,
                                                string key,
                                                string localFilePath,
                                                long fileLength)
        {
            // OpenOrCreate keeps an existing file; the folder deletion in DownloadZip is what
            // normally makes it new.
            FileStream fs = new FileStream(localFilePath, FileMode.OpenOrCreate);
            try
            {
                BufferedStream bufferedStream = new BufferedStream(fs);

                // The file is fetched in parts of 10240 bytes, and CalPartCount decides how many.
                int partCount = UpdateHelper.CalPartCount(fileLength, 10240);
                double TotalSizeTemp = ((double)fileLength) / 1024;
                // Bytes are shown as whole kilobytes with grouping, e.g. 2,048,000 bytes gives
                // "2,000KB".
                TotalSize = TotalSizeTemp.ToString("#,##0KB");
                for (int i = 0; i < partCount; i++)
                {
                    // This is the start offset of part i, e.g. part 2 starts at byte 20480.
                    long partSize = 10240 * i;
                    // The end offset is inclusive and the last part is cut to what remains: for a
                    // 25000-byte file, part 2 has 4520 bytes left and ends at 20480 + 4520 - 1 =
                    // 24999.
                    long endPos = partSize + (10240 < fileLength - partSize ? 10240 : fileLength - partSize) - 1;
                    UpdateHelper.Download(bufferedStream, partSize, endPos, localFilePath, bucketName, key);
                    // Integer division gives the percent, e.g. 3 parts give 33, 66, 100; with more
                    // than 100 parts the first values round to 0, so they are raised to 1.
                    int tempProgGress = Convert.ToInt32((i + 1) * 100 / partCount) < 1 ? 1 : Convert.ToInt32((i + 1) * 100 / partCount);
                    ProgressValue = tempProgGress;
                    double TotalDounded = ((double)endPos) / 1024;
                    // The downloaded size is taken from the inclusive end offset of the part just
                    // written.
                    DownloadedSize = TotalDounded.ToString("#,##0KB");
                }
                // Flush pushes the buffered bytes into the file stream before it is disposed
                // below.
                bufferedStream.Flush();
                ProgressValue = 100;
            }
            finally
            {
                // Disposing the file stream runs even when a part download throws, so the file
                // handle is released before the error reaches DownloadZip.
                if (fs != null)
                    fs.Dispose();
            }
        }
        #endregion

        #endregion

        private void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            // The help link comes from the ProServerURL/UpdateHelpUrl setting, with the built-in
            // address as the default when the setting is absent.
            Process.Start(TOAD_FrameworkInfomation.ReadIniSetting("ProServerURL", "UpdateHelpUrl", "http://203.0.113.37/HelpDocument/2_程序升级/新系统(2.0)升级说明书.doc"));
        }

        private void TitleBarBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window has its own title bar area, so dragging it moves the window.
            this.DragMove();
        }
    }
}
