using System.Windows;
using MahApps.Metro.Controls;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// 填写原因的弹窗：确定时 ShowDialog 返回 true，Reason 为填写的原因
    /// </summary>
    public partial class PopupReason : MetroWindow
    {
        /// <summary>
        /// 填写的原因
        /// </summary>
        public string Reason { get; set; }

        public PopupReason()
        {
            InitializeComponent();
            Reason = string.Empty;
            this.DataContext = this;
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
