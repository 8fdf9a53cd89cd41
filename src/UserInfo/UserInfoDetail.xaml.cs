using System.Windows;
using System.Windows.Controls;
using IXTATIX.Client.Tools.Json;
using MahApps.Metro.Controls.Dialogs;
using IXTATIX.Client.TaxPayerService;
using IXTATIX.Client.Svd;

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
