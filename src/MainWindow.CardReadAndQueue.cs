/*
 * Handles the card page's load result and drains the remote upload queue. When the browser
 * finishes loading, the handler clears cardInfo and calls the page script "setVal" with loginSig,
 * nodeSessionId and KakPWD. It branches on the returned value: one exact string leads to reading
 * card fields and a second script call, whose success sets KAKState, isTaxLoggedIn and
 * maxDownloadedBgdNo. Marker-based failures write code "304" or "306" and other failures write "0"
 * under BGD_Up_Expand before calling HnBGD_UP. doCmd processes downloadQueue one head entry at a
 * time, and its finally block always empties the queue and resets the remote-operation flags and
 * UI state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using MahApps.Metro.Controls;
using IXTATIX.Client.Common;
using IXTATIX.Client.Service;

namespace IXTATIX.Client
{
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Every outcome except a successful second script call ends by calling HnBGD_UP with an
        /// empty list and null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void webBrowser_KAK_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Clearing first means a failed load leaves no card fields from an earlier load in
            // cardInfo.
            ClearDictionary(cardInfo);
            System.Windows.Forms.WebBrowser webBrowser_KAK = (System.Windows.Forms.WebBrowser)sender;
            SetScriptErrorsSuppressed(webBrowser_KAK, true);

            #region 口岸卡远程请求处理
            // Arguments are passed in the order loginSig, nodeSessionId, KakPWD; the returned
            // object selects one of five branches below.
            object kakResult = InvokeScriptWithArgs(GetBrowserDocument(webBrowser_KAK), "setVal", new string[] { loginSig, nodeSessionId, TOAD_FrameworkInfomation.KakPWD });//传参

            // A null result is logged as ER002 and no further script is called.
            if (kakResult == null)
            {
                Write(eVv5vHWhh285mfQDS8r(6538), LogLevel.Info, false);
                Write(eVv5vHWhh285mfQDS8r(6538), LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ConcatTwo(ErrorCode.ER002.ToString(), eVv5vHWhh285mfQDS8r(9546)));
                SetExpandCode(TOAD_FrameworkInfomation.BGD_Up_Expand, "0");
                SetExpandMessage(TOAD_FrameworkInfomation.BGD_Up_Expand, eVv5vHWhh285mfQDS8r(2810));
                MakeSuggestion.ShowErrorReporter(eVv5vHWhh285mfQDS8r(2810));
                SleepFor(1000);
                HnBGD_UP(new List<string>(), null);
                // The return is needed because every later branch calls kakResult.ToString(),
                // which would throw on null.
                return;
            }

            // Only an exact match on this one string reaches the card read; marker strings are
            // tested only by the later Contains checks.
            if (StringEquals(kakResult.ToString(), eVv5vHWhh285mfQDS8r(3244)))
            {
                #region 提取口岸卡信息
                // The card fields are stored before the key request. They stay in cardInfo even
                // when that request fails.
                cardInfo["ns0:SPKAD1_CCAA_SYRQ"] = kakResult.ToString();
                // These three script results and the user id are converted with ToString, so each
                // script must return a non-null value here.
                cardInfo["unknow field:CCAA_SYRQ_DTHCAN"] = InvokeScript(GetBrowserDocument(webBrowser_KAK), eVv5vHWhh285mfQDS8r(3294)).ToString();
                cardInfo["unknow field:CCAA_SYRQ_STHCAN"] = InvokeScript(GetBrowserDocument(webBrowser_KAK), eVv5vHWhh285mfQDS8r(3320)).ToString();
                string userId;
                // The same value goes both into cardInfo under "USERID" and into the cardUserId
                // field.
                cardInfo["USERID"] = userId = InvokeScript(GetBrowserDocument(webBrowser_KAK), eVv5vHWhh285mfQDS8r(3354)).ToString();
                this.cardUserId = userId;
                #endregion

                // The second call passes KakPWD again with a fixed second argument; its result is
                // tested for null, then for a marker substring.
                object keyResult = InvokeScriptWithArgs(GetBrowserDocument(webBrowser_KAK), eVv5vHWhh285mfQDS8r(2956), new string[] { TOAD_FrameworkInfomation.KakPWD, eVv5vHWhh285mfQDS8r(9576) });
                // Each failure branch logs the error, writes "0" and a message under
                // BGD_Up_Expand, shows the error reporter, waits 1000, then calls HnBGD_UP with
                // an empty list.
                if (keyResult == null)
                {
                    Write(eVv5vHWhh285mfQDS8r(6538), LogLevel.Info, false);
                    Write(eVv5vHWhh285mfQDS8r(6538), LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                    CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ConcatTwo(ErrorCode.ER009.ToString(), eVv5vHWhh285mfQDS8r(9590)));
                    SetExpandCode(TOAD_FrameworkInfomation.BGD_Up_Expand, "0");
                    SetExpandMessage(TOAD_FrameworkInfomation.BGD_Up_Expand, eVv5vHWhh285mfQDS8r(2810));
                    MakeSuggestion.ShowErrorReporter(eVv5vHWhh285mfQDS8r(2810));
                    SleepFor(1000);
                    HnBGD_UP(new List<string>(), null);
                }
                else if (StringContains(keyResult.ToString(), eVv5vHWhh285mfQDS8r(9618)))
                {
                    Write(eVv5vHWhh285mfQDS8r(6538), LogLevel.Info, false);
                    Write(eVv5vHWhh285mfQDS8r(6538), LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                    CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ERR_CodeHandler.GetErrorInfo(ErrorCode.ER010.ToString(), eVv5vHWhh285mfQDS8r(9444), ConcatTwo(eVv5vHWhh285mfQDS8r(9626), ReplaceString(keyResult.ToString(), eVv5vHWhh285mfQDS8r(9664), ""))));
                    SetExpandCode(TOAD_FrameworkInfomation.BGD_Up_Expand, "0");
                    SetExpandMessage(TOAD_FrameworkInfomation.BGD_Up_Expand, eVv5vHWhh285mfQDS8r(2810));
                    MakeSuggestion.ShowErrorReporter(eVv5vHWhh285mfQDS8r(2810));
                    SleepFor(1000);
                    HnBGD_UP(new List<string>(), null);
                }
                else
                {
                    // This is the only path that keeps keyResult, sets KAKState to success and
                    // sets isTaxLoggedIn to true.
                    maxDownloadedBgdNo = keyResult.ToString();
                    TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.成功;
                    isTaxLoggedIn = true;
                    // The browser is disposed only on this path; every failure path leaves it
                    // alive.
                    DisposeObject(webBrowser_KAK);
                }
            }
            else if (StringContains(kakResult.ToString(), eVv5vHWhh285mfQDS8r(3378))
                && (StringContains(kakResult.ToString(), eVv5vHWhh285mfQDS8r(9674)) || StringContains(kakResult.ToString(), eVv5vHWhh285mfQDS8r(9696))))
            {
                //未连接口岸卡
                Write(eVv5vHWhh285mfQDS8r(6594), LogLevel.Info, false);
                // Unlike the generic failures, this branch writes no error log and shows no error
                // reporter.
                Write(eVv5vHWhh285mfQDS8r(6594), LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                // This check runs before the "306" check and both need the same marker, so a
                // result matching both conditions is reported as "304".
                SetExpandCode(TOAD_FrameworkInfomation.BGD_Up_Expand, "304");
                SetExpandMessage(TOAD_FrameworkInfomation.BGD_Up_Expand, TOAD_RemoteResult.未连接口岸卡.ToString());
                SleepFor(1000);
                HnBGD_UP(new List<string>(), null);
            }
            else if (StringContains(kakResult.ToString(), eVv5vHWhh285mfQDS8r(3378))
                && StringContains(kakResult.ToString(), eVv5vHWhh285mfQDS8r(3428)))
            {
                //口岸卡密码错误
                string checkErrMsg = ReplaceString(kakResult.ToString(), eVv5vHWhh285mfQDS8r(3440), "");

                // The trimmed result text is kept on TOAD_FrameworkInfomation.CheckErrMsg, and the
                // same text is logged and stored as the expand message.
                TOAD_FrameworkInfomation.CheckErrMsg = checkErrMsg;

                Write(checkErrMsg, LogLevel.Info, false);
                Write(checkErrMsg, LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                SetExpandCode(TOAD_FrameworkInfomation.BGD_Up_Expand, "306");
                SetExpandMessage(TOAD_FrameworkInfomation.BGD_Up_Expand, checkErrMsg);
                SleepFor(1000);
                HnBGD_UP(new List<string>(), null);
                // KAKState is set only after HnBGD_UP returns, so during that call it still holds
                // its earlier value.
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.口岸卡密码错误次数;
            }
            else
            {
                // Any other result is logged as ER003 with the raw result text as detail.
                Write(eVv5vHWhh285mfQDS8r(2810), LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                Write(eVv5vHWhh285mfQDS8r(2810), LogLevel.Info, false);
                CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ERR_CodeHandler.GetErrorInfo(ErrorCode.ER003.ToString(), eVv5vHWhh285mfQDS8r(9444), kakResult.ToString()));
                SetExpandCode(TOAD_FrameworkInfomation.BGD_Up_Expand, "0");
                SetExpandMessage(TOAD_FrameworkInfomation.BGD_Up_Expand, eVv5vHWhh285mfQDS8r(2810));
                MakeSuggestion.ShowErrorReporter(eVv5vHWhh285mfQDS8r(2810));
                SleepFor(1000);
                HnBGD_UP(new List<string>(), null);
            }
            #endregion
        }
        /// <summary>
        /// 远程上传、下载接口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void doCmd()
        {
            // Runs the queued remote requests in order and always ends by resetting the shared
            // operation state.
            Write(eVv5vHWhh285mfQDS8r(6610), LogLevel.Info, false);
            try
            {
                // oldtime is only compared and reassigned in the loop; nothing in this method
                // waits on it.
                DateTime oldtime = DateTime.Now;

                // New lists are created on every run so entries from an earlier run do not carry
                // over.
                downloadedBgds = new List<string>();
                downloadRecords = new List<string>();
                // With more than one queued request NeedTONotifyRemoteBGDDownload is turned off;
                // the single-request branch does not turn it back on.
                if (GetListCount(downloadQueue) > 1)
                {
                    hasMultipleRequests = true;
                    TOAD_FrameworkInfomation.NeedTONotifyRemoteBGDDownload = false;
                }
                else
                {
                    hasMultipleRequests = false;
                }

                // The loop ends only when the queue is empty or an exception breaks it; in this
                // method entries leave the queue only through ClearRows.
                while (GetListCount(downloadQueue) > 0)
                {
                    // 防止第一次上传报关单的之间与第二次上传报关单之间间隔时间过短导致上传失败
                    if ((oldtime.Minute * 60 + oldtime.Second + 3) < (DateTime.Now.Minute * 60 + DateTime.Now.Second))
                    {
                        oldtime = DateTime.Now;
                    }

                    try
                    {
                        // Always the head entry; it is passed by ref to the upload call with mode
                        // 1.
                        Dictionary<string, string> apiPara = downloadQueue[0];
                        // Only entries whose API_CODE matches the upload code are processed. Any
                        // other entry clears the whole queue.
                        if (StringEquals(apiPara["API_CODE"], "1010-BGD-UPLOAD"))
                        {
                            //上传
                            cmd_downloadReportsByXml_New(ref apiPara, 1);

                        }
                        else
                        {
                            // An entry with any other API_CODE empties the queue, so the while
                            // condition fails on the next check.
                            ClearRows(downloadQueue);
                        }
                    }
                    catch (Exception ex)
                    { 
                        // Breaking here leaves any remaining entries to be discarded by the
                        // finally block.
                        CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()); 
                        break;
                    }
                }
            }
            catch (Exception ex) 
            { 
                // This outer catch covers the setup before the loop; errors inside the loop are
                // logged by the inner catch.
                CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()); 
            }
            finally
            {
                // The queue is emptied on success, failure and break alike.
                ClearRows(downloadQueue);

                // Both remote flags are reset together with SetRemoteOperating(false) so no
                // operation appears to be still running.
                TOAD_FrameworkInfomation.IsRemoteOperate = false;
                TOAD_FrameworkInfomation.IsQuerying = false;
                SetRemoteOperating(false);
                // The scheduled download that set IsInFlag has ended, whatever its outcome, so the
                // next tick and the restart check may run.
                IsInFlag = false;
                // Restores the UI state for idle: the tab control is enabled again and the
                // DownLoading indicator is collapsed.
                TabControlEnable = true;
                DownLoading = Visibility.Collapsed;
            }
        }


    }
}
