/*
 * Shows a web page inside a borderless Metro window. On load, the Windows Forms browser held by
 * the dd host navigates to the address in the ProServerURL/OnlineServiceUrl INI setting, or to a
 * built-in default, with script error dialogs suppressed. Custom buttons close or minimize the
 * window, and pressing on the grid drags it.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Input;
using IXTATIX.Client.Common;

namespace IXTATIX.Client
{
    /// <summary>
    /// OnlineService.xaml 的交互逻辑
    /// </summary>
    public partial class OnlineService : MetroWindow
    {
        public OnlineService()
        {
            InitializeComponent();
        }

        private void butQuit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Puts the configured Code and CName into a query string, then URL-encodes the whole
        /// address after a fixed prefix, so characters such as ? and &amp; come out escaped.
        /// </summary>
        private string GetServiceUrl(bool option)
        {
            var tmppaw = string.Empty;
            var highDev = string.Empty;
            var utaddr = string.Empty;
            var netip = string.Empty;
            var utport = string.Empty;
            var vsn = string.Empty;
            var url = string.Format("http://101.71.8.93:8081/tzzx/index.html?appName={0}&zjhm={1}&purl={2}{3}{4}{5}{6}&swjgDm={7}", ConfigurationInfo.CfgEntity.Code, ConfigurationInfo.CfgEntity.CName, tmppaw, highDev, utaddr, netip, utport, vsn);
            return "ONLINE_SERVICE_URL_PREFIX" + System.Web.HttpUtility.UrlEncode(url);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetServiceUrl(false);
            ((System.Windows.Forms.WebBrowser)dd.Child).Navigate(TOAD_FrameworkInfomation.ReadIniSetting("ProServerURL", "OnlineServiceUrl", "http://101.71.8.93:8081/tzzx/index.html"));
            ((System.Windows.Forms.WebBrowser)dd.Child).ScriptErrorsSuppressed = true;
        }

        //最小化按钮
        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        //移动窗体
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is down, and this left-button-down
            // handler is where that holds.
            this.DragMove();
        }
    }
}
