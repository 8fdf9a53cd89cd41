/*
 * A WPF notification window slides up from below the primary screen to sit 10 by 5 pixels from the
 * work area's bottom-right corner, then slides back down before it actually closes. Its text,
 * button caption and button visibility raise PropertyChanged so the XAML, bound through
 * DataContext set to the window itself, refreshes. Closing takes two passes: the first is
 * cancelled and starts the reverse animation, whose completion sets a flag and calls Close again
 * so the second pass goes through.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ServiceModel;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// PopupRemind.xaml 的交互逻辑
    /// </summary>
    public partial class PopupRemind : Window, INotifyPropertyChanged
    {
        public string RemindText
        {
            get { return _RemindText; }
            set
            {
                _RemindText = value;
                OnPropertyChanged("RemindText");
            }
        }

        public string ButtonContent
        {
            get { return buttonContent; }
            set
            {
                buttonContent = value;
                OnPropertyChanged("ButtonContent");
            }
        }

        public Visibility ButtonVisibility
        {
            get { return _ButtonVisibility; }
            set
            {
                _ButtonVisibility = value;
                OnPropertyChanged("ButtonVisibility");
            }
        }

        private double WorkAreaHeight;
        private double topR;
        private double WorkAreaWidth;
        private double lefR;
        private bool _reallyCanceled;
        private string _RemindText;
        private string buttonContent;
        private Visibility _ButtonVisibility;
        private SVMsgInfo _token;

        private PopupRemind()
        {
            // The work area excludes the taskbar, so the resting spot sits above it.
            WorkAreaHeight = System.Windows.SystemParameters.WorkArea.Height;
            //开始位置是屏幕底部之下即不可见
            topR = SystemParameters.PrimaryScreenHeight;
            WorkAreaWidth = System.Windows.SystemParameters.WorkArea.Width;
            lefR = SystemParameters.PrimaryScreenWidth;
            this.buttonContent = "查看详细";
            // Raises no event yet, because PropertyChanged has no subscribers before
            // InitializeComponent and the DataContext assignment.
            ButtonVisibility = Visibility.Collapsed;

            InitializeComponent();
            DataContext = this;

            //通知框距离右下角（10，5）
            Left = WorkAreaWidth - this.Width - 10;
            // Width and Height come from the XAML, so this must follow InitializeComponent; with a
            // 1040-high work area and a 100-high window, Top is 935.
            Top = WorkAreaHeight - this.Height - 5;

            Storyboard sb = new Storyboard();

            // The animation drives Top, so it overrides the value just assigned while it runs.
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = topR,
                To = WorkAreaHeight - this.Height - 5,
                Duration = TimeSpan.FromSeconds(0.7),
            };
            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Window.TopProperty));

            sb.Children.Add(animation);
            sb.Begin();
        }

        /// <summary>
        /// 显示一条提醒文字（详细按钮默认隐藏）。
        /// </summary>
        public PopupRemind(string remindText) : this()
        {
            RemindText = remindText;
        }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // False on the first close request, so the close is cancelled and replaced by the
            // slide-out.
            if (!_reallyCanceled)
            {
                e.Cancel = true;

                Storyboard sb = new Storyboard();
                sb.Completed += sb_Completed;

                DoubleAnimation animation = new DoubleAnimation()
                {
                    To = topR,
                    From = WorkAreaHeight - this.Height - 5,
                    Duration = TimeSpan.FromSeconds(0.7),
                };
                Storyboard.SetTarget(animation, this);
                Storyboard.SetTargetProperty(animation, new PropertyPath(Window.TopProperty));

                sb.Children.Add(animation);
                sb.Begin();
            }
            // On the first pass this still carries Cancel = true, so the window stays open.
            base.OnClosing(e);
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            // Set before Close so the nested OnClosing takes the real-close path instead of
            // starting another animation.
            _reallyCanceled = true;
            this.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Unlike the other properties, this raises no PropertyChanged.
        /// </summary>
        public SVMsgInfo Token
        {
            get { return _token; }
            set
            {
                _token = value;
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // After this button, Token reads null, while btn_Detail_Click leaves it as it was.
            Token = null;
            this.Close();
        }

        private void btn_Detail_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
