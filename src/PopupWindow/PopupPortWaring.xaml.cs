/*
 * Shows a draggable warning window whose message comes from RemindText, which the window binds to
 * by being its own DataContext. The public constructor chains to the private one, which loads the
 * XAML, records the work-area and primary-screen sizes and sets the DataContext before the text is
 * assigned. The two buttons end the dialog with true or false, so a caller using ShowDialog can
 * tell which one was pressed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// PopupPortWaring.xaml 的交互逻辑
    /// </summary>
    public partial class PopupPortWaring : MetroWindow, INotifyPropertyChanged
    {

        #region Property

        /// <summary>
        /// Screen dimensions are read once from SystemParameters during construction, so later
        /// display changes are not reflected in these fields.
        /// </summary>
        double scWorkAreaHeight;

        double scPrimaryScreenHeight;

        double scWorkAreaWidth;

        double scPrimaryScreenWidth;

        private string remindText;

        /// <summary>
        /// 提示文本
        /// </summary>
        public string RemindText
        {
            get { return this.remindText; }
            set
            {
                this.remindText = value;
                OnPropertyChanged("RemindText");
            }
        }

        #endregion // Property

        #region Constructor

        private PopupPortWaring()
        {
            this.InitializeComponent();

            //获得屏幕工作区及主屏幕的宽高
            this.scWorkAreaHeight = SystemParameters.WorkArea.Height;
            this.scPrimaryScreenHeight = SystemParameters.PrimaryScreenHeight;
            this.scWorkAreaWidth = SystemParameters.WorkArea.Width;
            this.scPrimaryScreenWidth = SystemParameters.PrimaryScreenWidth;
            
            // Pointing the DataContext at the window itself lets XAML bindings reach RemindText,
            // and this class's PropertyChanged keeps those bindings current.
            this.DataContext = this;
        }

        /// <summary>
        /// 显示提示文本的窗口
        /// </summary>
        public PopupPortWaring(string remindText) : this()
        {
            // Setting the value through the property raises PropertyChanged for RemindText.
            this.RemindText = remindText;
        }
        #endregion Constructor

        #region 事件处理

        /// <summary>
        /// 可视区域的左上角单击鼠标可拖动窗体
        /// </summary>
        private void DragBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window with the mouse; it works here because this handler runs
            // while the left button is held down.
            this.DragMove();
        }

        private void btnTry_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult works only on a window opened with ShowDialog and throws
            // otherwise; the value becomes ShowDialog's return, which is true for this button.
            this.DialogResult = true;
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The close button hands back false, so the caller can tell it apart from the other
            // button.
            this.DialogResult = false;
            this.Close();
        }

        #endregion // 事件处理

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised only when a handler is attached, so changes made before anything
        /// subscribes notify no one.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
