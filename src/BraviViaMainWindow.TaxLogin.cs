/*
 * Performs the card login to the tax bureau site by driving a WinForms WebBrowser and plain HTTP
 * calls. ReadLoginInputs collects the org, execution and appid hidden inputs from a loaded page.
 * readCard loads a page and pumps messages until OnLoginPageCompleted has run. That handler calls
 * the page's certClick script with execution, org and the card password, then sorts the result. On
 * success it stores the sign, cookie and random check and sets loginSucceeded. On failure it logs,
 * records an error code and content in BGD_Up_Expand, and calls UploadBgdCxxt with an empty list.
 * doLoginPost then posts these collected values and follows three links taken from the returned
 * HTML, so it depends on the earlier steps having filled the login fields.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using IXTATIX.Client.Common;
using IXTATIX.Client.Service;

namespace IXTATIX.Client
{
    /// <summary>
    /// BraviViaMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BraviViaMainWindow : global::MahApps.Metro.Controls.MetroWindow, global::System.ComponentModel.INotifyPropertyChanged, global::System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Only inputs named org, execution and appid are read. A later input with the same name
        /// overwrites an earlier one, and an absent input leaves the field's previous value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadLoginInputs(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                foreach (HtmlElement input in ((WebBrowser)sender).Document.GetElementsByTagName("input"))
                {
                    if (input.Name == "org")
                    {
                        loginOrg = input.GetAttribute("value");
                    }
                    if (input.Name == "execution")
                    {
                        loginExecution = input.GetAttribute("value");
                    }
                    if (input.Name == "appid")
                    {
                        loginAppId = input.GetAttribute("value");
                    }
                }
            }
            catch (Exception ee)
            {
                // Any exception is logged and swallowed, so the fields may be only partly updated.
                Log.Logger.Writer.Error(ee.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool doLoginPost()
        {
            // The login form is posted with the collected hidden values, and the username field
            // carries the card password.
            string str = "https://login.chinatax.gov.cn/cas/login?service=http%3A%2F%2Fehandle.etax.chinatax.gov.cn%3A80%2Fqfgl%2FwechatLogin.do%3Fginfo%3D20";
            Dictionary<string, string> strs = new Dictionary<string, string>();
            strs.Add("signCheck", loginSignCheck);
            strs.Add("certcode", "");
            strs.Add("lt", loginRandomCheck);
            strs.Add("appid", loginAppId);
            strs.Add("mobilenum", loginMobileNum);
            strs.Add("execution", loginExecution);
            strs.Add("org", loginOrg);
            strs.Add("certencode", "");
            strs.Add("username", TOAD_FrameworkInfomation.KakPWD);
            strs.Add("_eventId", "submit");
            string headhtml = "";
            // The timeout is 180000 ms, which is three minutes.
            using (HttpWebResponse response = HttpHelpers.CreatePostHttpResponse(str, strs, 180000, null, null, Encoding.UTF8))
            {
                headhtml = response.GetResponseString(Encoding.UTF8);
            }
            WebBrowser webBrowser = new WebBrowser();
            webBrowser.ScriptErrorsSuppressed = true;
            // Three GET hops follow. Hops 0 and 2 take the next form action and request it from
            // the handling host. Hop 1 takes the first quoted text after the certificate-selection
            // marker and requests it from the login host. Each hop's response becomes the HTML
            // searched by the next hop.
            for (int i = 0; i < 3; i++)
            {
                int num;
                if (i == 1)
                {
                    int start = headhtml.IndexOf("请选择证书");
                    if (start < 0)
                    {
                        // A page without the certificate marker ends the login with false.
                        return false;
                    }
                    num = headhtml.IndexOf("\"", start);
                    str = "https://login.chinatax.gov.cn";
                }
                else
                {
                    // Traced example: if `action="` starts at index 100, num becomes 107, the
                    // opening quote. The path is the text between that quote and the next one, so
                    // `/x/y` closing at 112 gives Substring(108, 4).
                    num = headhtml.IndexOf("action=\"");
                    if (num < 0)
                    {
                        return false;
                    }
                    num += "action=".Length;
                    str = "http://ehandle.etax.chinatax.gov.cn:80";
                }
                // Guards num+1 so IndexOf and Substring never start past the end of the text.
                if (headhtml.Length < num + 1)
                {
                    return false;
                }
                int end = headhtml.IndexOf("\"", num + 1);
                if (end < 0)
                {
                    return false;
                }
                str += headhtml.Substring(num + 1, end - num - 1);
                using (HttpWebResponse response = HttpHelpers.CreateGetHttpResponse(str, 180000, null, null))
                {
                    headhtml = response.GetResponseString(Encoding.UTF8);
                }
            }
            webBrowser.Stop();
            // Returns true after all three hops, without inspecting the final page.
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string random_str()
        {
            Random random = new Random();
            // Starts from NextDouble's text and appends digits from 0 to 8 (Next's upper bound is
            // exclusive) until the length reaches 16. A string that is already longer is returned
            // as it is.
            string str = random.NextDouble().ToString();
            while (str.Length < 16)
            {
                str = string.Concat(str, random.Next(0, 9).ToString());
            }
            return str;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertDateTimeToInt(DateTime time)
        {
            // TimeZone.ToLocalTime treats the unspecified-kind epoch as UTC. In UTC+8, for
            // example, it becomes 08:00 local, so a local time of 08:00:01 that day yields "1000",
            // milliseconds since the UTC epoch.
            DateTime dateTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds.
            return ((time.Ticks - dateTime.Ticks) / 10000L).ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void readCard()
        {
            LogMessage("开始读卡", LogLevel.Info, false);
            WebBrowser webBrowser = new WebBrowser();
            webBrowser.ScriptErrorsSuppressed = true;
            // Each call navigates to a fresh address built from a new Guid and a fixed suffix,
            // with backslashes turned into forward slashes.
            string readCardPage = string.Concat(Guid.NewGuid().ToString(), "ixvovik").Replace("\\", "/");
            // Subscribed before Navigate so the completion event cannot be missed.
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(OnLoginPageCompleted);
            webBrowser.Navigate(readCardPage);
            try
            {
                // DoEvents pumps messages so the page can load and OnLoginPageCompleted can run on
                // this thread. The loop exits once the browser is complete and idle, and any
                // exception during the wait is swallowed.
                while (webBrowser.ReadyState < WebBrowserReadyState.Complete || webBrowser.IsBusy)
                {
                    Application.DoEvents();
                }
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLoginPageCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Cleared on every completion, so a failed attempt leaves no values from an earlier
            // success.
            this.cardLoginData.Clear();
            WebBrowser webBrowser = (WebBrowser)sender;
            webBrowser.ScriptErrorsSuppressed = true;
            object obj = webBrowser.Document.InvokeScript("certClick", new string[] { this.loginExecution, this.loginOrg, TOAD_FrameworkInfomation.KakPWD });
            // Results are checked in this order: null, exactly "成功", text without "错误", connection
            // failures (code 304), password errors (code 306), and then anything else (code 0).
            // For example, "错误信息:密码错误" reaches the password branch and is logged as "密码错误".
            if (obj == null)
            {
                LogMessage("查询证书与进入主页错误,请检查本地口岸卡电子税务局环境并重试", LogLevel.Info, false);
                WriteLog("查询证书与进入主页错误,请检查本地口岸卡电子税务局环境并重试", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetERROR(0.ToString());
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetContent("登录失败,请重试");
                MakeSuggestion.ShowErrorReporter("登录失败,请重试");
                // Each failure path pauses one second before reporting an empty upload. Because
                // this handler runs on the browser's thread, the pause blocks that thread.
                Thread.Sleep(1000);
                UploadBgdCxxt(new List<string>());
                return;
            }
            if (obj.ToString() == "成功")
            {
                this.cardLoginData["loginResult"] = obj.ToString();
                this.cardLoginData["signCheck"] = webBrowser.Document.InvokeScript("getSignCheck").ToString();
                this.cardLoginData["wtax_cookie"] = webBrowser.Document.InvokeScript("getCookie").ToString();
                string str2 = webBrowser.Document.InvokeScript("getRandomCheck").ToString();
                this.cardLoginData["randomCheck"] = str2;
                this.loginRandomCheck = str2;
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.成功;
                // The only place that sets loginSucceeded, which getRes reads after cmd_login
                // returns.
                loginSucceeded = true;
                webBrowser.Stop();
                return;
            }
            if (!obj.ToString().Contains("错误"))
            {
                WriteLog("登录失败,请重试", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                LogMessage("登录失败,请重试", LogLevel.Info, false);
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetERROR(0.ToString());
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetContent("登录失败,请重试");
                Thread.Sleep(1000);
                UploadBgdCxxt(new List<string>());
                return;
            }
            if (obj.ToString().Contains("未连接到登录系统") || obj.ToString().Contains("无法连接口岸卡安全盒"))
            {
                LogMessage("口岸卡驱动未安装或无法连接口岸卡安全盒,请检查电子税务局环境并重试", LogLevel.Info, false);
                WriteLog("口岸卡驱动未安装或无法连接口岸卡安全盒,请检查电子税务局环境并重试", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetERROR(304.ToString());
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetContent(TOAD_RemoteResult.未连接口岸卡.ToString());
                Thread.Sleep(1000);
                UploadBgdCxxt(new List<string>());
                return;
            }
            if (obj.ToString().Contains("密码错误"))
            {
                // Strips the "错误信息:" prefix so the stored and shown message is just the server's
                // reason.
                string content = obj.ToString().Replace("错误信息:", "");
                TOAD_FrameworkInfomation.CheckErrMsg = content;
                LogMessage(content, LogLevel.Info, false);
                WriteLog(content, LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetERROR(306.ToString());
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetContent(content);
                Thread.Sleep(1000);
                UploadBgdCxxt(new List<string>());
                // The card state is set only after the failure has been reported.
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.口岸卡密码错误次数;
                return;
            }
            WriteLog("登录失败,请重试", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
            LogMessage("登录失败,请重试", LogLevel.Info, false);
            // For unrecognised results the raw script text is also logged at error level.
            LogMessage(obj.ToString(), LogLevel.Error, false);
            TOAD_FrameworkInfomation.BGD_Up_Expand.SetERROR(0.ToString());
            TOAD_FrameworkInfomation.BGD_Up_Expand.SetContent("登录失败,请重试");
            MakeSuggestion.ShowErrorReporter("登录失败,请重试");
            Thread.Sleep(1000);
            UploadBgdCxxt(new List<string>());
        }
    }
}
