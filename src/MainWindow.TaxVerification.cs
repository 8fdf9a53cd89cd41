/*
 * Runs the tax-site password check in an embedded browser window and drives the main window's
 * waiting and tray behaviour around it. TryConnect creates the browser, stores it in taxBrowser
 * and pumps WinForms messages until the page loads. If the page is not already on one of the two
 * target addresses, it fills the password, clicks login and polls for an alert, a timeout or
 * arrival. Results go into isTaxLoggedIn and sessionCookie and into the shared static
 * TOAD_FrameworkInfomation fields (KAKState, CheckErrMsg, BGD_Up_Expand). GetResultFromTax reads
 * the taxBrowser that TryConnect leaves behind, so it needs TryConnect to have run first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using System.Windows.Forms;
using System.ComponentModel;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IXTATIX.Client.Service;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace IXTATIX.Client
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// 根据等待状态刷新提示文字
        /// </summary>
        private void UpdateWaiting()
        {
            // A state not listed here leaves Waiting holding its previous text.
            switch (GetWaitState())
            {
                // None empties the text so no waiting hint stays on screen.
                case WaitState.None:
                    Waiting = string.Empty;
                    break;
                case WaitState.Login:
                    Waiting = "正在登录，请稍候...";
                    break;
                case WaitState.Verify:
                    Waiting = "正在验证，请稍候...";
                    break;
                case WaitState.Download:
                    Waiting = "正在下载，请稍候...";
                    break;
                case WaitState.Upload:
                    Waiting = "正在上传，请稍候...";
                    break;
            }
        }

        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button acts; right and middle clicks fall through with no effect.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A left click toggles the window: a hidden window (closing and the tray menu hide
                // it without changing its state) or any state other than Normal shows it, and a
                // shown Normal window hides it.
                if (this.WindowState != WindowState.Normal || !this.IsVisible)
                {
                    Show(null, null);
                }
                else
                {
                    Hide(null, null);
                }
            }
        }

        /// <summary>
        /// 清空提示信息
        /// </summary>
        private void ClearTip()
        {
            // An empty string passed to ShowTip is how the tip area gets blanked.
            ShowTip("");
        }

        #region 验证外网
        /// <summary>
        /// 验证外网
        /// </summary>
        private void TryConnect()
        {
            //判断外网是否通畅
            DateTime begin;
            // Any exception in the outer block is caught below, including the
            // NullReferenceException raised when an element lookup finds nothing, and it is
            // recorded as a failed verification.
            try
            {
                // This start time is overwritten after the login click, so only the second wait is
                // timed.
                begin = DateTime.Now;

                // Clearing alertText keeps an alert from an earlier run from being read as this
                // run's failure.
                alertText = "";
                // A new browser is made on every call and kept in the taxBrowser field for
                // GetResultFromTax.
                taxBrowser = new WindowWebBrowser();
                taxBrowser.Navigate(TaxLoginPageUrl);
                taxBrowser.Navigated += taxBrowser.webBrowser1_Navigated;
                taxBrowser.Navigated += taxBrowser.webBrowser1_Navigated2;

                taxBrowser.Visible = true;
                taxBrowser.Show();


                // DoEvents lets navigation progress on this same thread, and the loop exits only
                // once the document is complete and the browser is not busy.
                while (taxBrowser.ReadyState != WebBrowserReadyState.Complete || taxBrowser.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                    continue;
                }

                if (taxBrowser.ReadyState == WebBrowserReadyState.Complete)
                {
                    // If the loaded address already contains either marker, the password step is
                    // skipped and the cookie is taken straight away.
                    if (taxBrowser.Url.ToString().Contains("https://kdp.tax.sd.cn/hdsecApp/") || taxBrowser.Url.ToString().Contains("hdsecMail"))
                    {
                        sessionCookie = KAKService.getKak(TaxLoginPageUrl);
                        Write("已处理页面中的密保信息", Common.LogLevel.Info);
                        TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.成功;
                        isTaxLoggedIn = true;
                    }
                    else
                    {
                        //输入密码
                        HtmlDocument doc = taxBrowser.Document;
                        // GetElementById returns null when the field is missing, and SetAttribute
                        // on null throws into the outer catch.
                        doc.GetElementById("passwdCut").SetAttribute("value", TOAD_FrameworkInfomation.KakPWD);
                        HtmlElement login_ok = doc.GetElementById("loginButton");
                        // Without a login button nothing is clicked, and the loop below then ends
                        // only on an alert, the timeout or an exception.
                        if (login_ok != null)
                        {
                            login_ok.InvokeMember("Click");
                        }

                        Write("正在处理页面中的密保信息", Common.LogLevel.Info);

                        begin = DateTime.Now;

                        // Because && binds tighter than ||, polling continues while the page is
                        // loading or busy, or while the address contains neither marker.
                        while (taxBrowser.ReadyState != WebBrowserReadyState.Complete || taxBrowser.IsBusy || !taxBrowser.Url.ToString().Contains("https://kdp.tax.sd.cn/hdsecApp/") &&!taxBrowser.Url.ToString().Contains("hdsecMail"))
                        {
                            try
                            {
                                alertText = taxBrowser.AlertText;
                                // Any non-empty alert text counts as a rejected login and ends the
                                // attempt with that text as the error.
                                if (!IsEmpty(alertText))
                                {
                                    Write(alertText, Common.LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                                    // Each failure branch follows the same pattern: VERSION is set
                                    // to "0", CWXX and CheckErrMsg hold the message, and KAKState
                                    // is set to failure.
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.VERSION = 0.ToString();
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.CWXX = alertText;
                                    TOAD_FrameworkInfomation.CheckErrMsg = alertText;
                                    TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
                                    return;
                                }

                                TimeSpan useTime = DateTime.Now.Subtract(begin);
                                // TimeSpan.Minutes is only the minutes component, so this matches
                                // when 2:00 to 2:59 has elapsed. For example, 2 min 10 s gives 2
                                // and times out.
                                if (useTime.Minutes == 2)
                                {
                                    Write("验证超时，请重新验证", Common.LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.VERSION = 0.ToString();
                                    TOAD_FrameworkInfomation.BGD_Up_Expand.CWXX = "验证超时";
                                    TOAD_FrameworkInfomation.CheckErrMsg = "验证超时";
                                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
                                    return;
                                }

                                // Messages are pumped between polls so the browser can run
                                // navigation and script.
                                System.Windows.Forms.Application.DoEvents();
                            }
                            catch (Exception ee)
                            {
                                // Unlike the outer catch, an exception here logs and records
                                // failure but shows no error reporter.
                                Write("验证过程中发生异常,请按F12截图上报", Common.LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                                Logger.Writer.Error(ee.ToString());
                                TOAD_FrameworkInfomation.BGD_Up_Expand.VERSION = 0.ToString();

                                TOAD_FrameworkInfomation.BGD_Up_Expand.CWXX = "本次验证出错!";

                                TOAD_FrameworkInfomation.CheckErrMsg = "本次验证出错!";
                                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
                                return;
                            }
                            
                        }

                        //密保完成
                        sessionCookie = KAKService.getKak(TaxLoginPageUrl);
                        // This is reached only after the address shows one of the markers, with
                        // the cookie captured just before.
                        Write("正在处理页面中的密保信息", Common.LogLevel.Info);
                        TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.成功;
                        isTaxLoggedIn = true;
                    }

                }
            }
            catch (Exception ee)
            {
                Logger.Writer.Error(ee.ToString());
                // The class name comes from the last dot-separated segment of the full type name,
                // so IXTATIX.Client.MainWindow gives MainWindow.
                Logger.Writer.Error(ERR_CodeHandler.GetErrorInfo(IXTATIX.Client.Common.ErrorCode.ER001.ToString(), string.Concat(this.GetType()).Split('.')[this.GetType().ToString().Split('.').Length - 1], ee.ToString()));
                Write("验证过程中发生异常,请按F12截图上报", Common.LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                // Only this outer path both writes the log and opens the error reporter.
                MakeSuggestion.ShowErrorReporter("验证过程中发生异常,请按F12截图上报");
                TOAD_FrameworkInfomation.BGD_Up_Expand.VERSION = 0.ToString();

                TOAD_FrameworkInfomation.BGD_Up_Expand.CWXX = "验证过程中发生异常,请按F12截图上报";
                TOAD_FrameworkInfomation.CheckErrMsg = "验证过程中发生异常,请按F12截图上报";
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.失败;
            }
         
        }
        #endregion 验证外网

        #region 访问税局取值
        /// <summary>
        /// 访问税局取值
        /// </summary>
        private void GetResultFromTax()
        {
            // If taxBrowser or its document is not set up, the resulting exception lands in the
            // catch below.
            try
            {
                // If the seal image element is absent, code_image is null and the next call throws
                // into the catch.
                HtmlElement code_image = taxBrowser.Document.GetElementById("HDSEC_SEAL_PIC");

                code_image.SetAttribute("width", "0");
                code_image.SetAttribute("width", "36");
                // The image element is appended to the end of the body before the page's own
                // seal-check script is invoked.
                taxBrowser.Document.Body.AppendChild(code_image);
                ((mshtml.IHTMLWindow2)taxBrowser.Document.Window.DomWindow).execScript("HDSEC_APP.checkSeal();", "JavaScript");
            }
            catch (Exception ee)
            {
                Write("验证过程中发生异常,请按F12截图上报", Common.LogLevel.Operate, TOAD_FrameworkInfomation.ERR_LEVEL_COLOR);
                Logger.Writer.Error(ee.ToString());

                TOAD_FrameworkInfomation.BGD_Up_Expand.VERSION = 0.ToString();
                TOAD_FrameworkInfomation.BGD_Up_Expand.CWXX = "验证过程中发生异常,请按F12截图上报";
                MakeSuggestion.ShowErrorReporter("验证过程中发生异常,请按F12截图上报");
                // A failure also passes downloadQueue to ClearRows.
                ClearRows(downloadQueue);
            }

        }
        #endregion 访问税局取值
        #region 二级证书验证
        /// <summary>
        /// 二级密码验证
        /// </summary>
        private void KakAuthentication()
        {
            // isTaxLoggedIn is read right after this call, so whether verification counts as passed
            // depends on what cmd_login_new leaves it set to.
            cmd_login_new();
            // The download-notify flag is cleared whatever the outcome.
            IXTATIX.Client.Common.TOAD_FrameworkInfomation.NeedTONotifyRemoteBGDDownload = false;

            // Both branches end by clearing WaitImg, the logging-in state and NavgationAlert and
            // setting the wait state to None, so the UI leaves its waiting state either way.
            if (isTaxLoggedIn)
            {
                ShowInfoMessage("验证成功");
                WaitImg = false;
                SetLoggingIn(false);
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.NavgationAlert = false;
                SetWaitState(WaitState.None);
            }
            else
            {
                // This blocks the calling thread for one second before the failure is reported.
                System.Threading.Thread.Sleep(1000);
                Write("验证过程中发生异常,请按F12截图上报", Common.LogLevel.Info);
                Logger.Writer.Error("服务器上存在数据，正在等待下载。");

                // The null check guards the Login read. A null BGD_Up_Expand or an empty Login
                // falls back to the fixed message.
                if (IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand == null || IsEmpty(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.Login))
                {
                    ShowTip("服务器上存在数据，正在等待下载。");
                }
                else
                {
                    ShowTip(IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.Login);
                }

                // The error reporter is shown on every failed verification.
                MakeSuggestion.ShowErrorReporter("网络异常，请检查网络环境。");
                WaitImg = false;
                SetLoggingIn(false);
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.NavgationAlert = false;
                SetWaitState(WaitState.None);
            }
        }
        #endregion 二级证书验证
    }
}
