/*
 * Holds the shared state and commands behind popup message windows. It is a base view model that
 * turns an SVMsgInfo into a bindable title, text and optional link, with default OK and Cancel
 * captions and an error line that starts collapsed. The constructor splits the message content and
 * fills these properties. The four command properties send view actions to empty virtual hooks
 * that subclasses override. Every bindable property except SVMsgInfo raises PropertyChanged
 * through the PropertyChangedBase helper, while the logging delegate is only stored here for
 * subclasses and may be null.
 */
namespace IXTATIX.Client.PopupWindow
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using IXTATIX.Client.Common;

    public class PopupMsgViewModelBase : PropertyChangedBase
    {
        #region Property

        /// <summary>
        /// Logging callback passed to the two-argument constructor; it is null when the
        /// single-argument constructor is used, so subclasses must check it before invoking.
        /// </summary>
        protected Action<string, LogLevel, SolidColorBrush, bool> RecordLogAction;

        private SVMsgInfo msg;
        /// <summary>
        /// 提示信息
        /// </summary>
        public SVMsgInfo SVMsgInfo
        {
            get { return msg; }
            set { msg = value; }
        }

        private string title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        private string text;
        /// <summary>
        /// 提示
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        private string linkUri;
        /// <summary>
        /// 链接
        /// </summary>
        public string LinkUri
        {
            get { return linkUri; }
            set
            {
                linkUri = value;
                OnPropertyChanged("LinkUri");
            }
        }

        private string okButtonContent;
        /// <summary>
        /// Ok 按钮文本
        /// </summary>
        public string OkButtonContent
        {
            get { return okButtonContent; }
            set
            {
                okButtonContent = value;
                OnPropertyChanged("OkButtonContent");
            }
        }

        private string cancelButtonContent;
        /// <summary>
        /// Cancel 按钮文本
        /// </summary>
        public string CancelButtonContent
        {
            get { return cancelButtonContent; }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged("CancelButtonContent");
            }
        }

        private bool isCancelButtonVisible;
        /// <summary>
        /// Cancel 按钮是否可见
        /// </summary>
        public bool IsCancelButtonVisible
        {
            get { return isCancelButtonVisible; }
            set
            {
                isCancelButtonVisible = value;
                OnPropertyChanged("IsCancelButtonVisible");
            }
        }

        private string errMsg;
        /// <summary>
        /// Error text for the popup; whether it shows is controlled separately through
        /// ErrMsgVisibility, which starts Collapsed.
        /// </summary>
        public string ErrMsg
        {
            get { return errMsg; }
            set
            {
                errMsg = value;
                OnPropertyChanged("ErrMsg");
            }
        }

        private Visibility errMsgVisibility = Visibility.Collapsed;
        public Visibility ErrMsgVisibility
        {
            get { return errMsgVisibility; }
            set
            {
                errMsgVisibility = value;
                OnPropertyChanged("ErrMsgVisibility");
            }
        }

        private bool isBusy = false;
        /// <summary>
        /// Busy flag that subclasses can set; this class only stores it and notifies bindings.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        
        #endregion // Property

        #region Constructor

        /// <summary>
        /// Builds the view model without a logging callback by passing null to the full
        /// constructor.
        /// </summary>
        public PopupMsgViewModelBase(SVMsgInfo token)
            : this(null, token)
        {
        }

        public PopupMsgViewModelBase(Action<string, LogLevel, SolidColorBrush, bool> recordLogAction, SVMsgInfo token)
        {
            // Defaults go straight into the backing fields, so no change notifications fire for
            // them; the OK and Cancel captions default to the Chinese words for confirm and
            // cancel.
            text = string.Empty;
            okButtonContent = "确定";
            cancelButtonContent = "取消";
            errMsg = string.Empty;
            errMsgVisibility = Visibility.Collapsed;

            this.RecordLogAction = recordLogAction;
            this.SVMsgInfo = token;

            // With a null token, Text stays empty and Title and LinkUri stay null.
            if (token != null)
            {
                if (!string.IsNullOrEmpty(token.msgContent))
                {
                    // Content is split on the "$$$" separator. The first piece becomes Text and
                    // the second, when present, becomes LinkUri, so "Disk full$$$help" gives Text
                    // "Disk full" and LinkUri "help". Any pieces after the second are dropped, and
                    // without a separator the whole content is Text and LinkUri stays null.
                    string[] parts = token.msgContent.Split(new string[] { "$$$" }, StringSplitOptions.None);
                    this.Text = parts[0];
                    if (parts.Count() > 1)
                    {
                        this.LinkUri = parts[1];
                    }
                }
                // A null title is stored as an empty string, so bindings always receive a string
                // when a token is given.
                this.Title = token.msgTitle ?? "";
            }
        }

        #endregion // Constructor

        #region Command

        /// <summary>
        /// Each read of this property builds a new RelayCommand that passes the command parameter
        /// to DoOkCommand; the Cancel, Link and Loaded commands below follow the same pattern with
        /// their own hooks.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                return new RelayCommand<object>(
                    delegate(object a)
                    {
                        this.DoOkCommand(a);
                    }
                );
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand<object>(
                    delegate(object a)
                    {
                        this.DoCancelCommand(a);
                    }
                );
            }
        }

        public ICommand LinkCommand
        {
            get
            {
                return new RelayCommand<object>(
                    delegate(object a)
                    {
                        this.DoLinkCommand(a);
                    }
                );
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                return new RelayCommand<object>(
                    delegate(object a)
                    {
                        this.Loaded(a);
                    }
                );
            }
        }

        #endregion // Command

        #region Method

        /// <summary>
        /// Hook for the OK action; it does nothing here, so the popup only reacts once a subclass
        /// overrides it, and the same holds for the hooks below.
        /// </summary>
        protected virtual void DoOkCommand(object args)
        {
        }

        protected virtual void DoCancelCommand(object args)
        {
        }

        protected virtual void DoLinkCommand(object args)
        {
        }

        /// <summary>
        /// Runs when LoadedCommand fires and receives its parameter; empty by default.
        /// </summary>
        protected virtual void Loaded(object args)
        {
        }

        #endregion // Method

    }
}
