/*
 * Shows a small update-reminder window that slides up from below the screen into the bottom-right
 * corner of the work area, and slides back down before it actually closes. On load it fills the
 * bound reminder text and reads detail text from a local file, showing the detail link only when
 * that file exists and the text is non-empty. Either button deletes that file before closing. The
 * IsClosed flag links OnClosing and s_Completed: the first close is cancelled to play the exit
 * animation, and the second close goes through.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using System.IO;
using System.Windows.Media.Animation;
using System.ComponentModel;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// PopupUpdateRemind.xaml 的交互逻辑
    /// </summary>
    public partial class PopupUpdateRemind : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// 默认高度
        /// </summary>
        double deforthHeight;
        #region 动画的初始化参数
        /// <summary>
        /// 起始位置的纵坐标
        /// </summary>
        double formTop; 
        /// <summary>
        /// 最终位置的横坐标
        /// </summary>
        double finallyLeft;
        /// <summary>
        /// 窗口关闭时候判断值，在DoubleAnimation的Complete中更改此值，使得Window的Close方法执行，值为false
        /// </summary>
        bool IsClosed;
        #endregion
        /// <summary>
        /// 本地获取的升级详细信息
        /// </summary>
        string detailInfo = string.Empty;
        /// <summary>
        /// 由于是动态绑定，故创建事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region 更新提醒详细地址
        string remindText;
        /// <summary>
        /// 由于是动态绑定，故创建属性
        /// </summary>
        public string RemindText
        {
            get { return remindText; }
            // The setter raises PropertyChanged, so a value assigned after the bindings attach (in
            // Window_Loaded) still reaches the XAML.
            set { remindText = value; OnPropertyChanged("RemindText"); }
        }
        #endregion
        #region 是否更新获取成功
        Visibility haveDetail;
        /// <summary>
        /// 由于是动态绑定，故创建属性
        /// </summary>
        public Visibility HaveDetail
        {
            get { return haveDetail; }
            // Raising the change is what lets Window_Loaded show or hide the detail link after the
            // window is already bound.
            set { haveDetail = value; OnPropertyChanged("HaveDetail"); }
        }
        #endregion

        #region 构造函数
        public PopupUpdateRemind()
        {
            InitializeComponent();
            Rect screenWorkingArea = SystemParameters.WorkArea;//屏幕未遮盖住任务栏部分的大小
            deforthHeight = screenWorkingArea.Height;//保存会面窗体的默认上边距
            this.formTop = SystemParameters.PrimaryScreenHeight;//起始位置y坐标
            this.finallyLeft = screenWorkingArea.Width;//屏幕未遮盖住任务栏部分的宽度
            // This places the window 10 px in from the right edge of the work area. For example, a
            // 1920-wide work area and a 300-wide window give Left = 1610.
            this.Left = finallyLeft - this.Width - 10;//窗口的初始位置的左边距
            // This sits 5 px above the taskbar. For example, a 1040-high work area and a 200-high
            // window give Top = 835. The opening animation ends at this same value.
            this.Top = deforthHeight - this.Height - 5;
            this.IsClosed = true;//默认为真

            // The window is its own DataContext, so bindings to RemindText and HaveDetail resolve
            // against these properties.
            this.DataContext = this;//绑定时候，要找到自己

            this.HaveDetail = Visibility.Collapsed;//默认关闭详细信息连接的显示

            Storyboard s = new Storyboard();//创建故事版
            DoubleAnimation da = new DoubleAnimation();//动画对象
            // The animation starts at the full primary screen height, below the visible area, so
            // the window appears to rise into place.
            da.From = this.formTop;//动画对像的起始位置
            da.To = this.deforthHeight - this.Height - 5;
            da.Duration = TimeSpan.FromSeconds(0.7);//动画的执行时间
            Storyboard.SetTarget(da, this);//指定动画的目标
            Storyboard.SetTargetProperty(da, new PropertyPath(Window.TopProperty));//指定动画的目标属性
            s.Children.Add(da);//将动画单元 加入到故事版
            s.Begin();//开始播放动画
        }
        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is null while no binding has subscribed, so it is checked before being
            // raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 关闭窗口的时候，处理动画事件
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // IsClosed starts true, so the first Close call is cancelled and only starts the
            // slide-down animation.
            if (this.IsClosed == true)
            {
                e.Cancel = true;//取消窗口的关闭行为
                Storyboard s = new Storyboard();//创建故事版
                s.Completed += new EventHandler(s_Completed);//设置动画完成时候的处理事件

                DoubleAnimation da = new DoubleAnimation();//动画对象              
                da.To = this.formTop;
                // The slide-down runs from the resting Top used in the constructor back to the
                // off-screen start.
                da.From = this.deforthHeight- this.Height-5;//动画对像的起始位置                
                da.Duration = TimeSpan.FromSeconds(0.7);//动画的执行时间                
                Storyboard.SetTarget(da, this);//指定动画的目标                     
                Storyboard.SetTargetProperty(da, new PropertyPath(Window.TopProperty));//指定动画的目标属性                
                s.Children.Add(da);//将动画单元 加入到故事版                
                s.Begin();//开始播放动画         
            }
            //如果非true的话 使该Window的Close方法执行
            base.OnClosing(e);
        }

        /// <summary>
        /// 在动画执行完成的时候处理的 动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void s_Completed(Object sender, EventArgs e)
        {
            // Clearing the flag before closing again is required: otherwise OnClosing would cancel
            // the close and restart the animation every time.
            this.IsClosed = false;//修改执行完动画 ，倍判断的值
            this.Close();//执行Window的Close方法
        }
        #endregion

        #region 关闭窗口的事件
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Deleting the info file means that a later Window_Loaded finds it missing and keeps
            // the detail link collapsed.
            if (System.IO.File.Exists(TOAD_FrameworkInfomation.LogPath + TOAD_FrameworkInfomation.GetXmlInfoFileName))
            {
                System.IO.File.Delete(TOAD_FrameworkInfomation.LogPath + TOAD_FrameworkInfomation.GetXmlInfoFileName);
            }
            this.Close();
        }
        #endregion

        #region 显示升级信息
        private void hyp_Detail_Click(Object sender, RoutedEventArgs e)
        {
            // detailInfo was already read into memory in Window_Loaded, so the file can be deleted
            // after the detail window opens.
            new PopupUpdateInfo(this.detailInfo).Show();
            if (System.IO.File.Exists(TOAD_FrameworkInfomation.LogPath + TOAD_FrameworkInfomation.GetXmlInfoFileName))
            {
                System.IO.File.Delete(TOAD_FrameworkInfomation.LogPath + TOAD_FrameworkInfomation.GetXmlInfoFileName);
            }
            this.Close();
        }
        #endregion

        #region 获取本地升级的字段信息
        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            string str = TOAD_FrameworkInfomation.LogPath + TOAD_FrameworkInfomation.GetXmlInfoFileName;
            this.RemindText = string.Format("客户端已升级到 {0} 版本。", TOAD_FrameworkInfomation.CurrSysVersion);
            // The text is read before the existence check. The link is shown only if the file
            // exists and this text is not null or empty.
            this.detailInfo = IXTATIX.Client.Common.UpdateHelper.GetLocalSysVerInfo(str);
            if (!File.Exists(str) || string.IsNullOrEmpty(this.detailInfo))
            {
                this.HaveDetail = Visibility.Collapsed;
                return;
            }
            this.HaveDetail = Visibility.Visible;
        }
        #endregion
    }
}
