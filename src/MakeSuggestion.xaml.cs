/*
 * Lets a user send a suggestion, or upload a log along with contact and company details, and also
 * serves as an error reporter. The window's mode comes from its title: the default title sends
 * through BusinessDataBiz, and any other title goes through UploadLogFileService. The send button
 * validates input in CheckData, runs SaveSuggestion on a background task, then returns to the UI
 * thread to close the window or re-enable the button. In report mode, closing without a successful
 * send starts an automatic upload of the error message from OnClosing, and ShowErrorReporter
 * relies on this by closing a window it never shows.
 */
using System;
using System.Windows;
using System.ComponentModel;
using IXTATIX.Client.Common;
using IXTATIX.Client.PopupWindow;
using System.Windows.Input;
using System.Threading.Tasks;
using MahApps.Metro.Controls;

namespace IXTATIX.Client
{
    /// <summary>
    /// MakeSuggestion.xaml 的交互逻辑
    /// </summary>
    public partial class MakeSuggestion : MetroWindow, INotifyPropertyChanged
    {

        #region 变量

        private readonly UploadLogFileService _uploadLogFileService = new UploadLogFileService();

        /// <summary>
        /// Set only after a successful send, so OnClosing does not upload an already sent report a
        /// second time.
        /// </summary>
        private bool _needClosgeMainWindow;

        #endregion 变量

        public bool IsMakeSuggestion
        {
            // Compared against the field's initial value, so any change of title, such as the
            // error-report title, switches the window to log upload.
            get { return TitleText == "提出意见"; }
        }

        /// <summary>
        /// 错误报告（ShowErrorReporter 打开）：未发送就关闭时自动上传（AUTOUPLOAD）。
        /// 上传日志（主窗口打开）为 false。
        /// </summary>
        public bool IsReport { get; set; }

        /// <summary>
        /// 打开者要求关闭后刷新其配置的标志（同 UserLogin.UpdateWindow）。本窗口只保存 [CompanyTemp]，
        /// 不改 ConfigurationInfo.CfgEntity，没有要交给打开者的配置，故不读它；唯一的打开者（BraviVia 主窗口）设为 false。
        /// </summary>
        public bool UpdateWindow { get; set; }

        #region 属性

        private ConfigEntity _configEntity = new ConfigEntity();
        public ConfigEntity ConfigEntity
        {
            get
            {
                return _configEntity;
            }
            set
            {
                _configEntity = value;
                OnPropertyChanged("ConfigEntity");
            }
        }

        private string _titleText = "提出意见";
        public string TitleText
        {
            get
            {
                return _titleText;
            }
            set
            {
                _titleText = value;
                OnPropertyChanged("TitleText");
            }
        }

        private string _btnContent = "发 送";
        public string BtnContent
        {
            get
            {
                return _btnContent;
            }
            set
            {
                _btnContent = value;
                OnPropertyChanged("BtnContent");
            }
        }

        private string _error;
        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        private string _mesaage;
        public string Message
        {
            get
            {
                return _mesaage;
            }

            set
            {
                _mesaage = value;
                OnPropertyChanged("Message");
            }
        }


        public MakeSuggestion()
        {
            InitializeComponent();
            // Bindings resolve against this window's own properties, so assigning ConfigEntity,
            // Error or Message raises PropertyChanged for them.
            DataContext = this;
            // Prefills the contact and company fields from the stored company temp info; the
            // titled constructor runs this first and only then sets the title.
            ConfigEntity = ConfigurationInfo.GetCompTempInfos();
        }

        /// <summary>
        /// 以给定标题打开："提出意见"发送意见，其它标题上传当天的日志文件。
        /// </summary>
        public MakeSuggestion(string titleText) : this()
        {
            TitleText = titleText;
        }

        #endregion

        private void Move_Window(object sender, MouseButtonEventArgs e)
        {
            DragMove();
           
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Close();
           
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckData())
            {
                return;
            }
            // Disabled before the background send so a second click cannot start a parallel
            // request; both the empty-content exit and the failure path re-enable it.
            btnSave.IsEnabled = false;
            var content = suggestContent.Text.Trim();
            if (string.IsNullOrEmpty(content))
            {
                btnSave.IsEnabled = true;
                return;
            }
            // Dispatcher.Invoke brings the result back because the button, the message box and
            // Close must be used on the UI thread.
            Task.Factory.StartNew(()=> 
            {
                var result = SaveSuggestion(ConfigEntity, content, IsMakeSuggestion ? "POST" : "UPLOADFILE");
                Dispatcher.Invoke((Action)(() =>
                {
                    if (result)
                    {
                        this._needClosgeMainWindow = true;
                        PopupMSGBox.Show("发送成功", MessageBoxButton.OK);
                        Close();
                    }
                    else
                    {
                        btnSave.IsEnabled = true;
                        PopupMSGBox.Show("发送失败", MessageBoxButton.OK);
                    }
                }));             
            });        
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The automatic upload happens only for an error report in upload mode that was closed
            // without a successful send.
            if (IsReport && !IsMakeSuggestion && !_needClosgeMainWindow)
            {
                // Fire-and-forget: closing does not wait for the upload, and its result is
                // discarded.
                Task.Factory.StartNew(() =>
                {
                    SaveSuggestion(ConfigEntity, Message, "AUTOUPLOAD");
                });
            }
        }

        /// <summary>
        /// 保存意见和用户信息
        /// </summary>
        /// <param name="config"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private bool SaveSuggestion(ConfigEntity config, string content, string type)
        {
            // The contact and company fields are saved before sending, so they are kept for the
            // next open even when the send fails.
            ConfigurationInfo.SetCompTempInfo(config.Code, config.NsrdjNo, config.HGDM, config.SwCode);
            ConfigurationInfo.SetCompTempInfo("Phone", config.Phone);
            ConfigurationInfo.SetCompTempInfo("UserName", config.UserName);
            ConfigurationInfo.SetCompTempInfo("CName", config.CName);
            if (IsMakeSuggestion)
            {
                return BusinessDataBiz.SaveSuggestPost(config, content, string.Empty, string.Empty, type);
            }
            else
            {
                return _uploadLogFileService.UploadLogFile(config, content, type);
            }
        }

        private bool CheckData()
        {
            // A missing entity is replaced with an empty one, so the checks below read its fields
            // instead of the entity itself being null.
            if (ConfigEntity == null)
            {
                ConfigEntity = new ConfigEntity();
            }
            if (string.IsNullOrEmpty(ConfigEntity.UserName.Trim()))
            {
                Error = "请输入姓名";
                tb_UserName.Focus();
                return false;
            }
            // The length must be exactly 11, so a 10-character number such as "1380013800" is
            // rejected.
            if (ConfigEntity.Phone.Length != 11)
            {
                Error = "请输入手机号";
                tb_Phone.Focus();
                return false;
            }
            // HGDM and Code are optional, but if filled in they must be exactly 10 and 18
            // characters long.
            if (!string.IsNullOrEmpty(ConfigEntity.HGDM) && ConfigEntity.HGDM.Length != 10)
            {
                Error = "海关代码应为10位,请重新填写";
                tb_HGDM.Focus();
                return false;
            }
            if (!string.IsNullOrEmpty(ConfigEntity.Code) && ConfigEntity.Code.Length != 18)
            {
                Error = "请输入商务平台编码";
                tb_Code.Focus();
                return false;
            }
            // The checks run in this order, and the first failing one sets Error and moves focus
            // to its field.
            if (string.IsNullOrEmpty(Message))
            {
                Error = "请输入内容";
                suggestContent.Focus();
                return false;
            }
            Error = string.Empty;
            return true;
        }

        public static bool? ShowErrorReporter(string message)
        {
            // Returns false without showing anything when the same message was already reported
            // within the recorder's interval.
            if (!ExceptionRecorder.Instance.AccessDateWithinInterval(message)) //防止异常短时间内重复弹出
            {
                // In this framework mode the window is never shown: closing it at once makes
                // OnClosing start the automatic upload, and the method then falls through to
                // return false.
                if (XTBZ.HTS.ToString().Equals(TOAD_FrameworkInfomation.XTBZ))
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MakeSuggestion win = new MakeSuggestion("错误报告");
                        win.IsReport = true;
                        win.Message = message;
                        ExceptionRecorder.Instance.SetExceptionDate(message);//将异常纪录下来
                        win.Close();
                    }));
                else
                    return (bool?)Application.Current.Dispatcher.Invoke(new Func<bool?>(() =>
                    {
                        //弹出提示信息框              
                        MakeSuggestion win = new MakeSuggestion("错误报告");
                        win.IsReport = true;
                        // Report mode with the button relabelled; the method returns the modal
                        // dialog's nullable result.
                        win.BtnContent = "关 闭";
                        win.Message = message;
                        ExceptionRecorder.Instance.SetExceptionDate(message);//将异常纪录下来
                        return win.ShowDialog();
                    }));
            }
            return false;
        }

        // 当属性改变时发生
        public event PropertyChangedEventHandler PropertyChanged;

        // 属性改变后执行
        protected void OnPropertyChanged(string propertyName)
        {
            // Raised only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
