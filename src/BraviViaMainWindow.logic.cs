/*
 * Finishes login, gates the hall update and runs the KAK key check, with results passed through
 * the shared static fields of TOAD_FrameworkInfomation. cmd_loginCompleted runs on the UI thread:
 * it either stops on a failed serial flag or records the login time, then starts a background STA
 * thread running doCmd. downloadBGD decides from the update window dates and the auto-download
 * flag whether login may continue. cmd_selKakState runs cmd_login on the UI thread from a task,
 * turns KAKState into a check code and message, and then calls KakPWDCheckCallback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using IXTATIX.Client.Common;
using IXTATIX.Client.PopupWindow;


namespace IXTATIX.Client
{
    public partial class BraviViaMainWindow
    {
        #region    =========登陆=============
        /// <summary>
        /// 登录完成后刷新界面并启动命令线程
        /// </summary>
        private void cmd_loginCompleted(bool isNewRecord, DateTime beginTime, DateTime endTime)
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                if (IsCheckSerial())
                    this.CheckSerial_BraviVia();
                WaitImg = false;
                // When the flag is false, the update code becomes "0" with a failure message and
                // the account list is emptied. No command thread is started, so doCmd never runs
                // for this login.
                if (!Common.TOAD_FrameworkInfomation.Serial_no_flag)
                {
                    Common.TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 0.ToString();
                    Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = "序列号校验未通过";
                    this.LoadAccountList(new List<string>());
                    return;
                }

                // A new record stamps the current time as both begin and end, and the beginTime
                // and endTime arguments go unused. Otherwise the passed times are written through
                // WriteLoginTime.
                if (isNewRecord)
                {
                    var record = new Dictionary<string, string>();
                    record["type"] = "login";
                    record["begin_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    record["end_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    this.loginRecords.Add(record);
                }
                else
                {
                    this.loginResult = string.Empty;
                    this.WriteLoginTime(beginTime, endTime);
                }

                // Each completed login creates a new thread. IsBackground keeps it from holding
                // the process open. SetApartmentState must come before Start, because changing it
                // after Start throws.
                this.cmdThread = new Thread(new ThreadStart(this.doCmd));
                this.cmdThread.IsBackground = true;
                this.cmdThread.SetApartmentState(ApartmentState.STA);
                this.cmdThread.Start();
            }));
        }
        #endregion
        #region    =========大厅下载=============
        private bool downloadBGD()
        {
            // Only the confirmed update dialog sets this to false. Dispatcher.Invoke is
            // synchronous, so that assignment is done before the return below.
            bool continueLogin = true;
            // START_TIME and END_TIME are compared as yyyyMMdd strings, for example 20240105. Any
            // day from the start day to the end day, both included, matches.
            if (string.CompareOrdinal(Common.TOAD_FrameworkInfomation.BGD_Up_Expand.START_TIME, DateTime.Now.Date.ToString("yyyyMMdd")) <= 0 && string.CompareOrdinal(DateTime.Now.Date.ToString("yyyyMMdd"), Common.TOAD_FrameworkInfomation.BGD_Up_Expand.END_TIME) <= 0)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.ShowMainWindow();
                    PopupMSGBox.Show(string.Format("{0}\r\n1.大厅当前处于更新状态,系统将会在[{1}]-[{2}]完成更新;\r\n2.云码未更新时会影响系统的稳定性，因此云码将会强制关闭无法使用直到恢复正常。 ", Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG, Common.TOAD_FrameworkInfomation.BGD_Up_Expand.START_TIME, Common.TOAD_FrameworkInfomation.BGD_Up_Expand.END_TIME), MessageBoxButton.OK);
                    this.Show();
                }));
            }
            else if (Common.TOAD_FrameworkInfomation.BGD_Download_Auto)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.ShowMainWindow();
                    var popup = new IXTATIX.Client.PopupWindow.PopupBGDWaring(string.Format("{0}需要更新.", Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG));
                    popup.Owner = this;
                    var ds = popup.ShowDialog();
                    this.Show();
                    // A null or false dialog result leaves login going on. A true result turns
                    // auto-download off, shows the user information and sets the update timer
                    // interval to 1000.
                    if (ds.GetValueOrDefault() == true)
                    {
                        Common.TOAD_FrameworkInfomation.BGD_Download_Auto = false;
                        continueLogin = false;
                        this.ShowUserInformation();
                        Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = 1000;
                    }
                }));
            }
            else
            {
                this.ShowMainWindow();
            }
            return continueLogin;
        }
        #endregion
        #region    ========KAK============
        /// <summary>
        /// 查询KAK状态并执行秘钥校验
        /// </summary>
        /// <param name="command">校验命令</param>
        internal void cmd_selKakState(KakCheckCommond command)
        {
            Task.Factory.StartNew(() =>
            {
                // cmd_login runs synchronously on the UI (STA) thread, which its WebBrowser needs,
                // so KAKState and CheckErrMsg are read only after it finishes.
                this.Dispatcher.Invoke(new Action(this.cmd_login));
                // Both branches set the code to the integer value of KAKState. The message is the
                // enum name when there is no error text, and the error text otherwise.
                if (string.IsNullOrEmpty(TOAD_FrameworkInfomation.CheckErrMsg))
                {
                    TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = ((int)(TOAD_FrameworkInfomation.KAKState)).ToString();
                    TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = TOAD_FrameworkInfomation.KAKState.ToString();
                }
                else
                {
                    TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = ((int)(TOAD_FrameworkInfomation.KAKState)).ToString();
                    TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = TOAD_FrameworkInfomation.CheckErrMsg;
                }

                // Success overrides the code with "200", replacing the enum's integer value.
                if (TOAD_FrameworkInfomation.KAKState == TOAD_RemoteResult.成功)
                {
                    TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = 200.ToString();
                    TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = TOAD_RemoteResult.成功.ToString();
                }
                // WaitImg is cleared from the task thread before the callback receives the
                // command.
                WaitImg = false;
                this.KakPWDCheckCallback(command);
            });
        }

        #endregion
    }
}
