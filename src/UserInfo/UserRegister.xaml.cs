/*
 * Hosts a web registration page in an embedded browser and, once the page exposes its result,
 * turns that result into local configuration. The constructor sets the browser emulation mode,
 * starts a 500 ms polling timer and navigates to the configured page. Timer ticks, page progress
 * and document completion all lead into UploadUserinfo on the UI thread. UploadUserinfo decodes
 * the value of the #qylx element into fields on ConfigurationInfo.CfgEntity and then queries a
 * serial: on success it opens the login dialog, and otherwise it saves the configuration and
 * uploads the login details in the background. IsFinish and the timer's Enabled flag are the
 * shared state that stop this from running twice.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using IXTATIX.Client.Common;
using Timer = System.Timers.Timer;

namespace IXTATIX.Client.UserInfo
{
    /// <summary>
    /// UserRegister.xaml 的交互逻辑
    /// </summary>
    public partial class UserRegister : MetroWindow
    {
        /// <summary>
        /// Set once a non-empty #qylx value is taken, so later ticks and browser events return at
        /// once; it is reset to false only when processing throws.
        /// </summary>
        private bool IsFinish = false;
        private Timer TmSave;

        public UserRegister()
        {
            InitializeComponent();
            // The timer must exist before InitIE runs, because GetValueCookie may disable it.
            TmSave = new Timer();
            TmSave.Interval = 500;
            TmSave.Elapsed += TmSaveElapsed;
            TmSave.Enabled = true;
            // Runs before Navigate so the emulation registry value is already in place when the
            // page loads.
            InitIE();
            // The third argument is the address passed as the default for the RegisterUrl setting.
            webBrowserShow.Navigate(TOAD_FrameworkInfomation.ReadIniSetting("ProServerURL", "RegisterUrl", "http://2.28.0.54/zzfwdt/index.jsp"));
        }


        private void TmSaveElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a pool thread and can still fire after the timer is disabled, so
            // this check drops queued ticks; the read is dispatched because the browser document
            // is used on the UI thread.
            if (!TmSave.Enabled)
                return;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UploadUserinfo();
            }));
        }

        /// <summary>
        /// 1. 检测是否对IE浏览器进行了配置
        /// 2. 若没有配置，则添加注册表配置项。
        /// </summary>
        private void InitIE()
        {
            // Skipped in the designer, where the registry and process lookups are not wanted.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            try
            {
                string name = Process.GetCurrentProcess().MainModule.FileName;
                string processName = Path.GetFileName(name);

                // Writes only when this executable's file name has no value yet, so an existing
                // setting is kept and GetValueCookie is not called.
                if (
                    Registry.GetValue(
                        @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",
                        processName,
                        null
                        ) == null)
                {
                    UInt32 cookieValue = GetValueCookie(GetIeVersion());
                    Registry.SetValue(
                        @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",
                        processName,
                        cookieValue,
                        RegistryValueKind.DWord);
                }
            }
            catch
            {
            }
        }

        private int GetIeVersion()
        {
            int MajorVerion = 0;
            using (
                RegistryKey IeRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer",
                    RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues))
            {
                var ie = IeRegKey.GetValue("Version");
                if (ie == null)
                    ie = IeRegKey.GetValue("svcVersion");
                // Keeps the major part, e.g. "11.0.9600" gives 11; a part that does not parse
                // leaves 0.
                int.TryParse(ie.ToString().Split('.')[0], out MajorVerion);
            }

            return MajorVerion;
        }

        private UInt32 GetValueCookie(int IEVersion)
        {
            UInt32 value = 0;

            // Versions 9 to 11 also stop the polling timer, leaving reads to the browser events;
            // version 8 and any other version keep polling. Unknown versions, including 0, map to
            // 11000.
            switch (IEVersion)
            {
                case 8:
                    value = 8000;
                    break;
                case 9:
                    TmSave.Enabled = false;
                    value = 9000;
                    break;
                case 10:
                    TmSave.Enabled = false;
                    value = 10000;
                    break;
                case 11:
                    TmSave.Enabled = false;
                    value = 11000;
                    break;
                default:
                    value = 11000;
                    break;
            }

            return value;
        }


        private void webBrowserShow_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Returns unless e.Url equals the document URL read through the hosted control, so
            // only that document's completion hides Loading and triggers a read.
            if (e.Url != ((WebBrowser)this.dd.Child).Document.Url)
                return;
            Loading.Visibility = Visibility.Hidden;
            UploadUserinfo();
        }

        private void UploadUserinfo()
        {
            try
            {
                if (IsFinish)
                {
                    return;
                }
                // Returns without changing anything until the page has an #qylx element with a
                // non-empty value, so callers can invoke this repeatedly.
                HtmlElement aa = this.webBrowserShow.Document.GetElementById("qylx");
                if (aa == null) return;

                string htmlStr = aa.GetAttribute("value");
                if (string.IsNullOrEmpty(htmlStr))
                    return;

                // Marked as done before decoding, so calls from the timer or browser events that
                // arrive in the meantime do not process the same value twice.
                IsFinish = true;
                TmSave.Enabled = false;

                string des_key = TOAD_FrameworkInfomation.DES_YZM_Key;
                htmlStr = BizFunction.DecodeCBCstr(htmlStr, des_key);

                var postEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfoPostRes>(htmlStr);

                var o = ConfigurationInfo.CfgEntity;
                o.HGDM = postEntity.hgdm;
                o.Code = postEntity.shxydm;
                o.CName = postEntity.qymc;
                o.QYLX = postEntity.qylx;
                o.Phone = postEntity.mobile;
                o.UserGuid = postEntity.userguid;
                o.SwCode = postEntity.swcode;
                o.QyId = postEntity.qyId;
                o.NsrdjNo = postEntity.nsrsbh;

                CompactPostRes res = BusinessDataBiz.ClientQuerySerial(postEntity.hgdm, postEntity.shxydm, postEntity.qylx, postEntity.qymc, postEntity.mobile, "", "");

                // Code 200 marks the serial flag and reads EndDate from the JSON in msg; any other
                // code saves the configuration and uploads the login details instead.
                if (res.code == 200)
                {
                    TOAD_FrameworkInfomation.Serial_bravivia_flag = true;
                    ConfigurationInfo.CfgEntity.EndDate = JObject.Parse(res.msg)["EndDate"].ToString();
                    // Closes this dialog with a true result and then shows the login window
                    // modally.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        res = BusinessDataBiz.QyPzxxQuery(ConfigurationInfo.CfgEntity);
                        DialogResult = true;
                        Close();
                        BraviViaUserLogin register = new BraviViaUserLogin(Visibility.Visible, true);
                        register.ConfigInfo = ConfigurationInfo.CfgEntity;
                        register.ShowInTaskbar = false;
                        register.ShowDialog();
                    }));
                }
                else
                {
                    ConfigurationInfo.SaveConfiguration();
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DialogResult = true;
                        Close();
                    }));

                    // A background thread keeps the upload from blocking the UI or keeping the
                    // process alive; its failures are ignored.
                    Thread uploadThread = new Thread(() =>
                    {
                        try
                        {
                            BusinessDataBiz.UplodeLoginInfo(postEntity.hgdm, postEntity.shxydm, postEntity.qymc, postEntity.qylx, postEntity.mobile);
                        }
                        catch
                        {
                        }
                    });
                    uploadThread.IsBackground = true;
                    uploadThread.Start();
                }
            }
            catch (Exception ex)
            {
                // 出错时记录，页面再次加载时重新读取注册信息
                Log.Logger.Writer.Error(ex.ToString());
                // Lets a later poll or page load retry the read.
                IsFinish = false;
            }
        }

        /// <summary>
        /// 注册页要开新窗口的链接在本窗口内打开，注册完成后页面上的 #qylx 才能被 UploadUserinfo 读到
        /// </summary>
        private void WebBrowserShowOnNewWindow(object sender, CancelEventArgs e)
        {
            // Cancels the separate window; the target comes from the focused element's href,
            // falling back to the status bar text.
            e.Cancel = true;
            HtmlElement link = this.webBrowserShow.Document == null ? null : this.webBrowserShow.Document.ActiveElement;
            string url = link == null ? null : link.GetAttribute("href");
            if (string.IsNullOrEmpty(url))
            {
                url = this.webBrowserShow.StatusText;
            }
            if (!string.IsNullOrEmpty(url))
            {
                this.webBrowserShow.Navigate(url);
            }
        }

        private void UserRegister_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void webBrowserShow_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            // Each progress step retries the read, so the value can be picked up before
            // DocumentCompleted fires.
            UploadUserinfo();
        }
    }
}
