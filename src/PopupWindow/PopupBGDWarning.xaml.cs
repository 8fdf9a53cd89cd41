/*
 * Shows a draggable modal reminder window whose message comes from RemindText. The window is its
 * own DataContext, so the XAML bindings resolve against its own properties. The public constructor
 * chains to the private one, which loads the XAML and records the work-area and primary-screen
 * sizes before the text is set. Each button closes the window and reports the choice: Try, Confirm
 * and Close set DialogResult to true, false and null, while Buy sets BuyFlag instead. Callers read
 * the result of ShowDialog and check BuyFlag afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using System.ComponentModel;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// 操作提示框
    /// </summary>
    public partial class PopupBGDWaring : MetroWindow, INotifyPropertyChanged
    {
        private double _Height, _Width, _ScreenHeight, _ScreenWidth;
        private bool _IsLoaded = false;

        /// <summary>
        /// Only the Buy button sets this, and it leaves DialogResult unset, so ShowDialog gives the
        /// same answer as for Confirm; this flag is what tells those two choices apart.
        /// </summary>
        public bool BuyFlag = false; //是否要购买标志 true：是，false：否

        private string _RemindText;
        public string RemindText
        {
            get { return _RemindText; }
            set
            {
                _RemindText = value;
                // The notification lets a binding refresh when the text is replaced after the
                // window has loaded.
                this.OnPropertyChanged("RemindText");
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        private PopupBGDWaring()
        {
            InitializeComponent();
            //获取窗口的高宽
            this._Height = System.Windows.SystemParameters.WorkArea.Height; //获取应用程序工作区的高度,即去除Windows任务栏后剩余的工作区域
            this._Width = System.Windows.SystemParameters.WorkArea.Width;  //获取应用程序工作区的宽度

            //获取屏幕的高宽
            this._ScreenHeight = SystemParameters.PrimaryScreenHeight; //获取主显示器的高度
            this._ScreenWidth = System.Windows.SystemParameters.PrimaryScreenWidth;  //获取主显示器的宽度  

            // This is set after InitializeComponent so the XAML bindings find RemindText on this
            // window; the public constructor assigns the text only after this point, and the
            // change notification carries it to the view.
            this.DataContext = this;
        }

        /// <summary>
        /// 以提示文字打开（如报关单下载需更新的提示）
        /// </summary>
        /// <param name="remindText">提示文字</param>
        public PopupBGDWaring(string remindText)
            : this()
        {
            this.RemindText = remindText;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a ShowDialog caller sees no explicit choice
            // from this button.
            this.Close();
        }

        /// <summary>
        /// 属性改变
        /// </summary>
        PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // This is a lock-free add. It takes a snapshot of the handler list, combines the
                // new handler into it and stores the result only if the field still holds the
                // snapshot. CompareExchange returns the value it found, so a mismatch means
                // another thread changed the list, and the loop retries on that newer list.
                PropertyChangedEventHandler eventHandler = this._PropertyChanged,
                   eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler2 = (PropertyChangedEventHandler)System.Delegate.Combine(
                        eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.
                        CompareExchange<PropertyChangedEventHandler>(
                        ref this._PropertyChanged, eventHandler2, eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the list as it was.
                PropertyChangedEventHandler eventHandler = this._PropertyChanged,
                    eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler2 = (PropertyChangedEventHandler)
                        System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.
                        CompareExchange<PropertyChangedEventHandler>(
                        ref this._PropertyChanged, eventHandler2, eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// 窗口属性改变事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and nothing is raised.
            if (_PropertyChanged != null)
            {
                this._PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        #region 窗口交互

        private void WinTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();//允许拖动窗体
        }
        /// <summary>
        /// 试用按钮点击事件
        /// </summary>
        void btnTry_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult may only be set on a window opened with ShowDialog, otherwise WPF
            // throws InvalidOperationException; true marks the Try choice.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 确认按钮点击事件
        /// </summary>
        void btnConf_Click(object sender, RoutedEventArgs e)
        {
            // false marks Confirm, which a caller can tell apart from Buy only through BuyFlag.
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 关闭窗口按钮点击事件
        /// </summary>
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // null marks closing from the close button, which is neither Try nor Confirm.
            this.DialogResult = null;
            this.Close();
        }
        /// <summary>
        /// 立即购买按钮事件
        /// </summary>
        private void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            this.BuyFlag = true; //确定购买标志
            this.Close();
        }

        #endregion
    }
}
