/*
 * Holds the main window's timer handling, window lifecycle, change notification, log-query and
 * login code, all working through shared static state in TOAD_FrameworkInfomation. A click on the
 * query button validates the input, builds a fresh BGD_Up_Expand request and calls getPreLog,
 * which clears downloadQueue and starts a background STA thread. Force_PreLog splits a date range
 * into per-month entries in that same queue. The IsQuerying and TabControlEnable pair acts as a
 * busy flag: it is set before a query starts and reset on every validation failure and on errors.
 * cmd_login fetches a page, reads login fields from it through a WebBrowser and then invokes
 * readCard.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;

using IXTATIX.Client.Common;
using IXTATIX.Client.Service;
using IXTATIX.Client.Log;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using System.Timers;

namespace IXTATIX.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BraviViaMainWindow : MetroWindow, INotifyPropertyChanged
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Kak_Check_AutoBefore_Timer_Event(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The timer is taken from sender, so one handler can serve both the auto-check
                // timer and the before-hour timer, and each is told apart by reference below.
                if (sender != null)
                {
                    System.Timers.Timer timer = (System.Timers.Timer)sender;
                    // An Elapsed event can still arrive after the timer has been disabled, so such
                    // ticks are ignored here.
                    if (timer.Enabled)
                    {
                        StopBeforeHour();
                        KakAttentionBeforeHour();

                        // Outside the check window, the before-hour timer is reset and automatic
                        // declaring is switched off instead of running a check.
                        if (IsKakCheckTime())
                        {
                            // The auto timer also needs IsCheckKakState to accept the current time
                            // against the configured date and time indexes, while the before-hour
                            // timer runs the check whenever IsKakCheckTime passes.
                            if (timer == TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer
                                && BusinessDataBiz.IsCheckKakState(DateTime.Now, ConfigInfo.DateIndex, ConfigInfo.TimeIndex))
                            {
                                Kak_Check_Before();
                            }
                            else if (timer == TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer)
                            {
                                Kak_Check_Before();
                            }
                        }
                        else
                        {
                            BeforeHour_ResetTimer(false);
                            EnableAutoDeclareBefore(false);
                        }
                    }
                }
            }
            catch(Exception ex)
            { 
                // Errors are only logged, so a failing tick does not break later ticks.
                CommonUtil.WriteErrorLog(this.GetType().FullName, ex.ToString());
            }
        }


        /// <summary>
        /// 对话框关闭处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled and the window is hidden, so the window object and its timers
            // stay alive.
            e.Cancel = true;
            Hide(null, null);
        }


        /// <summary>
        /// 窗口加载处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainWindow_Load(object sender, RoutedEventArgs e)
        {
            ShowBalloonTip(this);
        }





        #region 通知變更逻辑


        /// <summary>
        /// 属性值修改时的事件处理
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Lock-free subscribe: the combined delegate is stored only if the field still
                // holds the value that was read, otherwise the loop retries with the newer value.
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, combined, original);
                }
                while (current != original);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Removal uses the same compare-and-swap loop as add, so concurrent add and remove
                // calls on other threads are not lost.
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, removed, original);
                }
                while (current != original);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion





        /// <summary>
        /// 日志下载
        /// </summary>
        /// <param name="sTime">时间期间</param>
        /// <param name="eTime">时间期间</param>
        /// <param name="actionCommand">操作命令</param>
        /// <param name="relodFlag">强制更新标识</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getPreLog(DateTime sTime, DateTime eTime, ActionCommand actionCommand, bool relodFlag = false)
        {
            // The old results and pending queue are dropped before the worker starts, so each
            // query begins from an empty list.
            DownLoading = Visibility.Visible;
            LogDetailData = new ObservableCollection<DisPlayLogData>();
            downloadQueue.Clear();

            // getRes runs on its own thread so the UI stays responsive. STA is set for it, and
            // IsBackground lets the process exit without waiting for it.
            Thread getLogDetail = new Thread(() => getRes(sTime, eTime, relodFlag));
            getLogDetail.SetApartmentState(System.Threading.ApartmentState.STA);
            getLogDetail.IsBackground = true;
            getLogDetail.Start();
        }


        /// <summary>
        /// 强制下载时间节点
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Force_PreLog(DateTime begin, DateTime end)
        {
            Dictionary<string, string> dic;
            string _bTime;
            string _eTime;
            try
            {
                int startY = begin.Year;
                int startM = begin.Month;

                // Counts the month boundaries crossed. For example, begin 2024-01-15 and end
                // 2024-03-10 give 0*12 + 3 - 1 = 2.
                int monthSet = ((end.Year - startY) * 12) + end.Month - begin.Month;

                //同一个月内，直接使用开始日期和结束日期
                if (monthSet == 0)
                {
                    dic = new Dictionary<string, string>();
                    dic[""] = "";
                    dic["bdate"] = begin.ToString("yyyy-MM-dd");
                    dic["edate"] = end.ToString("yyyy-MM-dd");
                    downloadQueue.Add(dic);
                    return;
                }

                _bTime = begin.ToString("yyyy-MM-dd");
                // Each pass queues one full month: the first from begin, later ones from the 1st.
                // In the example this queues 2024-01-15..2024-01-31 and then
                // 2024-02-01..2024-02-29. If end lies in an earlier month than begin, monthSet is
                // negative and nothing is queued.
                while (monthSet > 0)
                {
                    //日誌下載[月度]逻辑：每月从开始日期到当月最后一天
                    dic = new Dictionary<string, string>();
                    dic["bdate"] = _bTime;

                    _eTime = new DateTime(startY, startM, 1).ToString("yyyy-MM-dd");
                    int lastDay = DateTime.DaysInMonth(startY, startM);
                    DateTime monthEnd = DateTime.Parse(_eTime);
                    dic[""] = "";
                    // The 1st plus DaysInMonth - 1 gives the last day of the month, leap years
                    // included.
                    monthEnd = monthEnd.AddDays(lastDay - 1);
                    _eTime = monthEnd.ToString("yyyy-MM-dd");

                    dic["edate"] = _eTime;
                    downloadQueue.Add(dic);

                    monthSet--;
                    startM++;
                    // Moving past December rolls over into January of the next year.
                    if (startM > 12)
                    {
                        startY = startY + 1;
                        startM = 1;
                    }
                    _bTime = new DateTime(startY, startM, 1).ToString("yyyy-MM-dd");
                }

                //最后一个月，结束日期使用指定的结束日期
                if (monthSet == 0)
                {
                    dic = new Dictionary<string, string>();
                    dic[""] = "";
                    dic["bdate"] = _bTime;
                    dic["edate"] = end.ToString("yyyy-MM-dd");
                    downloadQueue.Add(dic);
                }
            }
            catch (Exception ex)
            {
                CommonUtil.WriteErrorLog(this.GetType().FullName, ex.ToString());
            }

        }



        /// <summary>
        /// 从远程拉取日志
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void srctoDstLog_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
                ErrMsg_Kak_Visibility = Visibility.Collapsed;
                ErrMsg_Date_Visibility = Visibility.Collapsed;

                // A running query or a locked tab control blocks a second start.
                if (TOAD_FrameworkInfomation.IsQuerying || !TabControlEnable)
                {
                    PopupWindow.PopupMSGBox.Show(this, "", MessageBoxButton.OK);
                    return;
                }

                // Locks the UI before validating. Each early return below must undo both flags, or
                // the query button stays blocked.
                TOAD_FrameworkInfomation.IsQuerying = true;
                TabControlEnable = false;

                //日期检查
                if (IsByDate && SDate > EDate)
                {
                    ErrMsg_Date_Visibility = Visibility.Visible;
                    ErrMsg_Date = "起始日期不能大于结束日期请重新选择。";
                    TOAD_FrameworkInfomation.IsQuerying = false;
                    TabControlEnable = true;
                    return;
                }

                //报关单号检查
                if (IsByBgdNo && BgdNo.Trim().Length < 18)
                {
                    ErrMsg_Date_Visibility = Visibility.Visible;
                    ErrMsg_Date = "报关单号必须为18位字母和数字！";
                    TOAD_FrameworkInfomation.IsQuerying = false;
                    TabControlEnable = true;
                    return;
                }

                ErrMsg_Date_Visibility = Visibility.Collapsed;
                WriteLog(TOAD_FrameworkInfomation.Log_Split, LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
                WriteLog("调用查询", LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);

                // Without a configured user name the query stops here and the busy state is
                // cleared.
                if (string.IsNullOrEmpty(ConfigInfo.UserName))
                {
                    WriteLog("", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                    TOAD_FrameworkInfomation.IsQuerying = false;
                    TabControlEnable = true;
                    DownLoading = Visibility.Collapsed;
                    return;
                }

                // A new request object with a fresh 32-hex-digit id is built for each query and is
                // shared through static state with the code that performs the download.
                TOAD_FrameworkInfomation.BGD_Up_Expand = new Expand();
                TOAD_FrameworkInfomation.BGD_Up_Expand.request_id = Guid.NewGuid().ToString("N");
                TOAD_FrameworkInfomation.BGD_Up_Expand.command = TOAD_FrameworkInfomation.BgdInterfaceCommandSd;
                TOAD_FrameworkInfomation.BGD_Up_Expand.SetContent("");
                TOAD_FrameworkInfomation.IsRemoteOperate = false;
                TOAD_FrameworkInfomation.KakPWD = ConfigurationInfo.DecodeKakPWD(new IniFile().IniReadValue("UserSign", "KakPWD", TOAD_FrameworkInfomation.IniFilePath)).Trim();

                // A query by declaration number sends empty dates and passes the current time as
                // the range with the reload flag set. A query by date sends the chosen range
                // formatted as yyyy-MM-dd.
                if (IsByBgdNo)
                {
                    TOAD_FrameworkInfomation.BGD_Up_Expand.SDate = string.Empty;
                    TOAD_FrameworkInfomation.BGD_Up_Expand.EDate = string.Empty;
                    getPreLog(DateTime.Now, DateTime.Now, ActionCommand.LocalBGDDownload, true);
                }
                else
                {
                    TOAD_FrameworkInfomation.BGD_Up_Expand.SDate = SDate.ToString("yyyy-MM-dd");
                    TOAD_FrameworkInfomation.BGD_Up_Expand.EDate = EDate.ToString("yyyy-MM-dd");
                    getPreLog(SDate, EDate, ActionCommand.LocalBGDDownload, false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also restores the busy flags and hides the download indicator.
                CommonUtil.WriteErrorLog(this.GetType().FullName, ex.ToString());
                TOAD_FrameworkInfomation.IsQuerying = false;
                TabControlEnable = true;
                DownLoading = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// 登陸過程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cmd_login()
        {
            try
            {
                LogMessage("开始请求登录信息", LogLevel.Info, false);

                // Synchronous GET with a 180000 ms (three minute) timeout. The response is
                // disposed by the using block once it has been read as UTF-8.
                HttpWebResponse readstatus = HttpHelpers.CreateGetHttpResponse("http://fwkhdt.chinatax.gov.cn:7001/tyrz", 180000, null, null);
                string _KAKPage;
                using (readstatus)
                {
                    _KAKPage = readstatus.GetResponseString(Encoding.UTF8);
                }

                System.Windows.Forms.WebBrowser WBKak = new System.Windows.Forms.WebBrowser();
                WBKak.ScriptErrorsSuppressed = true;

                // ReadLoginInputs is attached before the document is loaded, so it can see the
                // completed page.
                WBKak.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(ReadLoginInputs);
                WBKak.Navigate("");

                WBKak.DocumentText = _KAKPage;

                try
                {
                    // Pumps Windows messages on this thread until the browser finishes. This
                    // blocks the caller but lets DocumentCompleted fire.
                    while (WBKak.ReadyState < WebBrowserReadyState.Complete || WBKak.IsBusy)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch(Exception ex) 
                {
                    CommonUtil.WriteErrorLog(this.GetType().FullName, ex.ToString());
                }
                

                // If the completion handler left loginExecution empty, the page is written into
                // the document again and its input elements are scanned by id for the three login
                // values.
                if (string.IsNullOrEmpty(loginExecution))
                {
                    WBKak.Navigate("");
                    WBKak.Document.Write(_KAKPage);

                    foreach (HtmlElement webElement in WBKak.Document.GetElementsByTagName("input"))
                    {
                        if (webElement.Id == "002")
                        {
                            loginOrg = webElement.GetAttribute("value");
                        }
                        if (webElement.Id == "001")
                        {
                            loginExecution = webElement.GetAttribute("value");
                        }
                        if (webElement.Id == "003")
                        {
                            loginAppId = webElement.GetAttribute("value");
                        }
                    }
                }

                WBKak.Dispose();

                // The card-reading step runs only after the login fields have been read and the
                // browser has been disposed.
                new WBReadCard(readCard).Invoke();
            }
            catch (Exception ex)
            {
                CommonUtil.WriteErrorLog(this.GetType().FullName, ex.ToString());
                WriteLog("远程报关访问状态异常", LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                MakeSuggestion.ShowErrorReporter("远程报关访问状态异常");

                // On failure the request is marked with status 0 and an error message, and
                // KAKState is set to failed so later steps see the failure.
                TOAD_FrameworkInfomation.BGD_Up_Expand.dzsw_status = 0.ToString();
                TOAD_FrameworkInfomation.BGD_Up_Expand.dzsw_result = "远程报关访问状态异常";
                TOAD_FrameworkInfomation.CheckErrMsg = "远程报关访问状态异常";
                //网站状态异常，这里强制设置成异常
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
            }
        }
    }
}
