/*
 * Processes the head entry of downloadQueue. It makes sure a tax login exists, reads login details
 * into custName and swh, and obtains maxDownloadedBgdNo once through the embedded taxBrowser. It
 * then posts a query for the declarations named by map. A reply whose success text is "false" is
 * retried once with the text that taxBrowser.signText holds after reloadBgdBrowserSign runs.
 * Decrypted results build up in downloadedBgds and downloadRecords across calls, and each handled
 * entry leaves the queue, so the caller is expected to invoke this once per queued entry. Each
 * call to HnBGD_UP is preceded by SetExpandCode and SetExpandMessage; downloadedBgds is passed
 * only when the queue has emptied, and every other call gets a new empty list.
 */
#pragma warning disable 1591

using System;
using System.Threading;
using Newtonsoft.Json;

namespace IXTATIX.Client {
    
    
    /// <summary>
    /// MainWindow：按队列下载报关单
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// map:需要下载的报关单对应的[背景代码]和[序列号]
        /// cardType:企业卡类型：NT IT CT
        /// </summary>
        /// <param name="map">需要下载的报关单对应的[背景代码]和[序列号]</param>
        /// <param name="cardType">企业卡类型：NT IT CT</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification="<挂起>")]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void cmd_downloadReportsByXml_New(ref System.Collections.Generic.Dictionary<string, string> map, int cardType) {
            // Exceptions raised outside the inner handlers land in the catch at the end of this
            // try, such as a failing login-info request or a reply body that cannot be read. That
            // catch applies the same downloadFailCount rule as the inner handler.
            try {
                // custName is a field rather than a local, so without this reset a name read on an
                // earlier call would still be sent when IsReportCustomRequest is off.
                custName = "";
                // isTaxLoggedIn is checked again after cmd_login_new. When the login still fails, the
                // whole queue is dropped and the failure goes to HnBGD_UP, which also arms the next
                // scheduled download.
                if ((isTaxLoggedIn == false)) {
                    // Only isTaxLoggedIn is consulted afterwards, so cmd_login_new has to leave
                    // that field true for processing to continue.
                    cmd_login_new();
                    // This flag is cleared after any login attempt made here, whether it succeeded
                    // or not, and is left untouched when a login already existed.
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.NeedTONotifyRemoteBGDDownload = false;
                    if ((isTaxLoggedIn == false)) {
                        Write("登录失败！", IXTATIX.Client.Common.LogLevel.Info, false);
                        // A failed login drops every queued entry, not just the current one, and
                        // the report below uses status 0 with the text 登录失败.
                        downloadQueue.Clear();
                        SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 0.ToString());
                        SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, "登录失败");
                        Thread.Sleep(1000);
                        HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                        return;
                    }
                }
                // The login-info request sends an empty body with sessionCookie. Like every reply
                // in this method, its reply is decoded with Encoding.Default, which on .NET
                // Framework is the system ANSI code page.
                System.Net.HttpWebResponse rsp = IXTATIX.Client.Common.BrowserHelper.BroHelper_XMLHttpRequest(LoginInfoUrl, "", sessionCookie, System.Text.Encoding.Default, 2);
                // The finally closes rsp on every path out of this block, including the early
                // return inside the catch below, so the connection is released even when parsing
                // fails.
                try {
                    string html = IXTATIX.Client.Common.HttpHelpers.GetResponseString(rsp, System.Text.Encoding.Default);
                    Newtonsoft.Json.Linq.JObject home = null;
                    try {
                        // The cast throws InvalidCastException when the reply is a JSON array
                        // rather than an object. A missing custName or swh key gives a null token
                        // whose ToString throws NullReferenceException. Either way the catch below
                        // reports it.
                        home = ((Newtonsoft.Json.Linq.JObject)(JsonConvert.DeserializeObject(html)));
                        if ((IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsReportCustomRequest == true)) {
                            // custName was reset to empty at the top of the method. It takes
                            // custName only when IsReportCustomRequest is set, and it is then sent
                            // with every query below.
                            custName = home["custName"].ToString();
                        }
                        swh = home["swh"].ToString();
                    }
                    catch (System.Exception e) {
                        Write("获取登录信息异常", IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                        IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, (e.ToString()));
                        SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 0.ToString());
                        SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, "获取登录信息异常");
                        MakeSuggestion.ShowErrorReporter("获取登录信息异常");
                        // Unlike a bad query reply, which drops only the head entry, a failure to
                        // read login details drops the whole queue and also shows the error
                        // reporter.
                        downloadQueue.Clear();
                        HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                        return;
                    }
                }
                finally {
                    if ((rsp != null)) {
                        rsp.Close();
                    }
                }
                try {
                    // count tallies the 4000 ms waits of the poll below. It is local, so each call
                    // that needs the reload starts again from zero.
                    int count = 0;
                    // maxDownloadedBgdNo is filled only once and then reused on later calls. Only the
                    // first call, or a call after it has been emptied, pays for the browser reload
                    // and the wait.
                    if (String.IsNullOrEmpty(maxDownloadedBgdNo)) {
                        // Dispatcher.Invoke blocks this thread until reloadBgdBrowser has returned
                        // on the UI thread; the empty object array passes the delegate no
                        // arguments.
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                                            reloadBgdBrowser();
                                        })
                                        , new object[0]);
                        // Polls for at most about 28 seconds: seven waits of 4000 ms, and the
                        // seventh wait (count 7 > 6) gives up. DoEvents keeps queued messages
                        // moving while this thread is blocked. The loop waits on
                        // taxBrowser.resultText, which is expected to be filled once
                        // reloadBgdBrowser runs on the dispatcher.
                        for (
                        ; String.IsNullOrEmpty(taxBrowser.resultText); 
                        ) {
                            // resultText is tested only before each sleep, never after the last
                            // one. A value that arrives during the seventh wait is not seen: count
                            // becomes 7 and the method gives up anyway.
                            count++;
                            Thread.Sleep(4000);
                            if ((count > 6)) {
                                Write("获取登录信息异常", IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                                IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, "获取报关单列表的请求uri为空 !");
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 0.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, "获取登录信息异常");
                                MakeSuggestion.ShowErrorReporter("获取登录信息异常");
                                // Dropping the whole queue here leaves maxDownloadedBgdNo still
                                // empty. The next call therefore repeats the browser reload and
                                // the poll.
                                downloadQueue.Clear();
                                HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                                return;
                            }
                            System.Windows.Forms.Application.DoEvents();
                        }
                        maxDownloadedBgdNo = taxBrowser.resultText;
                    }

                    // When BgdNoToDownload is empty, map must hold the range RQ and RQ1 even for the XmlId
                    // path below, or the lookup throws before any request is sent.
                    if (String.IsNullOrEmpty(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BgdNoToDownload)) {
                        // Each message in this method is written twice, once at Operate level with
                        // a colour and once at Info level.
                        Write("需要下载的报关单号为：" + map["RQ"] + ":" + map["RQ1"], IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
                        Write("需要下载的报关单号为：" + map["RQ"] + ":" + map["RQ1"], IXTATIX.Client.Common.LogLevel.Info, false);
                    }
                    else {
                        Write("关联的报关单号为：" + IXTATIX.Client.Common.TOAD_FrameworkInfomation.BgdNoToDownload, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
                        Write("关联的报关单号为：" + IXTATIX.Client.Common.TOAD_FrameworkInfomation.BgdNoToDownload, IXTATIX.Client.Common.LogLevel.Info, false);
                    }
                    string Result = "";
                    string url = "/ceweb/ceweb_custDeclareSearch.do?action=CeB2BnordeclareLog";
                    // data is used twice: it is serialized into postData, and the same object is
                    // handed to reloadBgdBrowserSign when a signed retry is needed.
                    IXTATIX.Client.MainWindow.ModelDataXML data = new IXTATIX.Client.MainWindow.ModelDataXML();
                    // PageNo is always 1 here, and this method never requests a later page.
                    data.QueryType = "0";
                    data.PageNo = "1";
                    // A map with more than two entries is sent with its range RQ and RQ1 and an empty
                    // XmlId. Otherwise only 背景代码 is sent. A map that lacks the needed keys throws
                    // KeyNotFoundException, which the outer handler treats as a retryable failure.
                    if ((map.Count > 2)) {
                        // A map holding 背景代码, RQ and RQ1 has three entries and comes here, so
                        // XmlId is sent empty even though 背景代码 is present. Only a map of two or
                        // fewer entries takes the else branch.
                        data.XmlId = "";
                        data.BgdH = map["RQ"];
                        data.Seqno = map["RQ1"];
                    }
                    else {
                        data.XmlId = map["背景代码"];
                        data.BgdH = "";
                        data.Seqno = "";
                    }
                    data.BgdT = "1";
                    // XzMaxBgdH carries the cached maxDownloadedBgdNo, so every entry after the
                    // first successful poll sends the same value.
                    data.XzMaxBgdH = maxDownloadedBgdNo;
                    string postData = data.serializeToJSON();
                    Newtonsoft.Json.Linq.JObject home;
                    string bgdNoSig;
                    // The two null arguments are the slots that the signed retry fills with
                    // taxBrowser.signText and "1".
                    System.Net.HttpWebResponse rspToken = IXTATIX.Client.Common.BrowserHelper.BroHelper_XMLHttpRequest(url, postData, sessionCookie, custName, null, null, System.Text.Encoding.Default, 2);
                    try {
                        // If reading the reply throws, the finally still closes rspToken. The
                        // exception then goes to the handler that counts downloadFailCount.
                        Result = IXTATIX.Client.Common.HttpHelpers.GetResponseString(rspToken, System.Text.Encoding.Default);
                    }
                    finally {
                        if ((rspToken != null)) {
                            rspToken.Close();
                        }
                    }
                    home = null;
                    try {
                        // A reply that cannot be parsed as a JSON object is reported as 网络异常 with
                        // status 301. An empty list is still passed to HnBGD_UP so the
                        // caller gets a result.
                        home = ((Newtonsoft.Json.Linq.JObject)(JsonConvert.DeserializeObject(Result)));
                    }
                    catch (System.Exception e) {
                        // The log says 重新登录 and the status is 301, yet isTaxLoggedIn is left as it
                        // is, so the next call does not log in again.
                        Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Info, false);
                        Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                        IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.ToString());
                        // Only the head entry is removed, and nothing here starts the next one. If
                        // the queue is already empty, RemoveAt(0) throws
                        // ArgumentOutOfRangeException, which escapes this catch to the handler
                        // that counts downloadFailCount.
                        downloadQueue.RemoveAt(0);
                        SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 301.ToString());
                        SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.网络异常.ToString());
                        Thread.Sleep(1000);
                        HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                        return;
                    }

                    bgdNoSig = string.Empty;
                    // The test compares the token's text case-sensitively. A JSON string "false"
                    // matches, but Newtonsoft renders a JSON boolean false as "False", which does
                    // not. A reply without a success key makes the indexer return null, and
                    // ToString then throws into the failure-count handler.
                    if ((home["success"].ToString().Equals("false") == true)) {
                        taxBrowser.signText = string.Empty;
                        // Invoke waits for reloadBgdBrowserSign to return on the UI thread. The
                        // poll below then waits for taxBrowser.signText to be filled.
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                                            reloadBgdBrowserSign(data);
                                        })
                                        , new object[0]);
                        // reloginCount is separate from count above and starts at zero on each
                        // retry.
                        int reloginCount = 0;
                        // Polls for at most about 14 seconds: seven waits of 2000 ms, and the
                        // seventh wait (reloginCount 7 > 6) gives up. The field is cleared above, before
                        // the reload, so a value left over from an earlier run cannot end this wait
                        // early.
                        while (String.IsNullOrEmpty(taxBrowser.signText)) {
                            reloginCount++;
                            Thread.Sleep(2000);
                            if ((reloginCount > 6)) {
                                // Clearing isTaxLoggedIn makes the next call run cmd_login_new
                                // before anything else. Unlike a parse failure, this timeout also
                                // drops the whole queue.
                                isTaxLoggedIn = false;
                                IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, "重新登录失败 !");
                                Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Info, false);
                                Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                                downloadQueue.Clear();
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 301.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.网络异常.ToString());
                                Thread.Sleep(1000);
                                HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                                return;
                            }
                        }
                        // The second request sends the same postData as the first, adding the text
                        // from taxBrowser.signText and "1". The response replaces Result, and home
                        // is parsed again from it below.
                        rspToken = IXTATIX.Client.Common.BrowserHelper.BroHelper_XMLHttpRequest(url, postData, sessionCookie, custName, taxBrowser.signText, "1", System.Text.Encoding.Default, 2);
                        try {
                            Result = IXTATIX.Client.Common.HttpHelpers.GetResponseString(rspToken, System.Text.Encoding.Default);
                        }
                        finally {
                            if ((rspToken != null)) {
                                rspToken.Close();
                            }
                        }
                        try {
                            home = ((Newtonsoft.Json.Linq.JObject)(JsonConvert.DeserializeObject(Result)));
                        }
                        catch (System.Exception e) {
                            Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Info, false);
                            Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                            IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.ToString());
                            // As with the first reply, a signed reply that is not a JSON object
                            // drops only the head entry and reports 301.
                            downloadQueue.RemoveAt(0);
                            SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 301.ToString());
                            SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.网络异常.ToString());
                            Thread.Sleep(1000);
                            HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                            return;
                        }
                    }
                    // home is now either the first reply or, when that reply said "false", the
                    // signed one. For 登录失效 the data field is parsed again: a string value is
                    // parsed from its content and an object from its JSON text. A parse failure
                    // goes to the failure-count handler.
                    if ((home["success"].ToString().Equals("登录失效") == true)) {
                        home = ((Newtonsoft.Json.Linq.JObject)(JsonConvert.DeserializeObject(home["data"].ToString())));
                        // The test searches the whole serialized text, so bgdNo1List appearing
                        // anywhere, even inside a value, selects this branch. If it is not a
                        // top-level key, the indexer returns null and ToString throws into the
                        // failure-count handler.
                        if ((home.ToString().Contains("bgdNo1List") == true)) {
                            string bgdNo1List = home["bgdNo1List"].ToString();
                            // The received bgdNo1List is decrypted through the card's DataDecrypt with KakPWD.
                            // Its result is checked for the "<error>" marker before anything is
                            // added to downloadedBgds.
                            bgdNoSig = IXTATIX.Client.Common.BusinessDataBiz.DataDecrypt(IXTATIX.Client.Common.TOAD_FrameworkInfomation.KakPWD, bgdNo1List);
                            if ((bgdNoSig.Contains("<error>") == true)) {
                                // A decryption result containing <error> is handled like a
                                // login-details failure: the whole queue is dropped, status 0 is
                                // reported and the error reporter is shown.
                                downloadQueue.Clear();
                                Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Info, false);
                                Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                                IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Concat(IXTATIX.Client.Common.ErrorCode.ER011.ToString(), "：", CommonString.解密报关单号为空 + bgdNoSig));
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 0.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, "获取登录信息异常");
                                MakeSuggestion.ShowErrorReporter("获取登录信息异常");
                                Thread.Sleep(1000);
                                HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                                return;
                            }
                            // Nothing in this method empties downloadedBgds. It gains one
                            // decrypted entry per successful call, and GetBgdNumInfo later counts
                            // all of them together.
                            downloadedBgds.Add(bgdNoSig);
                            if (String.IsNullOrEmpty(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BgdNoToDownload)) {
                                // Each row in downloadRecords is one comma-separated line: tax number,
                                // the declaration identifiers, a timestamp in yyyyMMddHHmmss form,
                                // and the fixed text 成功. When BgdNoToDownload is set, that single
                                // value takes the place of the RQ and RQ1 pair.
                                downloadRecords.Add(IXTATIX.Client.Common.ConfigurationInfo.CfgEntity.Nsrsbh + "," + map["RQ"] + "," + map["RQ1"] + "," + DateTime.Now.ToString("yyyyMMddHHmmss") + ",成功");
                            }
                            else {
                                downloadRecords.Add(IXTATIX.Client.Common.ConfigurationInfo.CfgEntity.Nsrsbh + "," + IXTATIX.Client.Common.TOAD_FrameworkInfomation.BgdNoToDownload + "," + DateTime.Now.ToString("yyyyMMddHHmmss") + ",成功");
                            }
                            // downloadQueue acts as a queue with its head at index 0, and each call
                            // consumes one entry. The summary, the status 200 and HnBGD_UP
                            // run only when the last entry has been taken. Earlier calls return
                            // without reporting anything.
                            downloadQueue.RemoveAt(0);
                            // Count cannot be negative, so this is true only when the entry just
                            // removed was the last one.
                            if ((downloadQueue.Count <= 0)) {
                                int successCount = 0;
                                int failCount = 0;
                                // successCount and failCount are worked out from the collected
                                // list downloadedBgds. With no successes, the log shows 没有查询到数据
                                // instead of the counts, but the status written is still 200 with
                                // 成功.
                                IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(downloadedBgds, ref successCount, ref failCount);
                                if ((successCount == 0)) {
                                    Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Info, false);
                                    Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                }
                                else {
                                    Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Info, false);
                                    Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                }
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 200.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.成功.ToString());
                                // HnBGD_UP receives the downloadedBgds list object itself, not a
                                // copy, so it sees entries added by every earlier call as well as
                                // this one.
                                HnBGD_UP(downloadedBgds, null);
                            }
                        }
                        else {
                            if ((home.ToString().Contains("msg") == true)) {
                                // Take a head entry with RQ A1, RQ1 B2 and msg m: UploadFault is
                                // code:A1,data=B2,msg=m; followed by CR LF, and that whole text
                                // becomes the status message.
                                string msg = home["msg"].ToString();
                                // downloadQueue[0] is read before the queue is cleared after
                                // HnBGD_UP below. Clearing it earlier would make this index throw.
                                string UploadFault = ("code:" + downloadQueue[0]["RQ"] + ",data=" + downloadQueue[0]["RQ1"] + ",msg=" + msg + ";\r\n");
                                Write(UploadFault, IXTATIX.Client.Common.LogLevel.Info, false);
                                Write(UploadFault, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                                Thread.Sleep(1000);
                                // Status 310 is used only for replies that carry a server message:
                                // this one and the customer-name rejection further down.
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 310.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, UploadFault);
                                // HnBGD_UP is called while the remaining entries are still queued.
                                // The queue is emptied only after it returns.
                                HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                                downloadQueue.Clear();
                            }
                            else if ((home.ToString().Contains("success") == true)) {
                                // A data object that mentions success but has neither bgdNo1List
                                // nor msg counts the entry as handled. It adds nothing to
                                // downloadedBgds or downloadRecords.
                                downloadQueue.RemoveAt(0);
                                if ((downloadQueue.Count <= 0)) {
                                    int successCount = 0;
                                    int failCount = 0;
                                    IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(downloadedBgds, ref successCount, ref failCount);
                                    if ((successCount == 0)) {
                                        Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Info, false);
                                        Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                    }
                                    else {
                                        Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Info, false);
                                        Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                    }
                                    SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 200.ToString());
                                    SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.成功.ToString());
                                    HnBGD_UP(downloadedBgds, null);
                                }
                            }
                            else {
                                IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, home.ToString());
                                // Any other data object is written in full to the error log. The
                                // whole queue is dropped and status 0 with 失败 is reported.
                                downloadQueue.Clear();
                                Write("获取报关单列表异常。", IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 0.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.失败.ToString());
                                HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                            }
                        }
                    }
                    else {
                        // This test can see success "false" only when the signed retry also
                        // answered "false", because a first reply of "false" always leads to that
                        // retry. Unless msg mentions 客户名称包含特殊字符, such an entry is dropped like a
                        // handled one and adds nothing to downloadedBgds.
                        if ((home["success"].ToString().Equals("false") == true) && !((home["msg"] != null) && (home["msg"].ToString().Contains("客户名称包含特殊字符") == true))) {
                            downloadQueue.RemoveAt(0);
                            if ((downloadQueue.Count <= 0)) {
                                int successCount = 0;
                                int failCount = 0;
                                IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(downloadedBgds, ref successCount, ref failCount);
                                if ((successCount == 0)) {
                                    Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Info, false);
                                    Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                }
                                else {
                                    Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Info, false);
                                    Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                }
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 200.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.成功.ToString());
                                HnBGD_UP(downloadedBgds, null);
                            }
                        }
                        else {
                            if ((((home["success"].ToString().Equals("false") == true) 
                                        && (home["msg"] != null)) 
                                        && (home["msg"].ToString().Contains("客户名称包含特殊字符") == true))) {
                                // A customer-name rejection stops the run. Status 310 carries the
                                // server's msg text, HnBGD_UP is called with an empty list, and
                                // only then is the queue cleared.
                                string msg = home["msg"].ToString();
                                Write(msg, IXTATIX.Client.Common.LogLevel.Info, false);
                                Write(msg, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                                Thread.Sleep(1000);
                                SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 310.ToString());
                                SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, msg);
                                HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                                downloadQueue.Clear();
                            }
                            else {
                                // Any other reply is counted as handled: the head entry is dropped
                                // and processing moves on, so only the list in downloadedBgds shows
                                // whether it produced data.
                                downloadQueue.RemoveAt(0);
                                if ((downloadQueue.Count <= 0)) {
                                    int successCount = 0;
                                    int failCount = 0;
                                    IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(downloadedBgds, ref successCount, ref failCount);
                                    if ((successCount == 0)) {
                                        Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Info, false);
                                        Write(CommonString.没有查询到数据, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                    }
                                    else {
                                        Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Info, false);
                                        Write(("成功：" + successCount + "， 失败：" + failCount), IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                                    }
                                    SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 200.ToString());
                                    SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.成功.ToString());
                                    HnBGD_UP(downloadedBgds, null);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ee) {
                    IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, (ee.ToString()));
                    // downloadFailCount is never reset in this method, so it counts caught failures
                    // across calls. The first six failures (0 through 5) only log and leave the
                    // queue untouched so the same entry can be tried again. After that, isTaxLoggedIn
                    // is cleared, so the next call logs in again, and the whole queue is dropped.
                    if ((downloadFailCount <= 5)) {
                        // This branch writes a single Operate-level line and sets no status. No
                        // HnBGD_UP call follows, so the caller gets no result for this attempt.
                        Write(CommonString.下载报关单列表登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                        downloadFailCount++;
                    }
                    else {
                        // Once downloadFailCount has passed 5, this method never lowers it. Every
                        // later failure caught at either level therefore takes this branch at
                        // once.
                        isTaxLoggedIn = false;
                        Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Info, false);
                        Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                        downloadQueue.Clear();
                        SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 301.ToString());
                        SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.网络异常.ToString());
                        Thread.Sleep(1000);
                        HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                        return;
                    }
                }
            }
            catch (System.Exception ex) {
                // This handler shares downloadFailCount with the inner one, so failures in the
                // login steps and in the query steps add to one total. After six counted failures
                // the counter is 6, and the seventh failure at either level clears isTaxLoggedIn
                // and the queue.
                IXTATIX.Client.Common.CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, (ex.ToString()));
                if ((downloadFailCount <= 5)) {
                    Write(CommonString.下载报关单列表登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                    downloadFailCount++;
                }
                else {
                    isTaxLoggedIn = false;
                    Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Info, false);
                    Write(CommonString.重新登录, IXTATIX.Client.Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                    downloadQueue.Clear();
                    SetExpandCode(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, 301.ToString());
                    SetExpandMessage(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand, IXTATIX.Client.Common.TOAD_RemoteResult.网络异常.ToString());
                    Thread.Sleep(1000);
                    HnBGD_UP(new System.Collections.Generic.List<string>(), null);
                }
            }
        }
    }
}

#pragma warning restore 1591
