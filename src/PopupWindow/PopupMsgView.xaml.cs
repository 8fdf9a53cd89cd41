/*
 * A Metro-styled dialog window that closes itself when its view model says so. The constructor
 * binds IsWindowClosed to the DataContext's IsOk; when that turns true, the change callback sets
 * DialogResult to true, which closes a window opened with ShowDialog. When the window loads, the
 * view model's LoadedCommand runs with the window as its parameter. If the DataContext is not a
 * PopupMsgViewModelBase, the command is skipped.
 */
using System.Windows;
using System.Windows.Data;
using MahApps.Metro.Controls;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// 消息弹窗的视图：DataContext 为 PopupMsgViewModelBase 的派生类。
    /// 按钮命令的参数为本窗口，视图模型借此设置 DialogResult 或 IsWindowClosed 关闭窗口。
    /// </summary>
    public partial class PopupMsgView : MetroWindow
    {
        public static readonly DependencyProperty IsWindowClosedProperty = DependencyProperty.Register(
            "IsWindowClosed", typeof(bool), typeof(PopupMsgView), new PropertyMetadata(false, OnIsWindowClosedChanged));

        /// <summary>
        /// 置为 true 时以确认结果（ShowDialog 返回 true）关闭窗口；视图模型的 IsOk 绑定到此
        /// </summary>
        public bool IsWindowClosed
        {
            get { return (bool)GetValue(IsWindowClosedProperty); }
            set { SetValue(IsWindowClosedProperty, value); }
        }

        public PopupMsgView()
        {
            InitializeComponent();
            // The binding has no Source, so it resolves against whatever DataContext the window
            // has, including one assigned after construction.
            SetBinding(IsWindowClosedProperty, new Binding("IsOk"));
            this.Loaded += PopupMsgView_Loaded;
        }

        /// <summary>
        /// 画面加载完成：执行视图模型的 LoadedCommand
        /// </summary>
        private void PopupMsgView_Loaded(object sender, RoutedEventArgs e)
        {
            PopupMsgViewModelBase viewModel = this.DataContext as PopupMsgViewModelBase;
            if (viewModel != null)
            {
                viewModel.LoadedCommand.Execute(this);
            }
        }

        private static void OnIsWindowClosedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only true closes the window; IsOk going back to false is ignored. Setting
            // DialogResult throws InvalidOperationException if the window was not shown with
            // ShowDialog.
            if ((bool)e.NewValue)
            {
                ((PopupMsgView)d).DialogResult = true;
            }
        }
    }
}
