/*
 * Runs a remote download batch over the identity maps in downloadQueue and hands the result to an
 * upload or notification step. doCmd resets the shared lists and counter, then keeps calling
 * cmd_downloadReportsByXml on downloadQueue[0] until the queue is empty. For each identity,
 * cmd_downloadReportsByXml checks the card session and signs in if the reply asks for it.
 * Otherwise it finds the backend host, queries messages and downloads declaration info, adding
 * SBXX data to bgdDataList and a matching name to bgdFileNames. The callee must remove or clear
 * queue entries, or leave them to be retried. When a batch finishes or fails, BGD_Up_Expand gets a
 * code and message and UploadBgdCxxt uploads or notifies, then resets the operation flags.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Reflection;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using System.Windows.Input;
using System.Windows.Documents;
using System.Data.OleDb;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace IXTATIX.Client
{
    using MouseEventHandler = System.Windows.Input.MouseEventHandler;

    /// <summary>
    /// BraviViaMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BraviViaMainWindow : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// 远程申报
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void doCmd()
        {
            this.LogMessage("远程申报消息查询提交开始", LogLevel.Info);
            try
            {
                // The two result lists and the error counter are recreated here, before the loop,
                // so each batch starts empty. cmd_downloadReportsByXml then appends to the lists
                // and counts into netErrorCount across all identities of the batch.
                DateTime dt = DateTime.Now;
                //业务类型集合
                bgdDataList = new List<string>();
                //主体类型集合
                bgdFileNames = new List<string>();
                //本批的连续网络错误从零计数
                netErrorCount = 0;

                #region 远程申报消息查询提交
                // With more than one identity queued, the run is marked as a batch download and
                // the remote-download notice flag is turned off. A single identity only clears
                // isBatchDown.
                if (downloadQueue.Count > 1)//多身份
                {
                    isBatchDown = true;
                    TOAD_FrameworkInfomation.NeedTONotifyRemoteBGDDownload = false;
                }
                else
                {
                    isBatchDown = false;
                }
                // Each pass works on downloadQueue[0]. The loop ends only when
                // cmd_downloadReportsByXml removes that entry or clears the queue, or when an
                // exception breaks out. If the callee leaves the queue as it was (a sign-in round
                // or a counted network error), the same identity is tried again on the next pass.
                while (downloadQueue.Count > 0)
                {
                    //循环消息处理时间
                    if (dt.Minute * 60 + dt.Second + 3 < DateTime.Now.Minute * 60 + DateTime.Now.Second)
                    {
                        dt = DateTime.Now;
                    }

                    try
                    {
                        var map = downloadQueue[0];//得多身份信息
                        // Only identities whose KAKLX is "2" are processed. The first one of any
                        // other type clears the whole queue, so later identities are not tried
                        // either. The 1 passed as cardType becomes the ywlx parameter of the
                        // download request.
                        if (map["KAKLX"] == "2")
                        {
                            cmd_downloadReportsByXml(ref map, 1);//登录注册获取消息
                        }
                        else
                        {
                            downloadQueue.Clear();
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception here stops the loop, for instance a map without a KAKLX
                        // key, which makes the dictionary indexer throw. The finally below still
                        // clears the queue.
                        CommonUtil.WriteErrorLog(MethodInfo.GetCurrentMethod().Name, e.ToString());
                        break;
                    }
                }

                #endregion

            }
            catch (Exception ex)
            {
                CommonUtil.WriteErrorLog(MethodInfo.GetCurrentMethod().Name, ex.ToString());
            }
            finally
            {
                //清空身份信息
                downloadQueue.Clear();
                //远程申报解锁
                TOAD_FrameworkInfomation.IsRemoteOperate = false;
                TOAD_FrameworkInfomation.IsQuerying = false;

                //远程申报标记解锁
                TabControlEnable = true;
                // Collapsing the progress indicator and re-enabling the tabs returns the window to
                // idle even when no upload ran, e.g. when the queue held no identity of type "2".
                DownLoading = Visibility.Collapsed;
            }
        }

        ///常规查询消息
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cmd_downloadReportsByXml(ref Dictionary<string, string> map, int cardType)
        {
            try
            {
                // This first request checks the card session. If its reply contains SessionKey,
                // the sign-in branch runs; otherwise the download branch runs, and the reply text
                // itself carries the backend host.
                var url = "https://v3.card.12366.cn/syjy/WebAPIServ.svc/CheckCkeyWin10";

                // The tags, data and sign fields are fixed, so this request does not depend on map
                // or cardType.
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("tags", "i001");
                parameters.Add("data", "{\"code\":\"02\"}");
                parameters.Add("sign", "[{'tag':'i001'}]");
                var rsp = "";

                // DownBGDTimeout is given in milliseconds: three minutes per request.
                // The same value is used for every call below.
                var res = HttpHelpers.CreatePostHttpResponse(url, parameters, TOAD_FrameworkInfomation.DownBGDTimeout, null, null, Encoding.UTF8);
                // Each response is disposed by a using block as soon as its body is read, so no
                // response stays open across the next request.
                using (res)
                {
                    rsp = res.GetResponseString(Encoding.UTF8);
                }

                //根据返回值中是否包含SessionKey确定是否需要签到

                if (rsp.IndexOf("SessionKey") > -1)
                {
                    // 需要签到
                    loginSucceeded = false;

                    // loginSucceeded is set false just before cmd_login, so a true value left by
                    // an earlier identity cannot let the branch below run.
                    cmd_login();

                    // NeedTONotifyRemoteBGDDownload is cleared whether or not the sign-in
                    // succeeded.
                    TOAD_FrameworkInfomation.NeedTONotifyRemoteBGDDownload = false;

                    if (loginSucceeded)
                    {
                        // 签到的 tag 与 data 取自上面 CheckCkeyWin10 的应答（读卡时 cardLoginData 已清空重填）
                        var checkReply = JsonConvert.DeserializeObject<Dictionary<string, object>>(rsp);
                        // A reply without tag or data keys makes the dictionary indexer throw.
                        // That goes to the outer catch and its error counting.
                        cardLoginData["tag"] = checkReply["tag"].ToString();
                        cardLoginData["data"] = checkReply["data"].ToString();
                        //消息查询URL
                        var url_bgd = new Uri(url).GetLeftPart(UriPartial.Authority) + "/KJSWGrpSvlt?device=" + cardLoginData["tag"].Replace("&", "?");
                        parameters.Clear();
                        // CRLF line breaks are stripped from data, and this POST uses the helper
                        // that does not URL-encode the parameters.
                        parameters.Add("data", cardLoginData["data"].Replace("\r\n", ""));
                        var resJT = HttpHelpers.CreatePostHttpResponseNoUrlEncode(url_bgd, parameters, TOAD_FrameworkInfomation.DownBGDTimeout, null, null, Encoding.UTF8);
                        using (resJT)
                        {
                            rsp = resJT.GetResponseString(Encoding.UTF8);
                        }
                        var responseM = IXTATIX.Client.Common.BusinessDataBiz.DeserializeJsonToObject<Response>(rsp);
                        // The three fields of the reply's data object are kept in the window's
                        // login fields, and loginGnmwsukey decides what happens next. If the reply
                        // has no data object, this throws into the outer catch.
                        loginSignCheck = responseM.data.tinycode;
                        loginMobileNum = responseM.data.json;
                        loginGnmwsukey = responseM.data.gnmwsukey;

                        // Only a gnmwsukey of exactly "/" leads to the login post. Any other value
                        // ends the batch with an error report.
                        if (loginGnmwsukey == "/")
                        {
                            //远程申报消息查询
                            this.LogMessage("【登录】 ", LogLevel.Info);
                            // If doLoginPost fails, the whole batch is dropped. If it succeeds,
                            // the identity stays queued and doCmd repeats the check request for
                            // it.
                            if (!doLoginPost())
                            {
                                this.LogMessage("【登录返回异常】 ", LogLevel.Info);
                                this.LogMessage("【返回失败】 " + rsp, LogLevel.Error);
                                downloadQueue.Clear();
                                Thread.Sleep(1000);
                            }
                            // 签到后仍要求签到：与网络异常同样计数，超过次数即结束本批
                            else if (++netErrorCount > 5)
                            {
                                // netErrorCount is shared with the network-error handling in the
                                // outer catch. Starting from zero and with no other change, five
                                // successful sign-ins leave the queue for another round, and the
                                // sixth (count 6) clears it.
                                downloadQueue.Clear();
                            }
                        }
                        else
                        {
                            WriteLog("未获取到身份后台地址 ", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                            this.LogMessage("未获取到身份后台地址 ", LogLevel.Info);
                            MakeSuggestion.ShowErrorReporter("未获取到身份后台地址 ");
                            downloadQueue.Clear();
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        // A failed cmd_login ends the batch. After the one-second pause, control
                        // returns to doCmd, whose loop then exits on the empty queue.
                        downloadQueue.Clear();
                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    // An empty BgdNo selects the per-identity download, which uses the tax office
                    // and taxpayer number from map; both keys must exist or the indexer throws.
                    // Otherwise the download is keyed by BgdNo.
                    if (string.IsNullOrEmpty(BgdNo))
                    {
                        WriteLog("正在批量消息下载任务["
                            + map["ALKEYSJSWJG"]
                            + "纳税人识别号:"
                            + map["ALKEYNSRSBH"]
                            + "]", LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR);
                        this.LogMessage("正在批量消息下载任务[" + map["ALKEYSJSWJG"] + "纳税人识别号:" + map["ALKEYNSRSBH"] + "]", LogLevel.Info);
                    }
                    else
                    {
                        WriteLog("正在批量消息下载任务[" + BgdNo + "]", LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR);
                        this.LogMessage("正在批量消息下载任务[" + BgdNo + "]", LogLevel.Info);
                    }

                    //循环块并将块与块之间的字符串组装成URL
                    var locstr = "/";

                    //找起始位置
                    var beginloc = rsp.IndexOf(locstr);
                    // The backend address is the text between the first two "/" in the response.
                    // For example, "a/xyz/b" gives beginloc 1 and endloc 5, so Substring(2, 3)
                    // yields "xyz". Without it the batch ends, as when the sign-in gives no address.
                    if (beginloc >= 0 && rsp.Length >= beginloc + 1)
                    {
                        //找结束位置
                        var endloc = rsp.IndexOf(locstr, beginloc + 1);

                        if (endloc >= 0)
                        {
                            //取到身份地址
                            var bgdurl = rsp.Substring(beginloc + 1, endloc - beginloc - 1);
                            // 身份后台地址是主机名，后续请求都发往该主机
                            var bgdhost = "https://" + bgdurl + "/";

                            // The home page and goInit requests run first, in this order, before
                            // queryMessage. Each reply overwrites rsp, and only the queryMessage
                            // reply is inspected.
                            var homeRes = HttpHelpers.CreateGetHttpResponse(bgdhost, TOAD_FrameworkInfomation.DownBGDTimeout, null, null);
                            using (homeRes)
                            {
                                rsp = homeRes.GetResponseString(Encoding.UTF8);
                            }

                            //消息初始化
                            var initRes = HttpHelpers.CreateGetHttpResponse(bgdhost + "kjsvr/KJSSBGrpSvr?device=goInit", TOAD_FrameworkInfomation.DownBGDTimeout, null, null);
                            using (initRes)
                            {
                                rsp = initRes.GetResponseString(Encoding.UTF8);
                            }
                            // The source parameter combines a fixed prefix, random_str() and the
                            // current time from ConvertDateTimeToInt, so each query carries a
                            // distinct value.
                            var queryRes = HttpHelpers.CreateGetHttpResponse(bgdhost + "kjsvr/KJSSBGrpSvr?device=queryMessage&source=98996700-" + random_str() + "-prepare-" + ConvertDateTimeToInt(DateTime.Now), TOAD_FrameworkInfomation.DownBGDTimeout, null, null);
                            using (queryRes)
                            {
                                rsp = queryRes.GetResponseString(Encoding.UTF8);
                                // A reply without a code key throws here and is handled by the
                                // outer catch as a network error.
                                string code = JsonConvert.DeserializeObject<Dictionary<string, object>>(rsp)["code"].ToString();
                                // For codes 502 and 220, a treatSKeyExpired request is sent with
                                // ConfigInfo.Code in its source. Its reply is read but not
                                // checked, and the download below goes ahead either way.
                                if (code.Equals("502") || code.Equals("220"))//CA认证必须重新登录
                                {

                                    var SHXYDM = ConfigInfo.Code;

                                    var renewRes = HttpHelpers.CreateGetHttpResponse(bgdhost + "kjsvr/KJSSBGrpSvr?device=treatSKeyExpired&source=98996700-" + random_str() + "-treatSKeyExpired-" + SHXYDM + "-" + ConvertDateTimeToInt(DateTime.Now), TOAD_FrameworkInfomation.DownBGDTimeout, null, null);
                                    using (renewRes)
                                    {
                                        rsp = renewRes.GetResponseString(Encoding.UTF8);
                                    }

                                }
                            }

                            //下载消息
                            var rnd = new System.Random(Guid.NewGuid().GetHashCode());
                            // fscqd gets a non-negative random number per request, from a Random
                            // seeded with the hash of a new Guid.
                            HttpWebResponse sbInfoRes;
                            // Both forms send cardType as ywlx. The identity form also sends the
                            // bdate and edate range from map and cxlx 1, while the BgdNo form
                            // sends BgdNo as iccid.
                            if (string.IsNullOrEmpty(BgdNo))
                            {
                                sbInfoRes = HttpHelpers.CreateGetHttpResponse(
                                    bgdhost + "kjsvr/KJSSBGrpSvr?device=querySBInfo&fscqd=" + rnd.Next() + "&swjgdm=" + map["ALKEYSJSWJG"]
                                        + "&nsrsbh=" + map["ALKEYNSRSBH"]
                                        + "&bdate=" + map["bdate"]
                                        + "&edate=" + map["edate"]
                                        + "&ywlx=" + cardType
                                        + "&cxlx=" + "1"
                                        + "&source=98996700-querySBInfo-" + ConvertDateTimeToInt(DateTime.Now), TOAD_FrameworkInfomation.DownBGDTimeout, null, null);
                                using (sbInfoRes)
                                {
                                    rsp = sbInfoRes.GetResponseString(Encoding.UTF8);
                                }
                            }
                            else
                            {
                                sbInfoRes = HttpHelpers.CreateGetHttpResponse(
                                    bgdhost + "kjsvr/KJSSBGrpSvr?device=querySBInfo&fscqd=" + rnd.Next()
                                        + "&iccid=" + BgdNo
                                        + "&ywlx=" + cardType
                                        + "&source=98996700-querySBInfo-" + ConvertDateTimeToInt(DateTime.Now), TOAD_FrameworkInfomation.DownBGDTimeout, null, null);
                                using (sbInfoRes)
                                {
                                    rsp = sbInfoRes.GetResponseString(Encoding.UTF8);
                                }
                            }

                            JObject resnew = null;
                            //正常操作消息
                            try
                            {
                                // Because of the cast, a reply that is a JSON array or a plain
                                // value fails here in the same way as invalid JSON.
                                resnew = (JObject)JsonConvert.DeserializeObject(rsp);
                            }
                            catch (Exception)
                            {
                                // If the next identity has the same KAKLX as this one, tXPlHwY3Gs
                                // is set false. Only this identity is then removed, and the method
                                // returns so that doCmd continues with the next.
                                if (downloadQueue.Count > 1 && downloadQueue[0]["KAKLX"] == downloadQueue[1]["KAKLX"])
                                {
                                    tXPlHwY3Gs = false;
                                }
                                downloadQueue.RemoveAt(0);
                                loginSucceeded = false;
                                return;
                            }

                            // Any reply that parses as an object counts as a good answer:
                            // loginSucceeded becomes true and CountNetError is called with true.
                            loginSucceeded = true;
                            //应答正常：连续网络错误计数清零
                            IXTATIX.Client.Common.BusinessDataBiz.CountNetError(ref netErrorCount, true);

                            JObject jobj = null;
                            //CA证书等为WorksInfo类型需处理
                            if (resnew.ToString().Contains("WorksInfo"))
                            {
                                // The Contains test looks at the whole serialized reply. The
                                // value, however, is taken from the top-level WorksInfo property
                                // and parsed again, whether it holds a JSON string or a nested
                                // object.
                                jobj = (JObject)JsonConvert.DeserializeObject(resnew["WorksInfo"].ToString());
                            }
                            else
                            {
                                jobj = resnew;
                            }

                            // An SBXX property marks a successful download for this identity.
                            if (jobj.ToString().Contains("SBXX"))
                            {
                                string sbxx = jobj["SBXX"].ToString();

                                // bgdDataList and bgdFileNames are only appended together here, so
                                // entry i of one matches entry i of the other when they are
                                // uploaded.
                                bgdDataList.Add(sbxx);

                                if (string.IsNullOrEmpty(BgdNo))
                                {
                                    // The entry is space-separated: subject id, tax office,
                                    // taxpayer number, the end of the row's date range as
                                    // yyyyMMdd, and then 1. The iccid form puts the iccid in
                                    // place of office and number, with today's date.
                                    bgdFileNames.Add(IXTATIX.Client.Common.BusinessDataBiz.GetBgdFileName(ConfigInfo.QyId, map));
                                }
                                else
                                {
                                    // For QyId "Q1" and BgdNo "B2", this gives "Q1 B2 " followed
                                    // by today's date as yyyyMMdd and then " 1".
                                    bgdFileNames.Add(ConfigInfo.QyId + ' '
                                        + BgdNo + ' '
                                        + DateTime.Now.ToString("yyyyMMdd")
                                        + " 1");
                                }

                                downloadQueue.RemoveAt(0);

                                // The results are counted and uploaded only when the last identity
                                // is removed, once for the whole batch.
                                if (downloadQueue.Count <= 0)
                                {
                                    int count = 0;
                                    int errcount = 0;
                                    //计算消息数
                                    IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(bgdDataList, ref count, ref errcount);
                                    // GetBgdNumInfo fills count and errcount from the collected
                                    // SBXX strings. If there are no successes, the retry tip is
                                    // logged instead of the counts.
                                    if (count == 0)
                                    {
                                        this.LogMessage("[" + TOAD_FrameworkInfomation.PLEASE_RETRY_DOWN_TIP + "]", LogLevel.Info);
                                        WriteLog("[" + TOAD_FrameworkInfomation.PLEASE_RETRY_DOWN_TIP + "]", LogLevel.Operate, TOAD_FrameworkInfomation.IMP_LEVEL_COLOR);
                                    }
                                    else
                                    {
                                        this.LogMessage("下载消息成功[" + count + "]条，下载消息失败[" + errcount + "]条", LogLevel.Info);
                                        WriteLog("下载消息成功[" + count + "]条，下载消息失败[" + errcount + "]条", LogLevel.Operate, TOAD_FrameworkInfomation.IMP_LEVEL_COLOR);
                                    }

                                    // CODE must hold the success value before UploadBgdCxxt is
                                    // called, because that method uploads the data only when CODE
                                    // matches. The status is set to success even when count is 0.
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = ((int)TOAD_RemoteResult.成功).ToString();
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.成功.ToString();

                                    UploadBgdCxxt(bgdDataList);
                                }
                            }
                            else
                            {
                                if (jobj.ToString().Contains("RESULT"))
                                {
                                    // A RESULT reply without SBXX is reported as a remote task
                                    // error for this identity and ends the whole batch, not just
                                    // this identity.
                                    string result = jobj["RESULT"].ToString();
                                    // This reads downloadQueue[0] before the list is cleared below,
                                    // so the message names the identity that failed.
                                    string restext = "状态（提交失败）：身份信息（" + downloadQueue[0]["ALKEYSJSWJG"] + '-' + downloadQueue[0]["ALKEYNSRSBH"] + "），错误号（" + result + "）。";
                                    this.LogMessage(restext, LogLevel.Info);
                                    WriteLog(restext, LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);

                                    Thread.Sleep(1000);
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = ((int)TOAD_RemoteProgress.远程任务错误).ToString();
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = restext;

                                    // The empty list and the non-success CODE send UploadBgdCxxt
                                    // down its notification path. The queue is cleared only after
                                    // that call returns.
                                    UploadBgdCxxt(new List<string>());
                                    downloadQueue.Clear();
                                }
                                else
                                {
                                    // CENTERERROR, or any other answer, skips the identity without
                                    // recording any result. If it was the last one, the results
                                    // gathered so far are still counted and uploaded.
                                    downloadQueue.RemoveAt(0);

                                    if (downloadQueue.Count <= 0)
                                    {
                                        int count = 0;
                                        int errcount = 0;
                                        IXTATIX.Client.Common.BusinessDataBiz.GetBgdNumInfo(bgdDataList, ref count, ref errcount);
                                        if (count == 0)
                                        {
                                            this.LogMessage("[" + TOAD_FrameworkInfomation.PLEASE_RETRY_DOWN_TIP + "]", LogLevel.Info);
                                            WriteLog("[" + TOAD_FrameworkInfomation.PLEASE_RETRY_DOWN_TIP + "]", LogLevel.Operate, TOAD_FrameworkInfomation.IMP_LEVEL_COLOR);
                                        }
                                        else
                                        {
                                            this.LogMessage("下载消息成功[" + count + "]条，下载消息失败[" + errcount + "]条", LogLevel.Info);
                                            WriteLog("下载消息成功[" + count + "]条，下载消息失败[" + errcount + "]条", LogLevel.Operate, TOAD_FrameworkInfomation.IMP_LEVEL_COLOR);
                                        }

                                        TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = ((int)TOAD_RemoteResult.成功).ToString();
                                        TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.成功.ToString();

                                        UploadBgdCxxt(bgdDataList);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached when the check reply has a first "/" but no second one, so
                            // no host can be taken from it.
                            downloadQueue.Clear();
                        }
                    }
                    else
                    {
                        // Reached when the check reply contains no "/" at all.
                        downloadQueue.Clear();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception in the steps above lands here, including missing JSON keys. The
                // current identity is still queued unless a step had already removed it.
                CommonUtil.WriteErrorLog(MethodInfo.GetCurrentMethod().Name, ex.ToString());
                // The counter is cleared only by a good reply, so six network errors in a row are
                // retried. The next one drops the queue and reports a network failure.
                if (IXTATIX.Client.Common.BusinessDataBiz.CountNetError(ref netErrorCount, false))
                {
                    // When CountNetError returns true, only the tip is logged and the queue is
                    // kept, so doCmd tries the same identity again.
                    WriteLog(TOAD_FrameworkInfomation.NET_EXCEPTION_TIP, LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                }
                else
                {
                    this.LogMessage("下载中断", LogLevel.Info);
                    WriteLog("下载中断", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                    downloadQueue.Clear();
                    // CODE is set to the local task error and MSG to the network-error text before
                    // the upload call, so UploadBgdCxxt takes its notification path.
                    TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = ((int)TOAD_RemoteProgress.本地任务错误).ToString();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = TOAD_RemoteResult.网络异常.ToString();
                    Thread.Sleep(1000);
                    UploadBgdCxxt(new List<string>());
                }
            }
        }

        /// <summary>
        /// 身份信息上传
        /// </summary>
        /// <param name="bgdData">身份号集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UploadBgdCxxt(List<string> bgdData)
        {
            // A failed upload leaves the flags of the operation set; every other exit, including
            // the early returns, resets them in finally.
            bool success = true;
            try
            {
                // The success CODE selects the data upload. Both uploads pass the bgdFileNames
                // field alongside bgdData, so the two lists must line up entry for entry.
                if (TOAD_FrameworkInfomation.BGD_Up_Expand.CODE.Equals(((int)TOAD_RemoteResult.成功).ToString()))
                {
                    // With the automatic command, the upload passes "true" and PushBGD runs if the
                    // upload succeeds. Any other command passes "false" and nothing is pushed.
                    if (TOAD_FrameworkInfomation.BGD_Up_Expand.COMMAND.Equals(TOAD_FrameworkInfomation.BgdInterfaceCommandAuto))
                    {
                        success = IXTATIX.Client.Common.BusinessDataBiz.SerialUploadBgdNoNew(ConfigInfo, bgdData, bgdFileNames, "true");
                        if (success)
                        {
                            PushBGD(null, null);
                        }
                    }
                    else
                    {
                        success = IXTATIX.Client.Common.BusinessDataBiz.SerialUploadBgdNoNew(ConfigInfo, bgdData, bgdFileNames, "false");
                    }
                    // This return still runs the finally, so the flags are reset unless the upload
                    // returned false.
                    return;
                }

                // For an error CODE, the notification work runs only for the automatic command and
                // only while neither a regular check nor a remote operation is marked active.
                // Otherwise only the resets in finally happen.
                if (!(TOAD_FrameworkInfomation.IsCheckState) && !(TOAD_FrameworkInfomation.IsRemoteOperate) && TOAD_FrameworkInfomation.BGD_Up_Expand.COMMAND.Equals(TOAD_FrameworkInfomation.BgdInterfaceCommandAuto))
                {
                    // While BGD_Download_Auto is false, the two plate-setting codes stop automatic
                    // downloading, and every other error code starts Auto_DownloadIn.
                    // Dispatcher.Invoke runs either one on the UI thread and waits for it to
                    // finish.
                    if (!(TOAD_FrameworkInfomation.BGD_Download_Auto))
                    {
                        if (TOAD_FrameworkInfomation.BGD_Up_Expand.CODE == ((int)TOAD_RemoteDomain.设置消息车牌参数).ToString() || TOAD_FrameworkInfomation.BGD_Up_Expand.CODE == ((int)TOAD_RemoteDomain.设置车牌不匹配).ToString())
                        {
                            Dispatcher.Invoke(new Action(StopAutoDown));
                        }
                        else
                        {
                            Dispatcher.Invoke(new Action(Auto_DownloadIn));
                        }
                        return;
                    }

                    // With automatic downloading on, pending messages are queried. The first one
                    // whose id is XTSV1001, XTSV1002 or XTSV1003 is sent back as XTJL1002, with
                    // MSG as its text.
                    IXTATIX.Client.Common.CompactPostRes mi = IXTATIX.Client.Common.BusinessDataBiz.NotifyMsgQuery(IXTATIX.Client.Common.ConfigurationInfo.CfgEntity, string.Empty, "true");
                    if (mi.code == 200)
                    {
                        foreach (IXTATIX.Client.Common.SVMsgInfo mm in mi.SVMsgInfo)
                        {
                            if (mm.msgId.Equals(IXTATIX.Client.Common.MsgId.XTSV1001.ToString()) || mm.msgId.Equals(IXTATIX.Client.Common.MsgId.XTSV1002.ToString()) || mm.msgId.Equals(IXTATIX.Client.Common.MsgId.XTSV1003.ToString()))
                            {
                                mm.msgId = IXTATIX.Client.Common.MsgId.XTJL1002.ToString();
                                // The collection is emptied and refilled with this one message
                                // inside the foreach, so the break right after the update is what
                                // ends the enumeration.
                                mi.SVMsgInfo.Clear();
                                mi.SVMsgInfo.Add(mm);
                                IXTATIX.Client.Common.BusinessDataBiz.NotifyMsgUpdate(IXTATIX.Client.Common.ConfigurationInfo.CfgEntity, mi, string.Empty, TOAD_FrameworkInfomation.BGD_Up_Expand.MSG);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ioe)
            {
                // An exception is only logged. success keeps the value it had at that point, so
                // the flags are reset unless the upload had already returned false.
                Logger.Writer.Error(ioe.ToString());
            }
            finally
            {
                if (success)
                {
                    // BGD_Download_Auto is set back to true on each such exit. The next automatic
                    // error report therefore reaches the message-notification branch above, unless
                    // something clears the flag first.
                    TOAD_FrameworkInfomation.BGD_Download_Auto = true;

                    ResetConfigCacheFlag();
                    ResetBatchDownFlag();
                    SetLoadBGZT(false);
                    // The card password held in KakPWD is cleared together with the rest of the
                    // finished operation's state.
                    TOAD_FrameworkInfomation.KakPWD = string.Empty;
                    //常规查询标记
                    TOAD_FrameworkInfomation.IsCheckState = false;
                    //远程查询标记
                    TOAD_FrameworkInfomation.IsRemoteOperate = false;

                    //远程查询异步操作
                    TOAD_FrameworkInfomation.RemoteOperating = false;

                    //远程申报标签
                    TabControlEnable = true;
                    DownLoading = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 身份验证密码错误
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditKakPWDFlash()
        {
            // Sets the WaitImg flag and asks KakPWDCheck to start the password change. Errors are
            // only logged, and WaitImg is not reset here.
            try
            {
                WaitImg = true;

                //身份信息验证密码修改
                KakPWDCheck(KakCheckCommond.EditKakPWD);
            }
            catch (Exception es)
            {
                CommonUtil.WriteErrorLog(MethodInfo.GetCurrentMethod().Name, es.ToString());
            }
        }

    }
}
