/*
 * Runs the main window's declaration search and the first steps of login. The search button checks
 * the date or declaration-number input and fills a fresh shared Expand on
 * TOAD_FrameworkInfomation. It then starts a background thread that splits the date range into
 * per-month chunks in downloadQueue and hands the first chunk to THREAD_ThreadWork. IsQuerying and
 * TabControlEnable act together as a busy flag: they are set before validation and put back on
 * every early exit or exception. The login helpers read the logSig, nodeSessionId and jSessionID
 * values, either from fetched HTML text or from a loaded WebBrowser document, into shared fields.
 */
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using IXTATIX.Client.Log;
using IXTATIX.Client.Service;
using System.Text;
using System.Data;
using DataTable = System.Data.DataTable;

namespace IXTATIX.Client
{
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Subscription uses a compare-and-swap loop instead of a lock: if another thread changed
        /// propertyChanged between the read and the swap, the loop retries with the newer
        /// delegate, so no concurrent add is lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref propertyChanged, (PropertyChangedEventHandler)Delegate.Combine(previous, value), previous);
                }
                while (current != previous);
            }
            // Removal uses the same compare-and-swap retry as add, with Delegate.Remove in place
            // of Delegate.Combine.
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref propertyChanged, (PropertyChangedEventHandler)Delegate.Remove(previous, value), previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the given name so bound controls refresh; with no subscribers
        /// nothing happens.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void MenuExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Hands the hyperlink's URI to the shell through Process.Start, which opens it with
            // the system's default handler.
            Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.ToString()));
        }

        private void CopyLink_Click(object sender, EventArgs e)
        {
            // Always copies the URI of hyperlink0, whichever control raised the click, and then
            // shows a confirmation message.
            System.Windows.Clipboard.SetText(this.hyperlink0.NavigateUri.ToString());
            ShowMessage("复制成功!", MessageBoxButton.OK);
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
                ErrMsg_Kak_Visibility = Visibility.Collapsed;
                ErrMsg_Date_Visibility = Visibility.Collapsed;
                // A running query or a disabled tab control means a search is already in progress,
                // so a second click returns here without touching state.
                if (TOAD_FrameworkInfomation.IsQuerying || !TabControlEnable)
                {
                    ShowOwnedMessage(this, "", MessageBoxButton.OK);
                    return;
                }
                // Both flags are set before validation, so each failed check below must reset them
                // or the search button would stay locked.
                TOAD_FrameworkInfomation.IsQuerying = true;
                TabControlEnable = false;
                //根据日期查询
                if (IsByDate && SDate > EDate)
                {
                    ErrMsg_Date_Visibility = Visibility.Visible;
                    ErrMsg_Date = "起始日期不能大于结束日期请重新选择。";
                    TOAD_FrameworkInfomation.IsQuerying = false;
                    TabControlEnable = true;
                    return;
                }
                // Only a trimmed number shorter than 18 characters is rejected here; longer input
                // passes this check.
                if (IsByBgdNo && TOAD_FrameworkInfomation.BgdNoToDownload.Trim().Length < 18)
                {
                    ErrMsg_Date_Visibility = Visibility.Visible;
                    ErrMsg_Date = "报关单号必须为18位字母和数字！";
                    TOAD_FrameworkInfomation.IsQuerying = false;
                    TabControlEnable = true;
                    return;
                }
                ErrMsg_Date_Visibility = Visibility.Collapsed;

                Write(TOAD_FrameworkInfomation.Log_Split, LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
                Write("调用查询", LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);

                // Without a saved company (customs code in [UserSign]) the query stops before any
                // download state is created.
                if (string.IsNullOrEmpty(ConfigInfo.HGDM))
                {
                    Write("", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                    TOAD_FrameworkInfomation.IsQuerying = false;
                    TabControlEnable = true;
                    this.DownLoading = Visibility.Collapsed;
                    return;
                }

                // A new Expand is created for every query, so values from an earlier search never
                // carry over; "N" gives a 32-digit hex Sequence with no hyphens.
                TOAD_FrameworkInfomation.BGD_Up_Expand = new Expand();
                TOAD_FrameworkInfomation.BGD_Up_Expand.Sequence = Guid.NewGuid().ToString("N");
                TOAD_FrameworkInfomation.BGD_Up_Expand.FrmName = TOAD_FrameworkInfomation.BgdInterfaceCommandSd;
                TOAD_FrameworkInfomation.BGD_Up_Expand.Message = "";
                SetExpandCpCode(TOAD_FrameworkInfomation.BGD_Up_Expand, ConfigInfo.HGDM);
                TOAD_FrameworkInfomation.IsRemoteOperate = false;
                // The stored password is read from the UserSign section of the ini file and
                // decoded on each search rather than cached.
                TOAD_FrameworkInfomation.KakPWD = ConfigurationInfo.DecodeKakPWD(new IniFile().IniReadValue("UserSign", "KakPWD", TOAD_FrameworkInfomation.IniFilePath));

                if (IsByBgdNo)
                {
                    TOAD_FrameworkInfomation.BGD_Up_Expand.SDate = string.Empty;
                    TOAD_FrameworkInfomation.BGD_Up_Expand.EDate = string.Empty;
                    // DateTime.Now for both ends gives a zero month difference in InitData, so
                    // exactly one chunk is queued and the declaration-number flag selects the
                    // mode.
                    DownloadBGD(DateTime.Now, DateTime.Now, ActionCommand.LocalBGDDownload, true);
                }
                else
                {
                    TOAD_FrameworkInfomation.BGD_Up_Expand.SDate = SDate.ToString("yyyy-MM-dd");
                    TOAD_FrameworkInfomation.BGD_Up_Expand.EDate = EDate.ToString("yyyy-MM-dd");
                    DownloadBGD(SDate, EDate, ActionCommand.LocalBGDDownload, false);
                }
            }
            catch (Exception ex)
            {
                // On any exception the busy flags are restored and the download indicator is
                // hidden, so the user can search again.
                CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString());
                TOAD_FrameworkInfomation.IsQuerying = false;
                TabControlEnable = true;
                this.DownLoading = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 发送查询请求
        /// </summary>
        private void DownloadBGD(DateTime begin, DateTime end, ActionCommand cmd, bool otherCond = false)
        {
            // The log view and the queue are reset on the calling thread before the worker starts,
            // so the worker always fills an empty queue.
            DownLoading = Visibility.Visible;
            LogDetailData = new ObservableCollection<DisPlayLogData>();
            downloadQueue.Clear();
            System.Threading.ThreadStart ts = delegate
            {
                InitData(begin, end);
                // The fail list is a new list built from the current chunks, so later changes to
                // downloadQueue do not change it.
                THREAD_ThreadWork.QueryFailList = new List<Dictionary<string, string>>(downloadQueue);
                // From here down the worker only reads downloadQueue; InitData catches its own
                // errors, so an empty queue is possible and is handled below.
                Logger.Writer.Warn(" 111");
                THREAD_ThreadWork.nCurrentRecordQuery = downloadQueue.Count;
                Logger.Writer.Warn(" 2222");
                // The chunk count is stored as a decimal total, one chunk per month segment.
                THREAD_ThreadWork.totalcountGDan = Decimal.Parse(THREAD_ThreadWork.nCurrentRecordQuery.ToString());
                Logger.Writer.Warn(" 333");
                THREAD_ThreadWork.firstQuery = true;
                Logger.Writer.Warn(" 4444");
                // The first request uses the first chunk's range; if no chunk was built, it falls
                // back to the raw begin and end dates.
                THREAD_ThreadWork.DownloadBGD(THREAD_ThreadWork.nCurrentRecordQuery > 0 ? downloadQueue[0]["RQ"] : begin.ToString("yyyy-MM-dd"),
                    THREAD_ThreadWork.nCurrentRecordQuery > 0 ? downloadQueue[0]["RQ1"] : end.ToString("yyyy-MM-dd"),
                    cmd, otherCond);
                Logger.Writer.Warn(" 555");
            };
            System.Threading.Thread thread = new System.Threading.Thread(ts);
            // The worker runs as an STA thread, and IsBackground lets the process exit without
            // waiting for it.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
        //组装日期，每月的日期格式有差异
        private void InitData(DateTime beginTime, DateTime endTime)
        {
            try
            {
                //组装开始日期
                int beginYear = beginTime.Year;
                int beginMonth = beginTime.Month;
                //组装结束日期
                int endYear = endTime.Year;
                // Counts calendar-month boundaries and ignores days. Example: from the 15th of
                // month M to the 10th of month M+2 gives 2, which yields three chunks: the 15th to
                // the end of M, all of M+1, and the 1st of M+2 to the 10th.
                int montCount = (endYear - beginYear) * 12 + endTime.Month - beginTime.Month;

                // Both dates fall in the same month, so a single chunk covers the exact range.
                if (montCount == 0)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic["API_CODE"] = "1010-BGD-UPLOAD";
                    dic["RQ"] = beginTime.ToString("yyyy-MM-dd");
                    dic["RQ1"] = endTime.ToString("yyyy-MM-dd");
                    downloadQueue.Add(dic);
                }
                else
                {
                    string CurrMon_Begin = beginTime.ToString("yyyy-MM-dd");
                    // If endTime is in an earlier month than beginTime, montCount is negative,
                    // this loop is skipped and the check below adds nothing, leaving the queue
                    // empty.
                    while (montCount > 0)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic["RQ"] = CurrMon_Begin;
                        // DaysInMonth takes leap years into account, so February ends on the 28th
                        // or the 29th as appropriate.
                        int day = DateTime.DaysInMonth(beginYear, beginMonth);
                        dic["API_CODE"] = "1010-BGD-UPLOAD";
                        DateTime b_Begindate = new DateTime(beginYear, beginMonth, 1);
                        dic["RQ1"] = b_Begindate.AddDays(day - 1).ToString("yyyy-MM-dd");
                        downloadQueue.Add(dic);

                        montCount--;
                        beginMonth++;
                        // After December the month wraps to January and the year advances, so
                        // ranges that cross a year boundary stay correct.
                        if (beginMonth > 12)
                        {
                            beginYear = beginYear + 1;
                            beginMonth = 1;
                        }
                        CurrMon_Begin = new DateTime(beginYear, beginMonth, 1).ToString("yyyy-MM-dd");
                    }
                    // After a positive montCount the loop always ends at zero, so this adds the
                    // final partial month from its 1st to endTime.
                    if (montCount == 0)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        dic["API_CODE"] = "1010-BGD-UPLOAD";
                        dic["RQ"] = CurrMon_Begin;
                        dic["RQ1"] = endTime.ToString("yyyy-MM-dd");
                        downloadQueue.Add(dic);
                    }
                }
                
            }
            catch (Exception ex)
            {
                CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString());
            }
        }
        public void cmd_login_new()
        {
            // Dispatcher.Invoke runs DoLogin synchronously on the UI thread, so this log line is
            // written only after DoLogin returns.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(DoLogin), new object[0]);
            Write("开始请求登录信息", LogLevel.Info, false);
        }
        public void cmd_login()
        {
            try
            {
                Write("开始请求登录信息", LogLevel.Info, false);

                string html;

                using (HttpWebResponse response = IXTATIX.Client.Common.HttpHelpers.CreateGetHttpResponse("http://fwkhdt.chinatax.gov.cn:7001/tyrz", 180000, null, null))
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        // Encoding.Default decodes the body with the system's ANSI code page
                        // rather than a charset read from the response.
                        using (StreamReader streamReader = new StreamReader(stream, Encoding.Default))
                        {
                            html = streamReader.ReadToEnd();
                        }
                    }
                }

                try
                {
                    // Each pattern captures a value attribute immediately followed by the literal
                    // name; when nothing matches, Groups[1].Value is an empty string, so the field
                    // is set to empty rather than an exception being thrown.
                    string pattern = "value=\"(.+?)\"";

                    loginSig = new Regex(pattern + "logSig").Match(html).Groups[1].Value;
                    nodeSessionId = new Regex(pattern + "nodeSessionId").Match(html).Groups[1].Value;
                    jSessionId = new Regex(pattern + "jSessionID").Match(html).Groups[1].Value;
                }
                catch (Exception ex)
                {
                    CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString());
                }

                // Card reading starts only after the three tokens have been read, passing readCard
                // as the callback.
                InvokeReadCard(new WBReadCard(readCard));
            }
            catch (Exception ex)
            {
                CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ERR_CodeHandler.GetErrorInfo(ErrorCode.ER001.ToString(), "登录安全认证客户端信息失败:", ex.ToString()));
                Write("版本停止支持，无法请求登录信息", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                MakeSuggestion.ShowErrorReporter("版本停止支持，无法请求登录信息");

                // A failed request marks the remote state as failed and stores the same message in
                // the shared Expand and in CheckErrMsg, so later steps see why login stopped.
                TOAD_FrameworkInfomation.BGD_Up_Expand.GetCookieNum = 0.ToString();
                TOAD_FrameworkInfomation.BGD_Up_Expand.GetCookieErrMsg = "版本停止支持，无法请求登录信息";
                TOAD_FrameworkInfomation.CheckErrMsg = "版本停止支持，无法请求登录信息";
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
            }
        }

        /// <summary>
        /// 浏览器解析Midtier登录验证码（用于解析验证时Html元素为静态的）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetLoginSig(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // Scans every input element of the loaded document and keeps only the three known
                // ids; if an id appears more than once, the last element wins.
                foreach (HtmlElement item in ((System.Windows.Forms.WebBrowser)sender).Document.GetElementsByTagName("input"))
                {
                    switch (item.Id)
                    {
                        case "logSig":
                            loginSig = item.GetAttribute("value");
                            break;
                        case "nodeSessionId":
                            nodeSessionId = item.GetAttribute("value");
                            break;
                        case "jSessionID":
                            jSessionId = item.GetAttribute("value");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtil.WriteErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString());
            }

        }
    }
}
