/*
 * Runs the main window's settings tab and its background timers. The edit, save and cancel
 * handlers switch bound visibility and enable properties. Edit keeps the card password so cancel
 * can restore it. Save checks the password, refuses while a remote operation runs, then locks the
 * tabs and copies the password into shared TOAD_FrameworkInfomation state before SaveConfigInfo.
 * Window_Loaded sends the window to the tray, loads logs and notices, and arms a daily 02:30 timer
 * that can start AutoUpdate.exe and exit. The download timer handler builds an Expand request
 * covering about three months and starts a local declaration download, or reports why it did not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using IXTATIX.Client.Log;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using System.Web.Services.Protocols;
using IXTATIX.Client.Service;
using System.ComponentModel;

namespace IXTATIX.Client
{
    public partial class BraviViaMainWindow : MahApps.Metro.Controls.MetroWindow,INotifyPropertyChanged
    {
        /// <summary>
        /// 编辑配置信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnIniEdit_Click(object sender, RoutedEventArgs e)
        {
            // 隐藏编辑按钮
            EditVisibility = Visibility.Collapsed;

            // 显示保存按钮
            SaveVisibility = Visibility.Visible;

            // 口岸卡密码可以编辑
            KakPWDEnable = true;

            // Clears the error text and hides all three error markers, so messages from an earlier
            // save do not show during a new edit.
            ErrMsg_Kak = string.Empty;
            ErrMsg_Kak_Visibility = Visibility.Collapsed;
            ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
            ErrMsg_Date_Visibility = Visibility.Collapsed;

            // 保存编辑前的口岸卡密码
            kakPWDBeforeEdit = ConfigInfo.KakPWD;
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnIniSave_Click(object sender, RoutedEventArgs e)
        {
            // 禁用保存按钮,防止二次操作
            SaveEnable = false;
            // Any exception in validation or saving lands in the catch, which re-enables the save
            // button, password field and tabs and calls IniToolSaveCheck(false) to undo the
            // save-in-progress mark.
            try
            {
                KakPWDEnable = false;
                ErrMsg_Kak = string.Empty;
                ErrMsg_Kak_Visibility = Visibility.Collapsed;
                ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
                PWDUp = false;

                // Exactly eight characters are required; a null KakPWD throws here and is handled
                // by the catch below.
                if (ConfigInfo.KakPWD.Length != 8)
                {
                    ErrMsg_Kak = "口岸卡密码不能为空且为八位!";
                    ErrMsg_Kak_Visibility = Visibility.Visible;
                    // Both early returns re-enable the save button and password field, because
                    // they were disabled at the top of the handler.
                    SaveEnable = true;
                    KakPWDEnable = true;
                    return;
                }

                // Saving is refused while a remote operation runs or while the tabs are locked;
                // the automatic download also locks them.
                if (IsRemoteOperating() || !TabControlEnable)
                {
                    MessageBox.Show(this, "当前远程程序正在操作,请稍后再试", "提示", MessageBoxButton.OK);
                    SaveEnable = true;
                    KakPWDEnable = true;
                    return;
                }

                // IniToolSaveCheck(true) and the tab lock mark a save in progress; the catch
                // reverses both if saving throws.
                IniToolSaveCheck(true);
                TabControlEnable = false;

                // Clears the previous upload-password check code and message before the new
                // password is copied, so stale values from an earlier check do not remain.
                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = string.Empty;
                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = string.Empty;
                TOAD_FrameworkInfomation.KakPWD = ConfigInfo.KakPWD;

                SaveConfigInfo();
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                SaveEnable = true;
                KakPWDEnable = true;
                TabControlEnable = true;
                
                IniToolSaveCheck(false);
            }            
        }

        /// <summary>
        /// 取消编辑配置信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnIniCancel_Click(object sender, RoutedEventArgs e)
        {
            // 显示编辑按钮
            EditVisibility = Visibility.Visible;

            // 隐藏保存按钮
            SaveVisibility = Visibility.Collapsed;

            // 口岸卡密码不能编辑
            KakPWDEnable = false;

            // Cancel hides the error markers but leaves the ErrMsg_Kak text in place.
            ErrMsg_Kak_Visibility = Visibility.Collapsed;
            ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;

            // 恢复编辑前的口岸卡密码
            ConfigInfo.KakPWD = kakPWDBeforeEdit;

            PWDUp = false;
        }

        /// <summary>
        /// Uses the WinForms folder picker; SavePath changes only when the user confirms with OK.
        /// </summary>
        void btnExportDataFilePath_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ConfigInfo.SavePath = dialog.SelectedPath;
                }
            }
        }

        void btnConfirmOperate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ConfirmOperate runs, and the event is marked handled, only when the user answers
                // OK; exceptions are logged rather than shown.
                if (MessageBox.Show(this, "确定执行此操作吗?", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    ConfirmOperate();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Tray handler that brings the main window back; the window starts hidden, and this is how
        /// it is shown.
        /// </summary>
        private void Show(object sender, EventArgs e)
        {
            ShowMainWindow();
        }

        /// <summary>
        /// Hides both the window and its taskbar entry, so it is reachable only from the tray icon.
        /// </summary>
        private void Hide(object sender, EventArgs e)
        {
            // 图标显示设置
            this.ShowInTaskbar = false;

            this.Hide();
        }

        //退出客户端
        private void Close(object sender, EventArgs e)
        {
            //托盘隐藏
            this._notifyIcon.Visible = false;
            // The tray icon is hidden first so it does not stay in the notification area;
            // Environment.Exit then ends the process at once, skipping normal window closing.
            Environment.Exit(0);
        }
      
        /// <summary>
        /// Minimizing sends the window to the tray; Hide ignores its arguments, so null is passed.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                Hide(null, null);
            }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window starts hidden and off the taskbar; it appears only through the Show
                // handler.
                this.Hide();
                this.ShowInTaskbar = false;

                LogDetailData = new ObservableCollection<DisPlayLogData>();
                LogData = Logger.Writer.ReadLog();

                #region 验证日志数据是否为空
                // An empty log list gets one placeholder entry, so the log view is not blank.
                if (this.LogData == null || this.LogData.Count == 0)
                {
                    this.LogData.Add(new DisPlayLogData() { DisPlayInfo = "没有客户端日志数据!" });
                }
                #endregion

                //初始化加载数据
                ReLoadData();

                DelRemoteOperate();

                //更新远程操作参数收集间隔
                ChangeAutoInterval(true);

                // Arms the daily 02:30 version check.
                ReadDayBool();

                //获取系统公告提示信息
                getWebSocketResult().ContinueWith(new Action<Task<bool>>(NotifyMsgQueryCompleted));

                // When today's day of month has reached BGD_Up_Auto_Day (for example day 25 with a
                // setting of 20), automatic download is switched off and the upload timer interval
                // drops to 1000 ms, so that timer fires about a second later.
                if (DateTime.Now.Day >= ConfigInfo.BGD_Up_Auto_Day)
                {
                    TOAD_FrameworkInfomation.BGD_Download_Auto = false;

                    TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = 1000;
                }

                List<string> strList = new List<string>();
                // Shows one notice per distinct BusinessId; strList skips repeats, so only the
                // first item with each id triggers ShowNotifyMsg, which gets the whole result plus
                // that id.
                var result = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, MsgId.XTTS1004.ToString(), "状态");
                foreach (var item in result.SVMsgInfo)
                {
                    if (strList.Contains(item.BusinessId))
                    {
                        continue;
                    }
                    strList.Add(item.BusinessId);
                    ShowNotifyMsg(result, item.BusinessId);
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 每天定时检查是否需要更新客户端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            int compareResult;

            // The flag is reset before CheckVersion so only this check can set it; an update
            // starts when the flag is set or compareResult is negative.
            TOAD_FrameworkInfomation.FlagIsUpdate = false;
            compareResult = CheckVersion();

            if (TOAD_FrameworkInfomation.FlagIsUpdate || compareResult < 0)
            {
                //等待远程操作结束
                while (IsRemoteOperating())
                {
                    // Polls every 5 seconds on the System.Timers thread-pool thread, not the UI
                    // thread, until no remote operation is running.
                    System.Threading.Thread.Sleep(5000);
                }

                //托盘隐藏
                this._notifyIcon.Visible = false;

                // Starts AutoUpdate.exe from the application base directory, then exits;
                // ReadDayBool is never reached on this path.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                startInfo.FileName = "AutoUpdate.exe";
                Process.Start(startInfo);

                Environment.Exit(0);
            }

            // Without an update, the timer is re-armed for the next 02:30.
            ReadDayBool();
        }

        /// <summary>
        /// 设置下一次2点30分执行的定时器
        /// </summary>
        void ReadDayBool()
        {
            DateTime datetimeOut;
            DateTime datetimeNow;

            // Disposes the previous timer, so only one daily timer stays subscribed to
            // DayTimer_Elapsed.
            StopTimer();

            datetimeNow = DateTime.Now;

            // At 01:00 the target is 02:30 today; at 02:30 exactly or later, it moves to 02:30
            // tomorrow.
            datetimeOut = new DateTime(datetimeNow.Year, datetimeNow.Month, datetimeNow.Day, 2, 30, 0);

            if (datetimeOut <= datetimeNow)
            {
                datetimeOut = datetimeOut.AddDays(1);
            }

            this.dayTimer = new System.Timers.Timer();
            // Interval is computed from a fresh DateTime.Now rather than datetimeNow, so time
            // spent since datetimeNow was read is not added to the wait. Example: at 14:00 the
            // target is 02:30 tomorrow, giving 12.5 h = 45,000,000 ms.
            this.dayTimer.Interval = (datetimeOut - DateTime.Now).TotalMilliseconds;
            this.dayTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.DayTimer_Elapsed);
            this.dayTimer.Enabled = true;
        }

        /// <summary>
        /// 停止并释放定时器
        /// </summary>
        private void StopTimer()
        {
            // On the first call no timer exists yet, so there is nothing to stop.
            if (this.dayTimer == null)
            {
                return;
            }

            this.dayTimer.Enabled = false;
            this.dayTimer.Stop();
            // The field still refers to the disposed timer; ReadDayBool replaces it right
            // afterwards.
            this.dayTimer.Dispose();
        }

        /// <summary>
        /// 定时自动下载报关单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BGDLoadTimer_InDownLoad(object sender, ElapsedEventArgs e)
        {
            DateTime nowDate;
            IniFile iniFileEntity;

            DateTime beginDate;
            DateTime endDate;
            try
            {
                // Ticks that arrive after the upload timer has been disabled are ignored.
                if (!TOAD_FrameworkInfomation.BGD_Up_Timer.Enabled)
                {
                    return;
                }

                // While the interval sits at Timer_Interval_Max, a tick only reloads data;
                // otherwise the interval is reset before the download-time check.
                if (TOAD_FrameworkInfomation.Timer_Interval_Max == TOAD_FrameworkInfomation.BGD_Up_Timer.Interval)
                {
                    ReLoadData();
                    return;
                }

                ResetUpTimerInterval();

                // Outside the download time window the tick only reloads data.
                if (!IsDownloadTime())
                {
                    ReLoadData();
                    return;
                }

                nowDate = DateTime.Now;
                iniFileEntity = new IniFile();

                //查询三个月前的月初至今的报关单
                beginDate = new DateTime(nowDate.AddMonths(-3).Year, nowDate.AddMonths(-3).Month, 1);
                // The range runs from the first day of the month three months back to now; on any
                // day in February, beginDate is the first of November of the previous year,
                // because AddMonths handles the year change.
                endDate = nowDate;

                TOAD_FrameworkInfomation.BGD_Up_Expand = new Expand();
                // The Expand carries the serial number, the automatic command and the yyyy-MM-dd
                // date range; UploadBgdCxxt later reports it together with the result fields.
                TOAD_FrameworkInfomation.BGD_Up_Expand.SerialNo = GetSerialNo();
                TOAD_FrameworkInfomation.BGD_Up_Expand.Command = TOAD_FrameworkInfomation.BgdInterfaceCommandAuto;
                TOAD_FrameworkInfomation.BGD_Up_Expand.Parameter = "";
                TOAD_FrameworkInfomation.BGD_Up_Expand.StartDate = beginDate.ToString("yyyy-MM-dd");
                TOAD_FrameworkInfomation.BGD_Up_Expand.EndDate = endDate.ToString("yyyy-MM-dd");

                if (IsNeedCheckCode())
                {
                    ModifyBGDCheckCode();
                }

                // The serial is checked first (as cmd_loginCompleted does); when the flag is still
                // not set, the run ends with result code 0 and an empty success list so remote
                // callers still get a result.
                if (IsCheckSerial())
                    CheckSerial_BraviVia();
                if (!TOAD_FrameworkInfomation.Serial_no_flag)
                {
                    TOAD_FrameworkInfomation.IsCheckState = false;
                    TOAD_FrameworkInfomation.IsRemoteOperate = false;
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultCode = 0.ToString();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultDesc = "未执行下载";
                    UploadBgdCxxt(new List<string>());
                    return;
                }

                // An empty card password in the ini file ends the run with result code 307 and an
                // empty success list.
                if (String.IsNullOrEmpty(iniFileEntity.IniReadValue("PARAMETER", "CLEAR_LOG_UIN", TOAD_FrameworkInfomation.IniFilePath)))
                {
                    TOAD_FrameworkInfomation.IsCheckState = false;
                    TOAD_FrameworkInfomation.IsRemoteOperate = false;
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultCode = 307.ToString();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultDesc = TOAD_RemoteResult.口岸卡密码为空.ToString();
                    UploadBgdCxxt(new List<string>());
                    return;
                }

                //等待远程操作结束
                while (IsRemoteOperating() || !TabControlEnable)
                {
                    // Waits in 5-second steps on the timer thread until no remote or manual
                    // operation holds the tabs.
                    System.Threading.Thread.Sleep(5000);
                }

                WriteLog(TOAD_FrameworkInfomation.Log_Split, LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
                WriteLog("开始自动下载报关单数据", LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);

                // Marks this run as local, not remote, and locks the tabs the same way a manual
                // save does.
                TOAD_FrameworkInfomation.IsRemoteOperate = false;
                IniToolSaveCheck(true);
                TabControlEnable = false;

                // The password is read from the ini file again, right before the download uses it.
                TOAD_FrameworkInfomation.KakPWD = iniFileEntity.IniReadValue("PARAMETER", "CLEAR_LOG_UIN", TOAD_FrameworkInfomation.IniFilePath);

                ExportInfomation(beginDate, endDate, ActionCommand.LocalBGDDownload, false);
            }
            catch (Exception ex)
            {
                // On failure the save-in-progress mark is released and the download indicator is
                // hidden.
                Logger.Writer.Error(ex.ToString());
                IniToolSaveCheck(false);

                DownLoading = Visibility.Collapsed;
            }
        }
    }
}
