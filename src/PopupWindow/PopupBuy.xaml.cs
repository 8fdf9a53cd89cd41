/*
 * Hosts a Windows Forms WebBrowser inside a WPF window and loads a remote page, passing user and
 * configuration data in its query string. The constructor first calls RegHook, which may register
 * a browser emulation level for this executable, then suppresses script error dialogs. When the
 * window's Loaded event fires, the handler builds the data string and navigates the hosted
 * browser. The remaining handlers close the window, let it be dragged, and dispose the hosted
 * control when its host is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Input;
using IXTATIX.Client.Common;
using System.Web;
using Newtonsoft.Json;
using IXTATIX.Client.Sign;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// PopupBuy.xaml 的交互逻辑
    /// </summary>
    public partial class PopupBuy : Window
    {
        public PopupBuy()
        {
            InitializeComponent();
            // Runs before any navigation, so an emulation value written here exists before the
            // page is loaded.
            RegHook();
            ((System.Windows.Forms.WebBrowser)wfh.Child).ScriptErrorsSuppressed = true;
        }
       
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 窗体拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        /// <summary>
        /// 网页加载完毕后触发，为嵌套网页传值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopupCkltj_Loaded(object sender, RoutedEventArgs e)
        {
            // Serializes the dictionary to JSON, passes it through ExtendLogic.EncodeCBCstr with
            // TOAD_FrameworkInfomation.DES_YZM_Key, then URL-encodes the result as UTF-8 so
            // characters that would break the query string are escaped. The YHZH entry comes from
            // the UserSign/Phone value in the ini file, run through BizFunction.DESDecrypst first.
            string str = HttpUtility.UrlEncode(ExtendLogic.EncodeCBCstr(JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "YQZLX",
                    "ms"
                },
                {
                    "JQBH",
                    ""
                },
                {
                    "YHZH",
                    BizFunction.DESDecrypst(new IniFile().IniReadValue("UserSign", "Phone", TOAD_FrameworkInfomation.IniFilePath), TOAD_FrameworkInfomation.KEY)
                },
                {
                    "CLIENT_HGSBM",
                    ConfigurationInfo.CfgEntity.CName
                },
                { 
                    "CLIENT_SBZDJGYSFZDJBH", 
                    ConfigurationInfo.CfgEntity.HGDM
                },
                { 
                    "CLIENT_SBRDM",
                    ConfigurationInfo.CfgEntity.Code
                },
                {
                    "CLIENT_SBRMC",
                    ConfigurationInfo.CfgEntity.Khjlh
                },
                {
                    "CLIENT_SBRSSDWMC",
                    ConfigurationInfo.CfgEntity.QYLX
                }
            }), TOAD_FrameworkInfomation.DES_YZM_Key), Encoding.UTF8);
            ((System.Windows.Forms.WebBrowser)this.wfh.Child).Navigate("https://portal.example/buy?data=" + str + "&source=client");
        }
        /// <summary>
        /// 启用/禁用Hook，必须调用后才能使用FileUpload
        /// </summary>
        private void RegHook()
        {
            // Skips registry work when the window is created at design time rather than at run
            // time.
            if (LicenseManager.UsageMode != LicenseUsageMode.Runtime)
            {
                return;
            }
            // Any exception from registry access is swallowed, so the window still opens without
            // the emulation setting.
            try
            {
                // The value name is the running executable's file name, the text after the last
                // backslash of its full path. A value is written only when none exists, so an
                // existing setting is kept.
                if (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Substring(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.LastIndexOf("\\") + 1), null) == null)
                {
                    Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Substring(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.LastIndexOf("\\") + 1), (uint)GetBrowserIEVersion(), Microsoft.Win32.RegistryValueKind.DWord);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Picks the emulation value from the installed Internet Explorer major version. For
        /// example, a version string of "9.11.9600" gives 9, which maps to 9000.
        /// </summary>
        private uint GetBrowserIEVersion()
        {
            uint num = 11000;
            int num3 = 0;
            Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues);
            try
            {
                // svcVersion is read first, and Version is used only when svcVersion is absent.
                object value = registryKey.GetValue("svcVersion");
                if (value == null)
                {
                    value = registryKey.GetValue("Version");
                }
                // Takes the text before the first dot. If parsing fails, num3 stays 0 and the
                // default branch applies.
                int.TryParse(value.ToString().Split('.')[0], out num3);
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Dispose();
                }
            }
            switch (num3)
            {
                case 8:
                    num = 8000; break;
                case 9:
                    num = 9000; break;
                case 10:
                    num = 10000; break;
                case 11:
                    num = 11000; break;
                // Versions other than 8 to 11, including 0 from a failed parse, fall back to
                // 11000.
                default:
                    num = 11000; break;
            }
            return num;
        }

        /// <summary>
        /// Disposes the hosted WebBrowser together with its host. The null check covers a host that
        /// has no child.
        /// </summary>
        private void wfh_Disposed(object sender, EventArgs e)
        {
            if (this.wfh.Child != null)
            {
                this.wfh.Child.Dispose();
            }
        }
      
    }


}
