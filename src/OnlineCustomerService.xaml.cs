/*
 * A window hosts a WinForms web browser and, once loaded, points it at a chat page whose address
 * is built from configuration values. It hides a loading indicator when the top-level document
 * finishes. metroWindow_Loaded subscribes to DocumentCompleted before calling Navigate, so the
 * handler catches the first page load. GetQQZxUrl supplies the address.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Input;
using IXTATIX.Client.Common;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace IXTATIX.Client
{
	/// <summary>
	/// 在线客服工具
	/// </summary>
	public partial class OnlineCustomerService : MahApps.Metro.Controls.MetroWindow
	{
		public OnlineCustomerService()
		{
			InitializeComponent();
        }

        #region 事件

        private void WB1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted can also fire for inner frames. Only the top document's URL
            // matches here, so the loading indicator stays visible until the whole page is done.
            if (e.Url != ((System.Windows.Forms.WebBrowser)dd.Child).Document.Url)
            {
                return;
            }
            this.Loading.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 拖动整个画面移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 最小化按钮 单击 函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary> 
        /// 关闭按钮  单击 函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 加载在线客服页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void metroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ((System.Windows.Forms.WebBrowser)dd.Child).DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WB1_DocumentCompleted);
            ((System.Windows.Forms.WebBrowser)dd.Child).Navigate(GetQQZxUrl());
            ((System.Windows.Forms.WebBrowser)dd.Child).ScriptErrorsSuppressed = true;
        }
        #endregion

        private string GetQQZxUrl()
        {
            string url = string.Empty;
            string hgdm = string.Empty;
            string company = string.Empty;
            string code = string.Empty;
            string qylx = string.Empty;
            hgdm = ConfigurationInfo.CfgEntity.HGDM;
            code = ConfigurationInfo.CfgEntity.Code;
            company = ConfigurationInfo.CfgEntity.CName;
            // Only the exact value "HP" selects the trade-enterprise label; any other value,
            // including "hp", gets the production label. A null QYLX would throw here.
            if (ConfigurationInfo.CfgEntity.QYLX.Equals("HP"))
            {
                qylx = "外贸企业";
            }
            else
            {
                qylx = "生产企业";
            }
            // nsrsbh and cname are always empty. The values are inserted without separate
            // encoding, so an & or = inside the company name would split that field.
            url = string.Format("hgdm={0}&companyName={1}&qylx={2}&nsrsbh={3}&lang={4}&cname={5}&source={6}&version={7}", hgdm, company, qylx, "", "se-KH", "", "客户端", "2.0.2.0");
            // The whole query string is encoded as one value, turning its & and = into %26 and
            // %3D, so it travels as the single entryurl parameter.
            var enUrl = HttpUtility.UrlEncode(url);
            var _url = "https://chat8.meiqia.com/pages/standalone/MEIQIA_APP_ID?entryurl=";

            return _url + enUrl;
        }
	}
}
