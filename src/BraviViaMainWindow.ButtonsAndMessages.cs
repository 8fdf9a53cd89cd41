/*
 * Handles the main window's account, help and feedback buttons, the task grid's double-click and
 * notifications pushed by the server. Both a double-clicked grid row and a pushed message carry an
 * SVMsgInfo whose MsgId string is parsed into the MsgId enum, and the parsed value picks which
 * dialog, query or refresh runs. A refresh hands ServiceHelper.GetWebSocketService this window on
 * a background task and does not wait for it. Login and logout read and write the shared
 * ConfigurationInfo.CfgEntity, and the window's own ConfigInfo copy is reassigned from it after a
 * login dialog closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using IXTATIX.Client.Log;
using IXTATIX.Client.PopupWindow;
using IXTATIX.Client.WebSocketService;
using System.Collections.Concurrent;

namespace IXTATIX.Client
{
    /// <summary>
    /// Interaction logic for BraviViaMainWindow.xaml
    /// </summary>
    public partial class BraviViaMainWindow : MetroWindow, INotifyPropertyChanged
    {
        #region 公用函数
        /// <summary>
        /// Picks the login dialog from TOAD_FrameworkInfomation.Serial_bravivia_flag. Neither
        /// branch checks the dialog result, so the follow-up steps run even when the user just
        /// closes the dialog. Any exception is logged and swallowed.
        /// </summary>
        private void btnLogin_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (TOAD_FrameworkInfomation.Serial_bravivia_flag == true)
                {
                    var xlogin = new UserInfo.BraviViaUserLogin(visible: Visibility.Visible, false);

                    xlogin.UpdateWindow = false;
                    xlogin.Owner = this;

                    xlogin.ShowDialog();

                    // ConfigInfo is reloaded from the shared entity after the dialog closes, so
                    // StartBGDService, skipLogin and InitTask(false) work from whatever the dialog
                    // left there.
                    ConfigInfo = ConfigurationInfo.CfgEntity;

                    StartBGDService();
                    skipLogin();
                    InitTask(false);

                    e.Handled = true;
                }
                else
                {
                    // The second login dialog gets the window's current authority visibility,
                    // count and end date, and does not reload ConfigInfo afterwards.
                    var userLogin = new UserInfo.UserLogin(AuthorityUser);

                    userLogin.NoAuthorityUser = Visibility.Collapsed;
                    userLogin.AuthorityUser = Visibility.Visible;
                    userLogin.UpdateWindow = false;
                    userLogin.CurrentUserData = "CurrentUser";
                    userLogin.ConfigInfo = ConfigInfo;
                    userLogin.AuthorityCount = AuthorityCount;
                    userLogin.AuthorityEndDate = AuthorityEndDate;
                    userLogin.UpdateWindow = false;
                    userLogin.Owner = this;
                    userLogin.ShowDialog();

                    e.Handled = true;
                }
               
            }
            catch (Exception ex) { Logger.Writer.Error(ex.ToString()); }
        }

        private void btnOnlineService_Click(object sender, RoutedEventArgs e)
        {
            OnlineService onlineService = new OnlineService();
            onlineService.Owner = this;
            onlineService.ShowDialog();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the address through the shell, so the system's default handler shows it.
            Process.Start("https://help.example/");
        }
             
        private void btnOnlineCustomer_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OnlineCustomerService();

            dlg.ShowDialog();
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        private void Logout()
        {
            try
            {
                LoginUser = Visibility.Collapsed;

                LogoutUser = Visibility.Visible;

                AuthorityUser = Visibility.Collapsed;

                NoAuthorityUser = Visibility.Visible;

                // Every credential and licence field is blanked, including the password kept in
                // TOAD_FrameworkInfomation.KakPWD.
                ConfigInfo.UserName = string.Empty;
                ConfigInfo.password = string.Empty;
                ConfigInfo.userId = string.Empty;
                ConfigInfo.realName = string.Empty;
                ConfigInfo.companyName = string.Empty;
                ConfigInfo.taxpayerId = string.Empty;
                ConfigInfo.token = string.Empty;
                ConfigInfo.serialNo = string.Empty;
                ConfigInfo.EndDate = string.Empty;
                ConfigInfo.authCount = string.Empty;
                TOAD_FrameworkInfomation.KakPWD = string.Empty;

                // SaveConfiguration takes no argument, so the emptied ConfigInfo goes into the
                // shared CfgEntity first and the shared entity holds the blanked fields when it is
                // saved.
                ConfigurationInfo.CfgEntity = ConfigInfo;//赋值不要丢！
                ConfigurationInfo.SaveConfiguration();

                LoginUser = Visibility.Visible;

                LogoutUser = Visibility.Collapsed;

                // Setting IsChecked from code does not raise the WPF Click event, so the handler
                // is called by hand with null arguments to run its switch-off logic.
                if (ckbAutoDown.IsChecked == true)
                {
                    ckbAutoDown.IsChecked = false;
                    ckbAutoDown_Click(null, null);
                }

                LogDetailData = new ObservableCollection<DisPlayLogData>();
                LogData = Logger.Writer.ReadLog();

                // When LogData is null or empty, a placeholder entry is added to the log list
                // that was just reloaded.
                if (LogData == null || LogData.Count == 0)
                {
                    LogData.Add(new DisPlayLogData() { DisPlayInfo = "Has new log data" });
                }

                // Polls every 5000 ms and blocks the calling thread until
                // ServiceHelper.IsTaskRunning reports false, so the restart never cuts off a
                // running task.
                while (ServiceHelper.IsTaskRunning())
                {
                    Thread.Sleep(5000);
                }

                // Hiding the tray icon before exiting keeps it from being left behind in the
                // notification area.
                _notifyIcon.Visible = false;

                //需要重新启动程序
                var startInfo = new ProcessStartInfo();
                // The executable is started from the application base directory, not the current
                // directory, so the restart works whatever directory the process was launched
                // from.
                startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                startInfo.FileName = "BraviViaClientTools.exe";
                Process.Start(startInfo);
                
                Environment.Exit(0);
            }
            catch (Exception ex) { Logger.Writer.Error(ex.ToString()); }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The returned task is discarded, so the click returns at once and this handler does
            // not see errors inside the refresh.
            getWebSocketResult();
        }

        /// <summary>
        /// Runs ServiceHelper.GetWebSocketService(this) on a thread-pool task. The result is always
        /// true once the call returns, so it only marks completion.
        /// </summary>
        private Task<bool> getWebSocketResult()
        {
            return Task.Factory.StartNew(() =>
            {
                ServiceHelper.GetWebSocketService(this);
                return true;
            });
        }

        private void dgMainGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only clicks that land inside a DataGridRow count; clicks on headers or empty
                // grid space return without acting.
                if (MahApps.Metro.Controls.TreeHelper.TryFindParent<DataGridRow>(e.OriginalSource as FrameworkElement) == null)
                {
                    return;
                }

                var task = ((System.Windows.Controls.DataGrid)sender).SelectedItem as GTaskEntity;

                if (task == null)
                {
                    return;
                }

                // A null StartFunction is handled inside dealGMessage, which then does nothing.
                dealGMessage(task.StartFunction);

                // After the row's message is handled the grid is refreshed, except for XTSV1001,
                // XTSV1002 and XTSV1003, whose handling may restart the BGD service instead.
                if (task.StartFunction != null
                        && task.StartFunction.MsgId != MsgId.XTSV1001.ToString()
                        && task.StartFunction.MsgId != MsgId.XTSV1002.ToString()
                        && task.StartFunction.MsgId != MsgId.XTSV1003.ToString())
                {
                    btnRefresh_Click(null, null);
                }

                e.Handled = true;
            }
            catch (Exception ex) { Logger.Writer.Error(ex.ToString()); }
        }

        /// <summary>
        /// Opens the dialog that fits one message's MsgId. A null item or a MsgId string that does
        /// not parse to the enum does nothing, and exceptions are logged.
        /// </summary>
        private void dealGMessage(SVMsgInfo item)
        {
            try
            {
                if (item != null)
                {
                    if (Enum.TryParse<MsgId>(item.MsgId, out var msgId))
                    {
                        switch (msgId)
                        {
                            case MsgId.XTSV1004:
                            case MsgId.XTJL1007:
                                {
                                    // Queries all notify messages (empty type filter) and only
                                    // opens the signing popup if the server still lists a message
                                    // with the same BusinessId whose MsgId is XTSV1004 or
                                    // XTJL1007. A non-200 code shows the code and stops.
                                    var notifyMsg = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, string.Empty, "BraviViaMainWindow");

                                    if (notifyMsg.Code != 200)
                                    {
                                        System.Windows.MessageBox.Show($":{notifyMsg.Code}");
                                        return;
                                    }

                                    var isFind = false;

                                    foreach (var msg in notifyMsg.SVMsgInfo)
                                    {
                                        if (msg.BusinessId != item.BusinessId)
                                        {
                                            continue;
                                        }

                                        if (msg.MsgId == MsgId.XTSV1004.ToString())
                                        {
                                            isFind = true;
                                            break;
                                        }

                                        if (msg.MsgId == MsgId.XTJL1007.ToString())
                                        {
                                            isFind = true;
                                            break;
                                        }
                                    }

                                    if (isFind == false)
                                    {
                                        System.Windows.MessageBox.Show($"，！");
                                        return;
                                    }


                                    var confirmSignViewModel = new BraviViaConfirmSignViewModel(WriteLog, item);
                                    var confirmSignView = new PopupMsgView();
                                    confirmSignView.DataContext = confirmSignViewModel;
                                    confirmSignView.ShowDialog();
                                }
                                break;

                            case MsgId.XTTS1001:
                                {
                                    // The receipt dialog gets no Owner, unlike most other dialogs
                                    // here.
                                    var exportReceipt = new UserInfo.BraviViaExportReceipt(item);
                                    exportReceipt.ShowDialog();
                                }
                                break;

                            case MsgId.XTSV2001:
                                {
                                    // The query is filtered to XTSV2001. Code 100 and any other
                                    // non-200 code show different messages; only 200 opens the
                                    // popup.
                                    var notifyMsg = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, MsgId.XTSV2001.ToString(), "BraviViaMainWindow");

                                    if (notifyMsg.Code == 100)
                                    {
                                        System.Windows.MessageBox.Show($"，！");
                                        return;
                                    }
                                    else if (notifyMsg.Code != 200)
                                    {
                                        System.Windows.MessageBox.Show($":{notifyMsg.Code}");
                                        return;
                                    }

                                    var confirmSBViewModel = new BraviViaConfirmSBViewModel(WriteLog, item);
                                    var confirmSBView = new PopupMsgView();
                                    confirmSBView.DataContext = confirmSBViewModel;
                                    confirmSBView.ShowDialog();
                                }
                                break;

                            case MsgId.XTSV1003:
                            case MsgId.XTSV1001:
                            case MsgId.XTSV1002:
                                {
                                    var confirmDialogViewModel = new BraviViaConfirmDownloadBGDViewModel(WriteLog, item);
                                    var msgView = new PopupMsgView();
                                    msgView.DataContext = confirmDialogViewModel;
                                    // ShowDialog returns a nullable bool, and the follow-up runs
                                    // only when it is true, not when it is false or null.
                                    var ret = msgView.ShowDialog();
                                    if (ret != null && (bool)ret)
                                    {
                                        // Automatic download is switched off, the BGD service is
                                        // started and the upload timer's interval is set to 1000.
                                        TOAD_FrameworkInfomation.BGD_Download_Auto = false;
                                        StartBGDService();
                                        TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = 1000;
                                    }
                                }
                                break;

                            default:
                                {
                                    // Any parsed MsgId not named above gets the generic
                                    // confirmation popup.
                                    var confirmYSBViewModel = new BraviViaConfirmYSBViewModel(WriteLog, item);
                                    var confirmYSBView = new PopupMsgView();

                                    confirmYSBView.DataContext = confirmYSBViewModel;
                                    confirmYSBView.ShowDialog();
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.Writer.Error(ex.ToString()); }

           
        }
        
        /// <summary>
        /// Runs the same steps as the first login branch, but sets PwdExpired to 2 first. It has no
        /// try/catch, so exceptions go to the caller.
        /// </summary>
        private void btnSBXZGL_Click(object sender, RoutedEventArgs e)
        {
            var xlogin = new UserInfo.BraviViaUserLogin(visible: Visibility.Visible, false);
            xlogin.UpdateWindow = false;
            xlogin.Owner = this;
            xlogin.PwdExpired = 2;
            xlogin.ShowDialog();

            ConfigInfo = ConfigurationInfo.CfgEntity;

            StartBGDService();
            skipLogin();
            InitTask(false);
        }

        private void btnMakeSuggestion_Click(object sender, RoutedEventArgs e) 
        {
            try
            {

                #region

                MakeSuggestion makeSuggestion = new MakeSuggestion();

                makeSuggestion.UpdateWindow = false;
                makeSuggestion.Owner = this;
                makeSuggestion.ShowDialog();

                e.Handled = true;

                #endregion


            }
            catch (Exception ex) { Logger.Writer.Error(ex.ToString()); }
        }
        #endregion

        /// <summary>
        /// 说明：接受服务器推送来的消息
        /// </summary>
        /// <param name="message"></param>
        public void OnMessage(NotificationMessage message)
        {
            try
            {
                // 服务器端一次性推送消息可能是多条
                foreach (var item in message.Messages)
                {
                    // Items for any user other than the one in the shared configuration are
                    // skipped. After a logout the stored name is empty, so only items with an
                    // empty UserName would match.
                    if (item.UserName != ConfigurationInfo.CfgEntity.UserName)
                    {
                        continue;
                    }


                    var msgId = MsgId.None;

                    // Items whose MsgId does not parse to the enum are dropped silently.
                    if (Enum.TryParse<MsgId>(item.MsgId, out msgId))
                    {
                        switch (msgId)
                        {
                            case MsgId.XTSV1001:
                            case MsgId.XTSV1002:
                            case MsgId.XTSV1003:
                            case MsgId.XTTS1001:
                            case MsgId.XTJL1003:
                            case MsgId.XTSV1004:
                            case MsgId.XTJL1004:
                            case MsgId.XTJL1005:
                            case MsgId.XTJL1006:
                            case MsgId.XTJL1007:
                            case MsgId.XTSV2001:
                            case MsgId.XTJL2001:
                            case MsgId.XTJL2002:
                            case MsgId.XTSV3001:
                            case MsgId.JALDAZA1002:
                            case MsgId.JALDAZA1003:
                            case MsgId.APP1002:
                            case MsgId.APP2001:
                            case MsgId.APP2002:
                            case MsgId.JALDAZA2002:
                            // Because default shares this branch, every parsed id except XTTS1004
                            // ends up here. Each such item starts its own background refresh and
                            // then sends the keep-alive reply, so a batch of three items starts
                            // three refreshes.
                            default:
                                getWebSocketResult();
                                ServiceHelper.WebSocketKeepAliveCallBackMsg(item);
                                break;

                            case MsgId.XTTS1004:    // 资源文件更新。
                                {
                                    // Instead of refreshing, XTTS1004 queries the server for that
                                    // message type and shows the result together with the item's
                                    // BusinessId.
                                    var postRes = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, MsgId.XTTS1004.ToString(), "BraviViaMainWindow");
                                    ShowNotifyMsg(postRes, item.BusinessId);
                                }
                                break;
                        }
                    }

                }
            }
            catch (Exception ex) { Logger.Writer.Error(ex.ToString()); }
        }
    }
}
