/*
 * Logs in with a certificate against a remote tax API and drives a card-reading page in an
 * embedded browser. doLoginPost posts session and card values held in the window's fields, then
 * follows a chain of three GET requests, each URL built from a token cut out of the previous
 * reply. It finally stores a code found in the last reply in TOAD_FrameworkInfomation.CaCpcode.
 * readCard loads a local program path in a WinForms browser and pumps messages until loading
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using IXTATIX.Client.Common;
using System.Net;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.ComponentModel;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using System.Collections;
using System.Windows.Forms;

namespace IXTATIX.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns false as soon as an expected marker or delimiter is missing from a reply;
        /// returns true after the chain even when no code matches, leaving CaCpcode unchanged.
        /// </summary>
        public bool doLoginPost()
        {
            String url;
            IDictionary<String, String> parameters;
            String responseStr;

            System.Windows.Forms.WebBrowser webBrowser;
            int count, i, idx, start;

            HttpWebResponse response;

            url = "https://appapi.chinatax.gov.cn/outdomain/appApi/emanageApi/cert/doLogin";

            parameters = new Dictionary<String, String>();
            parameters.Add("CkKak", tknBzS0fvk);
            parameters.Add("hidCsKaPbh", "");
            parameters.Add("hidCaInfo", cardUserId);
            parameters.Add("NCode", jSessionId);
            parameters.Add("Pwd", enrK72L5bo);
            parameters.Add("Ca_RetNum", loginSig);
            parameters.Add("NCode_", nodeSessionId);
            parameters.Add("keydata", "");
            parameters.Add("IdKak", TOAD_FrameworkInfomation.KakPWD);
            parameters.Add("ThirdCompanyCode", "YOUR_THIRD_COMPANY_CODE");

            responseStr = "";

            // Timeout is 180000 ms, three minutes; the response is closed in finally even if
            // reading it throws.
            response = HttpHelpers.CreatePostHttpResponse(url, parameters, 180000, null, null, Encoding.UTF8);
            try
            {
                responseStr = HttpHelpers.GetResponseString(response, Encoding.UTF8);
            }
            finally
            {
                if (response != null)
                    response.Close();
            }

            webBrowser = new System.Windows.Forms.WebBrowser() { ScriptErrorsSuppressed = true };

            // Steps 0 and 2 read a token after the link marker and call getImgUrlAndKey; step 1
            // reads a token after "postData:" and calls checkCert. Each step overwrites
            // responseStr, so the next step parses the previous reply.
            for (count = 0; count < 3; count++)
            {
                i = 0;
                url = "";

                if (count == 1)
                {
                    start = responseStr.IndexOf("postData:");
                    if (start < 0)
                    {
                        return false;
                    }

                    i = responseStr.IndexOf("{delimiter}", start);
                    url = "https://appapi.chinatax.gov.cn/outdomain/appApi/emanageApi/commonUtilApi/checkCert?certInfo=";
                }
                else
                {
                    // Adding 1 turns a missing marker (-1) into 0, hence the check against 1; a
                    // marker at 40 gives i = 41, and the token starts at 42.
                    i = responseStr.IndexOf("')\"><font style=\"color: blue;text-decoration:underline\";id=\"imgUrl\">") + 1;
                    if (i < 1)
                    {
                        return false;
                    }

                    url = "https://appapi.chinatax.gov.cn/outdomain/appApi/emanageApi/commonUtilApi/getImgUrlAndKey?user=553131&t=";
                }

                // Ensures position i + 1, where the next search starts, lies inside the string.
                if (responseStr.Length < i + 1)
                {
                    return false;
                }

                idx = responseStr.IndexOf("{delimiter}", i + 1);
                if (idx < 0)
                {
                    return false;
                }

                // Copies the text strictly between position i and the next delimiter; with i = 41
                // and idx = 50 it takes characters 42 to 49.
                url = url + responseStr.Substring(i + 1, idx - i - 1);

                response = HttpHelpers.CreateGetHttpResponse(url, 180000, null, null);
                try
                {
                    responseStr = HttpHelpers.GetResponseString(response, Encoding.UTF8);
                }
                finally
                {
                    if (response != null)
                        response.Close();
                }
            }

            // Scans for "cn=" entries followed by a bracketed part and keeps the first whose inner
            // match is non-empty.
            foreach (Match regxResult in new Regex(@"cn=.*?\s+\[.*?\]\s*").Matches(responseStr))
            {
                String code = Regex.Match(regxResult.Value, "{caPattern}").ToString();
                if (String.IsNullOrEmpty(code))
                {
                    continue;
                }

                TOAD_FrameworkInfomation.CaCpcode = code;
                break;
            }

            webBrowser.Dispose();

            return true;
        }

        /// <summary>
        /// Builds a string of at least 16 characters: the text of a random double, padded with
        /// random digits 0 to 8; "0.5" gets 13 digits appended.
        /// </summary>
        public string random_str()
        {

            Random random_obj;
            String random_str;
            Double random;

            random_obj = new Random();
            random = random_obj.NextDouble();

            random_str = random.ToString();

            while (random_str.Length < 16)
            {
                random_str = string.Concat(random_str, random_obj.Next(9).ToString());
            }

            return random_str;
        }

        /// <summary>
        /// Returns milliseconds since midnight 1 January 1970 in local time, as a string; ticks are
        /// 100 ns, so dividing by 10000 gives milliseconds, and one second after the epoch yields
        /// "1000".
        /// </summary>
        static public string ConvertDateTimeToInt(System.DateTime time)
        {

            DateTime startTime;

            TimeSpan toNow;


            startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));

            toNow = time - startTime;

            return "" + (toNow.Ticks / 10000);
        }

        public void readCard()
        {

            System.Windows.Forms.WebBrowser webBrowser;
            String url;

            Write("构造parameters:", LogLevel.Info, false);

            webBrowser = new System.Windows.Forms.WebBrowser();
            webBrowser.ScriptErrorsSuppressed = true;

            url = (AppDomain.CurrentDomain.BaseDirectory + "/nfp/CJBCAIS.exe").Replace("{oldValue}", "{newValue}");

            // The handler is attached before Navigate so the completion event cannot be missed.
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_KAK_DocumentCompleted);

            webBrowser.Navigate(url);

            try
            {
                // Pumps the message loop so the browser can load while this method blocks; any
                // exception is swallowed and the method simply returns.
                while (webBrowser.ReadyState != WebBrowserReadyState.Complete || webBrowser.IsBusy)
                {

                    // 延迟，等待带读卡驱动的网页加载完成
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch
            {
            }
        }
    }
}
