/*
 * Runs a one-shot sync of remote declaration records for this window. A click starts a background
 * STA thread that splits the period from the start of this year (or of last year, from January to
 * April) up to now into month-sized ranges. A second STA thread then works through those ranges
 * head first. Each range is fetched by cmd_downloadReportsByXml. When the remote side reports a
 * verification error, that method repeats the card login chain (cmd_login, readCard,
 * readCard_DocumentCompleted, doLoginPost) and leaves the range queued for a retry. The range
 * queue, login tokens and card data are shared instance fields, and every outcome ends in
 * doShowSyncData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TSSBCL = IXTATIX.Client;
using IXTATIX.Client.Common;
using System.Windows;
using System.Threading;
using MahApps.Metro.Controls;
using System.ComponentModel;
using IXTATIX.Client.Log;
using System.Net;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using WebBrowser = System.Windows.Forms.WebBrowser;
using HtmlElement = System.Windows.Forms.HtmlElement;
using WebBrowserReadyState = System.Windows.Forms.WebBrowserReadyState;
using WebBrowserDocumentCompletedEventArgs = System.Windows.Forms.WebBrowserDocumentCompletedEventArgs;

namespace IXTATIX.Client
{
	/// <summary>
	/// SystemLoading.xaml 的交互逻辑
	/// </summary>
	public partial class SystemLoading : MetroWindow, INotifyPropertyChanged
	{
        /// <summary>
        /// Raised by the setters of ConfigInfo, WaitImg and Msg. The constructor makes the window
        /// its own DataContext, so XAML bindings listen to this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscriber attached the event is null, so the check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        Dictionary<string, string> _data;
        /// <summary>
        /// Holds the thread that runs doCmd; prepareSyncRange starts it.
        /// </summary>
        Thread _thlogin;
        /// <summary>
        /// Queue of date ranges still to fetch, always consumed from index 0. Each entry holds
        /// CODE, which must equal the success code for doCmd to process it, plus KSSB (range start)
        /// and PD (range end), both as yyyyMMdd text. Clearing it stops the whole run early.
        /// </summary>
        List<Dictionary<string, string>> _mapList = new List<Dictionary<string, string>>();

        /// <summary>
        /// 服务器端口岸代码字典集合
        /// </summary>
        public Dictionary<string, string> HgCpcodeDic { get; set; }
        /// <summary>
        /// 口岸代码选中值
        /// </summary>
        public string HgCpcodeSelected { get; set; }
        /// <summary>
        /// 口岸代码选中下标
        /// </summary>
        public int HgCpcodeSelectedIndex { get; set; }
        /// <summary>
        /// Count of consecutive exceptions in cmd_downloadReportsByXml. It is reset to 0 after a
        /// parsed list reply or a successful card re-login, and the seventh failure in a row
        /// abandons the run.
        /// </summary>
        int constErrorNo = 0;
        /// <summary>
        /// Filled from the certificate login reply. Only a returnCode of "00" leads on to
        /// doLoginPost.
        /// </summary>
        string returnCode;
        /// <summary>
        /// certInfo is posted as NAME and otherInfo as password by doLoginPost.
        /// </summary>
        string certInfo;
        string otherInfo;
        /// <summary>
        /// Signature data returned by the card script on a successful read, posted as
        /// establishmentList.
        /// </summary>
        string cardData;
        /// <summary>
        /// eventId, execution and lt are hidden login-form values read by cmd_login or its
        /// DocumentCompleted handler. They persist between logins, and eventId and execution are
        /// also passed to the card script.
        /// </summary>
        string eventId;
        string execution;
        string lt;
        /// <summary>
        /// 读卡返回信息
        /// </summary>
        Dictionary<string, string> cardInfoDic = new Dictionary<string, string>();
        /// <summary>
        /// Data values collected from successful range replies, handed to doShowSyncData when the
        /// queue runs empty. doCmd recreates the list at the start of each run.
        /// </summary>
        List<string> FileNameListFromJC;
        private ConfigEntity configInfo = new ConfigEntity();
        /// <summary>
        /// 口岸配置信息
        /// </summary>
        public ConfigEntity ConfigInfo
        {
            set
            {
                configInfo = value;
                OnPropertyChanged("ConfigInfo");
            }
            get
            {
                return configInfo;
            }
        }
        /// <summary>
        /// Wait加载图片
        /// </summary>
        private bool mwaitImg = false;
        /// <summary>
        /// Bound to the wait indicator. It is set when a run starts and cleared only in doCmd's
        /// finally block, whatever the outcome.
        /// </summary>
        public bool WaitImg
        {
            get { return mwaitImg; }
            set
            {
                mwaitImg = value;
                OnPropertyChanged("WaitImg");
            }
        }
        /// <summary>
        /// 数据同步
        /// </summary>
        private string mMsg;
        /// <summary>
        /// Status text shown to the user. Most writes from the worker threads go through the
        /// application dispatcher.
        /// </summary>
        public string Msg
        {
            get
            {
                return mMsg;
            }
            set
            {
                mMsg = value;
                OnPropertyChanged("Msg");
            }
        }
        public SystemLoading()
        {
            
            InitializeComponent();
            // 获取口岸代码集合
            HgCpcodeDic = new Dictionary<string, string>();
            // Binding every XAML expression to the window itself makes Msg, WaitImg and ConfigInfo
            // the view model.
            this.DataContext = this;
            _data = new Dictionary<string, string>();
            // Shown until a run starts and doCmd replaces it.
            Msg = "等待同步";
        }

        /// <summary>
        /// 窗口加载后开始同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            // Each click starts a new run from an emptied range queue.
            doSyncData();
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        private void doSyncData()
        {
            // 清除列表
            _mapList.Clear();
            // Cleared only by doCmd's finally block, so the indicator stays on across the whole
            // two-thread run.
            WaitImg = true;

            // 同步数据线程
            Thread thread = new Thread(prepareSyncRange);
            // Login uses the WinForms WebBrowser, an ActiveX control that needs a single-threaded
            // apartment. That is why this thread and the one it spawns for doCmd are both STA. As
            // background threads, they do not keep the process alive on exit.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 按月拆分查询区间
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        private void GetMomentFromTheRange(DateTime start, DateTime end)
        {
            try
            {
                int year = start.Year;
                int monthStart = start.Month;
                // Whole-month distance, ignoring the day. For example, a start in month 11 and an
                // end in month 2 of the next year gives (1)*12 + 2 - 11 = 3.
                int monthDiff = (end.Year - year) * 12 + end.Month - start.Month;

                string format = "yyyyMMdd";
                Dictionary<string, string> map = new Dictionary<string, string>();
                // Start and end fall in the same month, so one range covers exactly start to end.
                if (monthDiff == 0)
                {
                    map["CODE"] = TOAD_Response_Code.返回成功码.ToString();
                    map["KSSB"] = start.ToString(format);
                    map["PD"] = end.ToString(format);
                    _mapList.Add(map);
                    return;
                }

                // Only the first segment begins on the start day; later segments begin on day 01
                // of their month.
                string beginDate = start.ToString(format);
                int days;
                string endDate;
                // Emits one segment per month boundary crossed, each ending on the last day of its
                // month. Example: start in month 3 on day 15 and end in month 5 on day 10 of one
                // year gives monthDiff 2. That produces month 3 from day 15 to day 31, month 4
                // from day 01 to day 30, and then the tail below for month 5, day 01 to day 10.
                for (; monthDiff > 0; monthDiff--)
                {
                    map = new Dictionary<string, string>();
                    map["KSSB"] = beginDate;
                    endDate = string.Format("{0}-{1:d2}-01", year, monthStart);
                    days = DateTime.DaysInMonth(year, monthStart);
                    map["CODE"] = TOAD_Response_Code.返回成功码.ToString();
                    // Takes the first of the month and adds DaysInMonth - 1 days to land on its
                    // last day; for a 30-day month that adds 29.
                    endDate = DateTime.Parse(endDate).AddDays(days - 1).ToString(format);
                    map["PD"] = endDate;
                    _mapList.Add(map);
                    monthStart++;
                    // Rolling past month 12 moves to month 1 of the next year, so ranges that span
                    // a year end continue correctly.
                    if (monthStart > 12)
                    {
                        year++;
                        monthStart = 1;
                    }
                    beginDate = string.Format("{0}{1:d2}01", year, monthStart);
                }
                // When monthDiff started positive, the loop always leaves it at 0, so the tail
                // from day 01 of the end month to the end date is always added. If end lies in an
                // earlier month than start, monthDiff is negative, both the loop and this branch
                // are skipped, and nothing is queued.
                if (monthDiff == 0)
                {
                    map = new Dictionary<string, string>();
                    map["CODE"] = TOAD_Response_Code.返回成功码.ToString();
                    map["KSSB"] = beginDate;
                    map["PD"] = end.ToString(format);
                    _mapList.Add(map);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; any ranges already added stay queued.
                Logger.Writer.Error(ex.ToString());
            }

        }
        #region 登入操作
        /// <summary>
        /// 登录远程系统
        /// </summary>
        public void cmd_login()
        {
            try
            {
                string url;
                WebBrowser webBrowser;

                // Fetches the login page HTML whole. It is loaded into a hidden browser afterwards
                // so its hidden form fields can be read.
                HttpWebResponse response = HttpHelpers.CreateGetHttpResponse("http://caiji.hzecigp.cn/sso/cpicUnitLogon.action", 180000, null, null);
                try
                {
                    string res = response.GetResponseString(Encoding.UTF8);
                    url = res;
                }
                finally
                {
                    ((IDisposable)response)?.Dispose();
                }
                WebBrowser web = new WebBrowser();
                web.ScriptErrorsSuppressed = true;
                webBrowser = web;
                // The handler copies execution, _eventId and lt from the loaded document into the
                // shared fields.
                webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;

                webBrowser.Navigate("about:blank");
                // The fetched HTML is loaded as the browser's document text instead of navigating
                // to the remote page.
                webBrowser.DocumentText = url;
                try
                {
                    // Page loading and its DocumentCompleted event need a message loop on this STA
                    // worker thread. WinForms messages are therefore pumped by hand until the
                    // control reports it is complete and not busy.
                    while (webBrowser.ReadyState < WebBrowserReadyState.Complete || webBrowser.IsBusy)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch (Exception ex)
                {
                    IXTATIX.Client.Log.Logger.Writer.Error(ex.Message);
                }
                // Fallback for when the completed event did not yield an _eventId. The HTML is
                // written straight into a blank document and the same three inputs are read in
                // place. Because eventId keeps its value from earlier logins, this branch runs
                // only while it is still null or empty.
                if (string.IsNullOrEmpty(eventId))
                {
                    webBrowser.Navigate("about:blank");
                    webBrowser.Document.Write(url);
                    foreach (HtmlElement item in webBrowser.Document.GetElementsByTagName("input"))
                    {
                        if (item.Name == "execution")
                        {
                            execution = item.GetAttribute("value");
                        }
                        if (item.Name == "_eventId")
                        {
                            eventId = item.GetAttribute("value");
                        }
                        if (item.Name == "lt")
                        {
                            lt = item.GetAttribute("value");
                        }
                    }

                }
                webBrowser.Dispose();
                // Card reading goes through the WBReadCard delegate. readCard then fills the card
                // fields and IsLoginSuccess through its own DocumentCompleted callback.
                WBReadCard fucc = new WBReadCard(readCard);
                fucc();
            }
            catch (Exception ex)
            {
                // Any failure along the way marks the remote result and card state as failed in
                // the shared framework status. The failure text is shown through the dispatcher
                // because this runs on a worker thread.
                IXTATIX.Client.Log.Logger.Writer.Error(ex.Message);
				// 登陆失败，返回去检查
				TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 0.ToString();
				TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.失败.ToString();
				TOAD_FrameworkInfomation.CheckErrMsg = TOAD_RemoteResult.失败.ToString();
				TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
				Application.Current.Dispatcher.Invoke(new Action(() => {
					Msg = "同步失败";
				}));
			}
        }

        /// <summary>
        /// Stores the values of the inputs named execution, _eventId and lt from whichever document
        /// finished loading. Inputs with other names are ignored, and a later match overwrites an
        /// earlier one. Errors are only logged.
        /// </summary>
        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                foreach (HtmlElement item in ((WebBrowser)sender).Document.GetElementsByTagName("input"))
                {
                    if (item.Name == "execution")
                    {
                        execution = item.GetAttribute("value");
                    }

                    if (item.Name == "_eventId")
                    {
                        eventId = item.GetAttribute("value");
                    }
                    if (item.Name == "lt")
                    {
                        lt = item.GetAttribute("value");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Submits the login form with the certificate fields, card signature, hidden tokens and
        /// ConfigInfo.KakPWD, then follows three page hops by hand. It returns false as soon as a
        /// hop cannot find its quoted target, and true after all three GETs; the text of the final
        /// page is never inspected.
        /// </summary>
        public bool doLoginPost()
        {
            string actionUrl = null;
            IDictionary<string, string> dic;
            string result2 = String.Empty;
            WebBrowser wBrowser;

            actionUrl = "https://caiji.hzecigp.cn/sso/cpicUnitLogon.action";
            dic = new Dictionary<string, string>();
            dic.Add("NAME", certInfo);
            dic.Add("loginType", "");
            dic.Add("establishmentList", cardData);
            dic.Add("lt", lt);
            dic.Add("password", otherInfo);
            dic.Add("_eventId", eventId);
            dic.Add("execution", execution);
            dic.Add("integratedCertificationList", "");
            dic.Add("KAKDM", ConfigInfo.KakPWD);
            dic.Add("BGT", "BGT");
            result2 = "";
            // The reply to the form post is the starting text for the hop chain below.
            HttpWebResponse response = HttpHelpers.CreatePostHttpResponse(actionUrl, dic, 180000, null, null, Encoding.UTF8);
            try
            {
                result2 = response.GetResponseString(Encoding.UTF8);
            }
            finally
            {
                ((IDisposable)response)?.Dispose();
            }
            WebBrowser web = new WebBrowser();
            web.ScriptErrorsSuppressed = true;
            wBrowser = web;

            // Each hop reads its target from the previous reply. Hops 0 and 2 take the first
            // double-quoted string and prefix the site root. Hop 1 takes the first quoted string
            // after "<form", which is the form's first attribute value, and prefixes the site's
            // sso path. Each reply replaces result2 for the next hop.
            for (int i = 0; i < 3; i++)
            {
                int intBeginPos = 0;
                actionUrl = "";
                if (i != 1)
                {
                    intBeginPos = result2.IndexOf("\"");
                    if (intBeginPos < 0)
                    {
                        return false;
                    }
                    actionUrl = "http://caiji.hzecigp.cn";
                }
                else
                {
                    int formPos = result2.IndexOf("<form");
                    if (formPos < 0)
                    {
                        return false;
                    }
                    intBeginPos = result2.IndexOf("\"", formPos);
                    actionUrl = "http://caiji.hzecigp.cn/sso/";
                }
                if (result2.Length < intBeginPos + 1)
                {
                    return false;
                }
                int intEndPos = result2.IndexOf("\"", intBeginPos + 1);
                if (intEndPos < 0)
                {
                    return false;
                }
                // Takes the text between the opening quote and the next one. An empty pair gives
                // an empty suffix, so the GET then goes to the bare prefix.
                string form = result2.Substring(intBeginPos + 1, intEndPos - intBeginPos - 1);
                actionUrl = actionUrl + form;

                HttpWebResponse response1 = HttpHelpers.CreateGetHttpResponse(actionUrl, 180000, null, null);
                try
                {
                    result2 = response1.GetResponseString(Encoding.UTF8);
                }
                finally
                {
                    ((IDisposable)response1)?.Dispose();
                }
            }
            wBrowser.Dispose();

            return true;

        }

        /// <summary>
        /// Builds a random value from the text of a double in [0,1), padded with random digits 0 to
        /// 8 until it is at least 16 characters long. Text that is already longer is returned
        /// unchanged. It is sent as the r parameter of the status calls.
        /// </summary>
        public string random_str()
        {
            Random rnd = new Random();
            double a = rnd.NextDouble();
            string returnStr = a.ToString();
            while (returnStr.Length < 16)
            {
                returnStr = returnStr + rnd.Next(9).ToString();
            }
            return returnStr;
        }
        /// <summary>
        /// Milliseconds between the given time and the Unix epoch, with the epoch shifted into
        /// local time first. One tick is 100 ns, so dividing the tick difference by 10000 gives
        /// milliseconds; for example, 10,000,000 ticks become 1000.
        /// </summary>
        public static string ConvertDateTimeToInt(System.DateTime time)
        {
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            return ((long)(time.Ticks - startTime.Ticks) / 10000).ToString();
        }
        /// <summary>
        /// Parameterless callback type that cmd_login uses to invoke readCard.
        /// </summary>
        public delegate void WBReadCard();
        /// <summary>
        /// Loads the bundled WBCallbackFunction.html from the application folder into a hidden
        /// browser and pumps messages until it has loaded. The actual card read happens in
        /// readCard_DocumentCompleted. Errors while pumping are swallowed, so a failed load leaves
        /// IsLoginSuccess as it was.
        /// </summary>
        public void readCard()
        {
            WebBrowser web = new WebBrowser();
            web.ScriptErrorsSuppressed = true;
            WebBrowser webBrowser = web;

            // Backslashes become forward slashes so the local file path can be passed to Navigate.
            string str = (AppDomain.CurrentDomain.BaseDirectory + "Utils/WBCallbackFunction.html").Replace("\\", "/");
            webBrowser.DocumentCompleted += readCard_DocumentCompleted;
            webBrowser.Navigate(str);
            try
            {
                while (webBrowser.ReadyState < WebBrowserReadyState.Complete || webBrowser.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch { }
        }

        /// <summary>
        /// 读卡回调
        /// </summary>
        /// <param name="o"></param>
        /// <param name="d"></param>
        private void readCard_DocumentCompleted(object o, WebBrowserDocumentCompletedEventArgs d)
        {
            // Calls the page's readCard script with eventId, execution and the configured card
            // password, then sorts the result. "succ" reads certNo, certUrl and signData and marks
            // the login successful. Text containing 0x10 reports code 304 (card not connected).
            // Other 0x text containing error reports code 306 with its message. Anything else,
            // including null, gives the generic failure code 0. Failures leave IsLoginSuccess
            // unchanged.
            cardInfoDic.Clear();
            WebBrowser webBrowser = (WebBrowser)o;
            webBrowser.ScriptErrorsSuppressed = true;
            Object result = webBrowser.Document.InvokeScript("readCard",
                new string[] { eventId, execution, ConfigInfo.KakPWD });
            if (result == null)
            {
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 0.ToString();
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = IXTATIX.Client.Common.TOAD_RemoteResult.失败.ToString();
                MakeSuggestion.ShowErrorReporter(IXTATIX.Client.Common.TOAD_RemoteResult.失败.ToString());
                Thread.Sleep(1000);
                Application.Current.Dispatcher.Invoke(new Action(() => { Msg = "同步失败"; }));
                return;
            }

            if (result.ToString() == "succ")
            {
                cardInfoDic["retDetail"] = result.ToString();
                cardInfoDic["certNo"] = webBrowser.Document.InvokeScript("getCertNo").ToString();
                cardInfoDic["certUrl"] = webBrowser.Document.InvokeScript("getCertUrl").ToString();
                // signData is also kept in cardData for doLoginPost. certNo and certUrl drive the
                // certificate login in cmd_downloadReportsByXml.
                cardInfoDic["signData"] = cardData = webBrowser.Document.InvokeScript("getSignData").ToString();
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.KAKState = IXTATIX.Client.Common.TOAD_RemoteResult.成功;
                IsLoginSuccess = true;
                webBrowser.Dispose();
                return;
            }
            // 0x10 is tested before error, so a result containing both is reported as a missing
            // card.
            if (result.ToString().Contains("0x"))
            {
                if (result.ToString().Contains("0x10"))
                {
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 304.ToString();
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = IXTATIX.Client.Common.TOAD_RemoteResult.未连接口岸卡.ToString();
                    Application.Current.Dispatcher.Invoke(new Action(() => {  Msg = "同步失败"; }));
                    return;
                }
                if (result.ToString().Contains("error"))
                {
                    // Every "error:" occurrence is removed; for example, "0x20 error:busy" becomes
                    // "0x20 busy", which is reported as the message.
                    string msg = result.ToString().Replace("error:", "");
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.CheckErrMsg = msg;
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 306.ToString();
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = msg;
                    Thread.Sleep(1000);
                    Application.Current.Dispatcher.Invoke(new Action(() => {  Msg = "同步失败"; }));
                    return;
                }
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 0.ToString();
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = IXTATIX.Client.Common.TOAD_RemoteResult.失败.ToString();
                MakeSuggestion.ShowErrorReporter(IXTATIX.Client.Common.TOAD_RemoteResult.失败.ToString());
                Thread.Sleep(1000);
                Application.Current.Dispatcher.Invoke(new Action(() => {  Msg = "同步失败"; }));
                return;
            }
            IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 0.ToString();
            IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = IXTATIX.Client.Common.TOAD_RemoteResult.失败.ToString();
            MakeSuggestion.ShowErrorReporter(IXTATIX.Client.Common.TOAD_RemoteResult.失败.ToString());
            Thread.Sleep(1000);
            Application.Current.Dispatcher.Invoke(new Action(() => {  Msg = "同步失败"; }));
        }
        #endregion
        /// <summary>
        /// Set by the card callback on success or by a parsed list reply. It is cleared before each
        /// re-login so the caller can tell whether the new card read worked.
        /// </summary>
        bool IsLoginSuccess = false;   //读卡登录是否成功

        /// <summary>
        /// 逐段下载报关数据
        /// </summary>

        public void doCmd()
        {
            // Drains _mapList on the doCmd thread. While the head carries the success code, it is
            // passed to cmd_downloadReportsByXml, which removes, keeps or clears it. The loop
            // never removes entries itself, and a head with any other code empties the queue. The
            // finally block always clears the queue and the remote-operation flags and hides the
            // wait indicator.
            Application.Current.Dispatcher.Invoke(new Action(() => {  Msg = "同步中..."; }));
            try
            {
                DateTime oldDateTime = DateTime.Now;
                FileNameListFromJC = new List<string>();
                NoDownLoadFiles = new List<string>();
                while (_mapList.Count > 0)
                {
                    if ((oldDateTime.Minute * 60 + oldDateTime.Second + 3) < (DateTime.Now.Minute * 60 + DateTime.Now.Second))
                    {
                        oldDateTime = DateTime.Now;
                    }
                    try
                    {
                        Dictionary<string, string> map = _mapList[0];

                        if (map["CODE"] == TOAD_Response_Code.返回成功码.ToString())
                        {
                            // The head stays at index 0 until cmd_downloadReportsByXml removes it.
                            // A successful re-login or a counted exception there therefore means
                            // the same range is requested again on the next pass.
                            cmd_downloadReportsByXml(ref map, 1);
                            continue;
                        }
                        _mapList.Clear();
                    }
                    catch (Exception e)
                    {
                        Logger.Writer.Error(e.ToString());
                        // An exception at this level, such as a missing CODE key, stops the loop
                        // instead of retrying the same head forever.
                        break;
                    }

                }

                return;
            }
            catch (Exception e)
            {
                Logger.Writer.Error(e.ToString());
            }
            finally
            {
                _mapList.Clear();
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsRemoteOperate = false;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.RemoteOperating = false;
                WaitImg = false;
            }
        }

        /// <summary>
        /// Fetches one range, the head of _mapList, passed in as map. A ticket post comes first; a
        /// reply containing the verification-server-error text triggers a card re-login and returns
        /// without removing the range. Otherwise it follows the quoted link in the reply, runs the
        /// certificate, state and port calls, then requests page 1 of the declaration list for KSSB
        /// to PD and sorts the JSON reply. cardType goes straight into that query.
        /// </summary>
        public void cmd_downloadReportsByXml(ref Dictionary<string, string> map, int cardType)
        {
            try
            {
                string loginurl = "http://caiji.hzecigp.cn/sso/cpicUnitLogon.action";
                IDictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("goto", "http://bgd.hzec.net/audit-declare/syncTask?importType=bgdMVC&&executeType=bgdWeb");
                dic.Add("jumpFromIndex", "http://caiji.hzecigp.cn/sso/cpicUnitLogon.action");
                dic.Add("TGT", "TGT");
                string res = "";
                HttpWebResponse response = HttpHelpers.CreatePostHttpResponse(loginurl, dic, 180000, null, null, Encoding.UTF8);
                try
                {
                    res = response.GetResponseString(System.Text.Encoding.UTF8);
                }
                finally
                {
                    ((IDisposable)response)?.Dispose();
                }
                // Re-login path. On card success it posts certNo to the certificate login address
                // built from certUrl, with slashes turned into backslashes. If returnCode is "00",
                // it then submits the full form through doLoginPost. Any failed step clears the
                // queue, so doCmd ends the run.
                if (res.IndexOf("验证服务器发生错误") > -1)
                {
                    IsLoginSuccess = false;
                    cmd_login();
                    TOAD_FrameworkInfomation.NeedTONotifyRemoteBGDDownload = false;
                    if (IsLoginSuccess == true)
                    {
                        constErrorNo = 0;
                        string certUrl = "https://caiji.hzecigp.cn/deecc/report/cpicbgdPage/login.action" + cardInfoDic["certUrl"].Replace("/", "\\");
                        dic.Clear();
                        dic.Add("certNo", cardInfoDic["certNo"].Replace("/", ""));
                        HttpWebResponse response0 = HttpHelpers.CreatePostHttpResponseNoUrlEncode(certUrl, dic, 180000, null, null, System.Text.Encoding.UTF8);
                        try
                        {
                            res = response0.GetResponseString(System.Text.Encoding.UTF8);
                        }
                        finally
                        {
                            ((IDisposable)response0)?.Dispose();
                        }

                        //解析
                        IXTATIX.Client.Common.Response r = BusinessDataBiz.DeserializeJsonToObject<IXTATIX.Client.Common.Response>(res);
                        // A reply without a response object throws here; the outer catch counts it
                        // and the range stays queued for retry.
                        certInfo = r.response.uCertInfo;
                        otherInfo = r.response.otherInfo;
                        returnCode = r.response.returnCode;
                        if (returnCode == "00")
                        {
                            Boolean state = doLoginPost();
                            if (!state)
                            {
                                _mapList.Clear();
                                Thread.Sleep(1000);
                            }
                        }
                        else
                        {
                            _mapList.Clear();
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        _mapList.Clear();
                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    Msg = string.Format("正在查询远端【{0}--{1}】的报关信息", map["KSSB"], map["PD"]);
                    // The first quoted string in the ticket reply is the address followed next. A
                    // reply without a quote pair ends the run as a failure.
                    int beginIndex = res.IndexOf("\"");
                    if (beginIndex >= 0 && res.Length >= beginIndex + 1)
                    {
                        int endIndex = res.IndexOf("\"", beginIndex + 1);
                        if (endIndex >= 0)
                        {
                            HttpWebResponse response1 = HttpHelpers.CreateGetHttpResponse(res.Substring(beginIndex + 1, endIndex - beginIndex - 1), 180000, null, null);
                            try
                            {
                                res = response1.GetResponseString(System.Text.Encoding.UTF8);
                            }
                            finally
                            {
                                ((IDisposable)response1)?.Dispose();
                            }

                            HttpWebResponse response2 = HttpHelpers.CreateGetHttpResponse("http://caiji.hzecigp.cn/sso/cpicUnitSvc.action?method=getCpicCert", 180000, null, null);
                            try
                            {
                                res = response2.GetResponseString(System.Text.Encoding.UTF8);
                            }
                            finally
                            {
                                ((IDisposable)response2)?.Dispose();
                            }

                            // checkState decides whether a port must be selected: code "1" or the
                            // success code triggers selectPort with ConfigInfo.HGDM. A reply that
                            // is not a JSON object, or that lacks a code key, throws to the outer
                            // catch.
                            HttpWebResponse response3 = HttpHelpers.CreateGetHttpResponse(string.Format("http://caiji.hzecigp.cn/sso/cpicUnitSvc.action?method=checkState&r={0}&time={1}", random_str(), ConvertDateTimeToInt(DateTime.Now)), 180000, null, null);
                            try
                            {
                                res = response3.GetResponseString(System.Text.Encoding.UTF8);
                                string state = JsonConvert.DeserializeObject<Dictionary<string, object>>(res)["code"].ToString();
                                if (state == "1" || state == TOAD_Response_Code.返回成功码.ToString())
                                {
                                    string hgdm = ConfigInfo.HGDM;
                                    HttpWebResponse response4 = HttpHelpers.CreateGetHttpResponse(string.Format("http://caiji.hzecigp.cn/sso/cpicUnitSvc.action?method=selectPort&r={0}&hgdm={1}&time={2}", random_str(), hgdm, ConvertDateTimeToInt(DateTime.Now)), 180000, null, null);
                                    try
                                    {
                                        res = response4.GetResponseString(System.Text.Encoding.UTF8);
                                    }
                                    finally
                                    {
                                        ((IDisposable)response4)?.Dispose();
                                    }
                                }
                            }
                            finally
                            {
                                ((IDisposable)response3)?.Dispose();
                            }

                            // A fresh seed from a new GUID's hash is used for each call's r value.
                            // Only page 1 of the list is requested for the range.
                            Random rnd = new Random(Guid.NewGuid().GetHashCode());
                            HttpWebResponse response5 = HttpHelpers.CreateGetHttpResponse(string.Format("http://caiji.hzecigp.cn/sso/cpicUnitSvc.action?method=getBgdList&r={0}&KSSB={1}&PD={2}&cardType={3}&page={4}&time={5}",
                                                                 rnd.NextDouble(),
                                                                 map["KSSB"],
                                                                 map["PD"],
                                                                 cardType, 1,
                                                                 ConvertDateTimeToInt(DateTime.Now)), 180000, null, null);
                            try
                            {
                                res = response5.GetResponseString(System.Text.Encoding.UTF8);
                            }
                            finally
                            {
                                ((IDisposable)response5)?.Dispose();
                            }

                            JObject jObject = null;
                            try
                            {
                                jObject = (JObject)JObject.Parse(res);

                            }
                            catch (Exception)
                            {
                                // A reply that is not JSON drops the head range and ends the whole
                                // run as a failure; later ranges are not fetched.
                                if (_mapList.Count > 1 && _mapList[0]["CODE"] != _mapList[1]["CODE"])
                                {
                                    bIsFirstLogin = false;
                                }
                                this._mapList.RemoveAt(0);
                                IsLoginSuccess = false;
                                endSyncWithFailure();
                                return;
                            }
                            // Any parsed reply counts as a live session and resets the failure
                            // counter before its content is inspected.
                            IsLoginSuccess = true;
                            constErrorNo = 0;
                            // The key tests search the whole JSON text, so the words also match
                            // inside values. Data is tested first, then Err, then Max.
                            if (jObject.ToString().Contains("Data"))
                            {
                                // Each Data value is kept for the final upload, and a local path
                                // of the form Code\KSSB\PD\timestamp.xml is recorded alongside it.
                                // The range is then done. If it was the last one, the totals are
                                // counted, code 200 is set and doShowSyncData receives every
                                // collected value.
                                string url = jObject["Data"].ToString();
                                FileNameListFromJC.Add(url);
                                NoDownLoadFiles.Add(ConfigInfo.Code + @"\" + map["KSSB"] + @"\" + map["PD"] + @"\" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
                                _mapList.RemoveAt(0);

                                if (_mapList.Count <= 0)
                                {
                                    int TotalCount = 0;
                                    int NoNewCount = 0;
                                    IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(FileNameListFromJC, ref TotalCount, ref NoNewCount);

                                    TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 200.ToString();
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.成功.ToString();

                                    doShowSyncData(FileNameListFromJC);

                                }
                            }
                            else if (jObject.ToString().Contains("Err"))
                            {
                                // An Err reply stops everything. The message is prefixed with the
                                // failing range, code 310 is reported, doShowSyncData receives an
                                // empty list, and the queue is cleared, so later ranges are never
                                // fetched.
                                string errMsg = jObject["Err"].ToString();
                                string msg = "[" + _mapList[0]["KSSB"] + "-" + _mapList[0]["PD"] + "]" + errMsg;

                                Thread.Sleep(1000);
                                TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 310.ToString();
                                TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = msg;

                                doShowSyncData(new List<string>());

                                _mapList.Clear();
                            }
                            else if (jObject.ToString().Contains("Max"))
                            {
                                // A Max reply completes the range without adding a file. If it was
                                // the last range, the run finishes as a success with whatever
                                // earlier ranges collected.
                                _mapList.RemoveAt(0);
                                if (_mapList.Count <= 0)
                                {
                                    int TotalCount = 0;
                                    int NoNewCount = 0;
                                    IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(FileNameListFromJC, ref TotalCount, ref NoNewCount);

                                    TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 200.ToString();
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.成功.ToString();

                                    doShowSyncData(FileNameListFromJC);

                                }
                            }
                            else
                            {
                                // The reply parsed but contains none of the known keys, so it is
                                // treated as unrecognised.
                                endSyncWithFailure();
                            }
                        }
                        else
                        {
                            endSyncWithFailure();
                        }
                    }
                    else
                    {
                        endSyncWithFailure();
                    }
                }
                return;
            }
            catch (Exception e)
            {
                Logger.Writer.Error(e.ToString());
                // An exception leaves the head range queued, so doCmd retries it. Starting from 0,
                // six failures raise constErrorNo to 6, and the seventh in a row clears the queue,
                // reports code 301 and shows the failure.
                if (constErrorNo <= 5)
                {
                    constErrorNo++;
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => {  Msg = "同步失败"; }));
                    _mapList.Clear();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 301.ToString();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.网络异常.ToString();
                    Thread.Sleep(1000);
                    doShowSyncData(new List<string>());

                    
                }
            }

        }

        /// <summary>
        /// 远端应答无法识别时结束同步，不再请求余下区间，并提示同步失败
        /// </summary>
        private void endSyncWithFailure()
        {
            // Order matters: the failure code must be set before doShowSyncData, which reads it to
            // choose the message and to skip the upload.
            TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 0.ToString();
            TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.失败.ToString();
            doShowSyncData(new List<string>());
            _mapList.Clear();
        }

        /// <summary>
        /// Shows the outcome. Only for code 200 does it upload the collected values with
        /// NoDownLoadFiles through SerialUploadBgdNoNew, then mark the configuration initialised
        /// and save it with QyPzxxUpdate. If both succeed, the window closes; a false upload result
        /// shows the data-check error text instead.
        /// </summary>
        private void doShowSyncData(List<string> dayFilesList)
        {
            // 下载失败（返回码非200）时保留失败提示
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Msg = TOAD_FrameworkInfomation.BGD_Up_Expand.CODE.Equals(200.ToString()) ? "下载完成" : "同步失败";
            }));
            try
            {
                if (TOAD_FrameworkInfomation.BGD_Up_Expand.CODE.Equals(200.ToString()))
                {
                    bool result = IXTATIX.Client.Common.BusinessDataBiz.SerialUploadBgdNoNew(ConfigInfo, dayFilesList, NoDownLoadFiles, "1");
                    if (result)
                    {
                        // configInfo is the backing field of ConfigInfo, so the flag is set on the
                        // same object passed to QyPzxxUpdate.
                        configInfo.IsInit = true;
                        if (IXTATIX.Client.Common.BusinessDataBiz.QyPzxxUpdate(ConfigInfo).code == 200)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                Msg = "同步成功";
                                // Close runs on the UI thread inside the dispatcher call, right
                                // after the success message is set.
                                this.Close();
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                Msg = "同步失败";
                            }));
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Msg = "数据校验错误";
                        }));

                    }
                }
            }
            catch (System.Exception e)
            {
                IXTATIX.Client.Log.Logger.Writer.Error(e.ToString());
            }
            finally
            {
                if (!TOAD_FrameworkInfomation.IsCheckState)
                {
                    if (TOAD_FrameworkInfomation.BGD_Up_Expand.MSG.Equals("验证服务器发生错误"))
                    {
                        this.Dispatcher.Invoke(new Action(() => {
                        }));
                    }
                }
                // These shared flags are cleared on every outcome, including an exception during
                // the upload.
                TOAD_FrameworkInfomation.IsCheckState = false;
                TOAD_FrameworkInfomation.IsRemoteOperate = false;
                TOAD_FrameworkInfomation.RemoteOperating = false;
            }
        }
        bool bIsFirstLogin = false;
        /// <summary>
        /// Local paths recorded one for one with FileNameListFromJC, since a Max reply adds to
        /// neither list; doCmd recreates it at the start of each run.
        /// </summary>
        List<String> NoDownLoadFiles = null;

        #region 口岸异步调用方法

        void prepareSyncRange()
        {
            // Picks the sync period and queues its monthly ranges, then hands off to a second STA
            // background thread for doCmd. From month 5 on, the period starts on the first day of
            // the current year; in months 1 to 4 it starts on the first day of the previous year.
            // For example, in month 3 the difference is 12 + 3 - 1 = 14, giving fifteen ranges.
            var end = DateTime.Now;
            var beginDate = new DateTime();

            DateTime now = DateTime.Now;

            if (now.Month > 4)     //判断当前月份是否大于4月
            {
                beginDate = new DateTime(now.Year, 1, 1); 

            }
            else
            {
                beginDate = new DateTime(now.Year - 1, 1, 1);

            }

            // GetMomentFromTheRange fills _mapList before the doCmd thread starts, so the queue is
            // complete when draining begins.
            this.GetMomentFromTheRange(beginDate, end);

            _thlogin = new Thread(doCmd);
            _thlogin.IsBackground = true;
            _thlogin.SetApartmentState(ApartmentState.STA);
            _thlogin.Start();
        }
        #endregion
    }
}
