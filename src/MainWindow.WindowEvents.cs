/*
 * Handles the main window's events and its two background timers. The window starts hidden and off
 * the taskbar, and minimizing or closing only hides it again. The process ends through
 * Environment.Exit, either in Close or on the nightly restart. Window_Loaded reads the log, queues
 * CheckToolServer and arms a timer for the next 02:30. That timer's handler restarts the
 * executable when an update is flagged or the tick count has gone negative, and otherwise rearms
 * itself. BgdUpTimer_Elapsed fills the shared BGD_Up_Expand record, then either refuses through
 * HnBGD_UP or starts DownloadBGD, waiting in five-second steps while IsInFlag marks another
 * download as running.
 */
namespace IXTATIX.Client
{
    using Microsoft.Win32;
    using MahApps.Metro.Controls;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using IXTATIX.Client;
    using IXTATIX.Client.Common;
    using IXTATIX.Client.Log;
    using IXTATIX.Client.Service;
    using System.Reflection;

    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Queues the tip on the window's dispatcher with BeginInvoke and returns at once, so the
        /// text appears later on the UI thread. The closure object carries the window and the text
        /// into that call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchText(string text)
        {
            ShowTipContext closure = new ShowTipContext();
            closure.window = this;
            closure.text = text;
            this.Dispatcher.BeginInvoke(new Action(closure.Show), new object[0]);
        }

        #region 检查程序

        /// <summary>
        /// Returns true when a serial check is due: when Serial_no_flag is off, or when
        /// Serial_no_lasttime falls on an earlier calendar day than today. Only dates are compared.
        /// With the last time at 23:59 on the 9th, a call at 00:01 on the 10th gives 1 day and
        /// returns true, while any time on the 9th gives 0 and returns false. A last time dated
        /// after today gives a negative span and also returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCheckSerial()
        {
            if (!TOAD_FrameworkInfomation.Serial_no_flag)
            {
                return true;
            }
            DateTime now = DateTime.Now;
            TimeSpan span = now.Date - TOAD_FrameworkInfomation.Serial_no_lasttime.Date;
            if (span.TotalDays > 0.0)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Marks the serial check as done now. IsCheckSerial then returns false for the rest of
        /// today and true again from the next calendar day.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetSerialState()
        {
            try
            {
                TOAD_FrameworkInfomation.Serial_bravivia_flag = false;
                TOAD_FrameworkInfomation.Serial_bravivia_flag = false;
                TOAD_FrameworkInfomation.Serial_no_flag = true;
                TOAD_FrameworkInfomation.Serial_no_lasttime = DateTime.Now;
            }
            catch (Exception exception)
            {
                WriteErrorLog(GetLogWriter(), exception.ToString());
            }
        }

        /// <summary>
        /// DragMove throws unless the left button is down, so the drag starts only on a left press.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLink_Click(object sender, RoutedEventArgs e)
        {
            StartProcess((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6136));
        }

        /// <summary>
        /// Switches the password section into edit mode and hides its error messages. The current
        /// KakPWD is copied to savedKakPWD so that Cancel_Click can restore it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            this.EditVisibility = Visibility.Collapsed;
            this.SaveVisibility = Visibility.Visible;
            this.KakPWDEnable = true;
            this.ErrMsg_Kak = string.Empty;
            this.ErrMsg_Kak_Visibility = Visibility.Collapsed;
            this.ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
            this.ErrMsg_Date_Visibility = Visibility.Collapsed;
            this.savedKakPWD = this.ConfigInfo.KakPWD;
        }

        /// <summary>
        /// Leaves edit mode and writes back the copy that Edit_Click took, dropping whatever was
        /// typed. Without a prior Edit, it writes back whatever savedKakPWD holds.
        /// ErrMsg_Date_Visibility is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.EditVisibility = Visibility.Visible;
            this.SaveVisibility = Visibility.Collapsed;
            this.KakPWDEnable = false;
            this.ErrMsg_Kak_Visibility = Visibility.Collapsed;
            this.ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
            this.ConfigInfo.KakPWD = this.savedKakPWD;
            this.PWDUp = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens OnlineService as a modal child of this window; ShowDialog blocks here until it
        /// closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnlineService_Click(object sender, RoutedEventArgs e)
        {
            OnlineService service = new OnlineService();
            service.Owner = this;
            service.ShowDialog();
        }

        /// <summary>
        /// Opens OnlineCustomerService modally without an owner.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnlineCustomerService_Click(object sender, RoutedEventArgs e)
        {
            new OnlineCustomerService().ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OtherLink_Click(object sender, RoutedEventArgs e)
        {
            StartProcess((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(7332));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Show(object sender, EventArgs e)
        {
            this.ShowMainWindow();
        }

        /// <summary>
        /// Removes the taskbar button and hides the window while the process keeps running; Show
        /// brings it back through ShowMainWindow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Hide(object sender, EventArgs e)
        {
            base.ShowInTaskbar = false;
            base.Hide();
        }

        /// <summary>
        /// Hides the tray icon first so it does not stay in the notification area after
        /// Environment.Exit(0) ends the process.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Close(object sender, EventArgs e)
        {
            this.notifyIcon.Visible = false;
            Environment.Exit(0);
        }

        /// <summary>
        /// Minimizing hides the window instead, taking it off the taskbar the same way Hide does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (base.WindowState == WindowState.Minimized)
            {
                this.Hide(null, null);
            }
        }

        /// <summary>
        /// Starts the window hidden and off the taskbar, loads the stored log and chooses between
        /// the first-run placeholder and the log view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                base.Hide();
                base.ShowInTaskbar = false;
                this.LogDetailData = new ObservableCollection<DisPlayLogData>();
                this.LogData = GetLogWriter().ReadLog();
                // A null or empty log shows FirstBgdlogDisplay; any entries collapse it.
                if ((this.logData == null) || (this.logData.Count == 0))
                {
                    this.FirstBgdlogDisplay = Visibility.Visible;
                }
                else
                {
                    this.FirstBgdlogDisplay = Visibility.Collapsed;
                }
                // BeginInvoke queues CheckToolServer on the dispatcher, so it runs after this
                // handler returns rather than inside Loaded.
                this.Dispatcher.BeginInvoke(new Action(this.CheckToolServer));
                this.StartRestartTimer();
            }
            catch (Exception exception)
            {
                // If an earlier step throws, the remaining steps, StartRestartTimer included, do
                // not run, and the error is only logged.
                WriteErrorLog(GetLogWriter(), exception.ToString());
            }
        }

        #region 奇怪的定时器，检查越界情况?
        /// <summary>
        /// Runs on a timer thread at about 02:30. FlagIsUpdate is cleared before CheckNeedUpdate so
        /// that a value left over from an earlier run does not cause a restart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestartTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            TOAD_FrameworkInfomation.FlagIsUpdate = false;
            CheckNeedUpdate();
            // Environment.TickCount is a signed 32-bit millisecond count since system start, so it
            // turns negative after about 24.9 days of uptime; that state also triggers the
            // restart.
            int tickCount = Environment.TickCount;
            if (TOAD_FrameworkInfomation.FlagIsUpdate || tickCount < 0)
            {
                // Waits in five-second steps (0x1388 ms) until IsInFlag is clear, so a running
                // download is not cut off by the exit. The timer thread is blocked meanwhile.
                while (IsInFlag)
                {
                    System.Threading.Thread.Sleep(0x1388);
                }
                this.notifyIcon.Visible = false;
                // Launches this same executable again with the argument from 6312, then exits the
                // current process.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = Assembly.GetExecutingAssembly().Location;
                startInfo.Arguments = (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6312);
                Process.Start(startInfo);
                Environment.Exit(0);
            }
            // No restart was needed, so the next 02:30 is scheduled.
            this.StartRestartTimer();
        }

        /// <summary>
        /// Replaces any current restart timer with a new one due at the next 02:30. At 14:00 the
        /// target moves to 02:30 tomorrow, 12.5 hours or 45,000,000 ms away. At 01:00 it stays
        /// today, 1.5 hours or 5,400,000 ms away.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartRestartTimer()
        {
            this.StopRestartTimer();
            DateTime d = DateTime.Now;
            DateTime nextTime = new DateTime(d.Year, d.Month, d.Day, 2, 30, 0);
            // A 02:30 already past today moves to tomorrow. This keeps the call from the handler,
            // made just after 02:30, from scheduling the timer again almost at once.
            if (nextTime < d)
            {
                nextTime = nextTime.AddDays(1.0);
            }
            this.restartTimer = new Timer();
            this.restartTimer.Interval = (nextTime - DateTime.Now).TotalMilliseconds;
            this.restartTimer.Elapsed += new ElapsedEventHandler(this.RestartTimer_Elapsed);
            this.restartTimer.Enabled = true;
        }

        /// <summary>
        /// Stops and disposes the current timer, if there is one. The field keeps the disposed
        /// instance until StartRestartTimer assigns a new one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopRestartTimer()
        {
            if (this.restartTimer == null)
            {
                return;
            }
            this.restartTimer.Enabled = false;
            this.restartTimer.Close();
            this.restartTimer.Dispose();
        }
        #endregion

        /// <summary>
        /// Runs one automatic download when BGD_Up_Timer fires. It returns at once if that timer is
        /// already disabled, and otherwise calls TimerStop before doing any work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BgdUpTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime now = default(DateTime);
            IniFile file = default(IniFile);
            DateTime beginDate = default(DateTime);
            DateTime endDate = default(DateTime);
            try
            {
                if (!TOAD_FrameworkInfomation.BGD_Up_Timer.Enabled)
                {
                    return;
                }
                this.TimerStop();
                now = DateTime.Now;
                file = new IniFile();
                // The window starts DaysIndex + 1 days back. With DaysIndex = 3 and now on the 10th,
                // it runs from the 6th to now.
                beginDate = now.AddDays(-(this.ConfigInfo.DaysIndex + 1));
                endDate = now;
                // A new shared BGD_Up_Expand is made for each run; the refusal branches below fill
                // in its result fields before calling HnBGD_UP.
                TOAD_FrameworkInfomation.BGD_Up_Expand = new Expand();
                TOAD_FrameworkInfomation.BGD_Up_Expand.ClientId = TOAD_FrameworkInfomation.ClientId;
                TOAD_FrameworkInfomation.BGD_Up_Expand.IsAuto = TOAD_FrameworkInfomation.BgdInterfaceCommandAuto;
                TOAD_FrameworkInfomation.BGD_Up_Expand.Remark = "";
                SetExpandCpCode(TOAD_FrameworkInfomation.BGD_Up_Expand, ConfigInfo.HGDM);
                // Both ends of the date window are formatted with the same format string.
                TOAD_FrameworkInfomation.BGD_Up_Expand.StartDate = beginDate.ToString((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6336));
                TOAD_FrameworkInfomation.BGD_Up_Expand.EndDate = endDate.ToString((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6336));
                // With remote download disabled, the run is refused with result code 300. The
                // check timers are stopped, automatic download is switched off in ConfigInfo and
                // in the ini file, and HnBGD_UP receives an empty list.
                if (!TOAD_FrameworkInfomation.BGDDownloadRemoteEnable)
                {
                    TOAD_FrameworkInfomation.IsCheckState = false;
                    TOAD_FrameworkInfomation.IsRemoteOperate = false;
                    this.TimerStop();
                    this.StopKak_Check_AutoBefore_Timer();
                    this.StopKak_Check_BeforeHour_Timer();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultCode = 300.ToString();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultMessage = TOAD_RemoteResult.客户端无此功能.ToString();
                    this.ConfigInfo.AutoDown = false;
                    this.AutoDownHeader = (string)(this.ConfigInfo.AutoDown ? JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(9262) : JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(8892));
                    file.IniWriteValue((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6066), (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(9286), EncodeBase64((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(9306)), TOAD_FrameworkInfomation.IniFilePath);
                    this.HnBGD_UP(new List<string>(), null);
                    return;
                }
                // The stored password is read from the ini file and base64-decoded only to test
                // whether it is empty. An empty one refuses the run with code 307 and switches
                // automatic download off in the same way as above.
                if (string.IsNullOrEmpty(DecodeBase64(ReadIniValue(file, (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6066), (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6394), TOAD_FrameworkInfomation.IniFilePath))))
                {
                    TOAD_FrameworkInfomation.IsCheckState = false;
                    TOAD_FrameworkInfomation.IsRemoteOperate = false;
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultCode = 307.ToString();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.ResultMessage = TOAD_RemoteResult.口岸卡密码为空.ToString();
                    this.TimerStop();
                    this.StopKak_Check_AutoBefore_Timer();
                    this.StopKak_Check_BeforeHour_Timer();
                    this.ConfigInfo.AutoDown = false;
                    this.AutoDownHeader = (string)(this.ConfigInfo.AutoDown ? JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(9262) : JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(8892));
                    file.IniWriteValue((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6066), (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(9286), EncodeBase64((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(9306)), TOAD_FrameworkInfomation.IniFilePath);
                    this.HnBGD_UP(new List<string>(), null);
                    return;
                }
                // Polls every five seconds until no other download holds IsInFlag and the tabs are
                // enabled, blocking the timer thread for as long as that takes.
                while (IsInFlag || !this.TabControlEnable)
                {
                    System.Threading.Thread.Sleep(0x1388);
                }
                this.Write(TOAD_FrameworkInfomation.Log_Split, Common.LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
                this.Write((string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6416), Common.LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
                TOAD_FrameworkInfomation.IsRemoteOperate = false;
                // IsInFlag and the disabled tabs mark this download as running. The catch clears
                // both if starting the download throws.
                IsInFlag = true;
                this.TabControlEnable = false;
                // The same ini value is decoded again, this time with DecodeKakPWD, and stored in
                // KakPWD for the download to use.
                TOAD_FrameworkInfomation.KakPWD = Common.ConfigurationInfo.DecodeKakPWD(ReadIniValue(file, (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6066), (string)JosKu4qEqZhw2hJFzJP.xM3Wjduh7g2mr8N7Xsb(6394), TOAD_FrameworkInfomation.IniFilePath));
                this.DownloadBGD(beginDate, endDate, Common.ActionCommand.LocalBGDDownload, false);
            }
            catch (Exception exception)
            {
                WriteErrorLog(GetLogWriter(), exception.ToString());
                // Clears the busy state so later timer ticks and the restart check are not left
                // waiting forever. The tabs are enabled again only if this run had locked them.
                if (IsInFlag)
                {
                    this.TabControlEnable = true;
                }
                IsInFlag = false;
                // Also hides the downloading indicator.
                this.DownLoading = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Cancels every close request and hides the window instead, so the process keeps running;
        /// it ends only through Environment.Exit, as in Close or on the restart path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide(null, null);
        }
    }
}
