/*
 * Code-behind for a MahApps Metro window; it only loads the window's XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace IXTATIX.Client.UserInfo
{
    /// <summary>
    /// UserInfoDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoDetail : MahApps.Metro.Controls.MetroWindow
    {
        public UserInfoDetail()
        {
            InitializeComponent();
        }
    }
}
