/*
 * Starts the main window minimized, off the taskbar and hidden, then reads this window's section
 * of the application config file. If the Code, KakPWD or QYLX value is empty, it logs the problem,
 * shows a message box and turns off RemoteOperating; no timer is started and the window stays
 * hidden. If all three are set, it queues a show-or-hide decision and starts a one-second timer.
 * The timer refreshes the date text, hides the window once after the configured minutes and
 * recreates the session folder. It also queues an update check that shows or hides the update
 * banner, whose buttons are handled by the event methods below.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IXTATIX.Client.PopupWindow;
using IXTATIX.Client.Service;
using System.IO;
using System.Windows.Threading;
using System.Web.Script.Serialization;
using System.ComponentModel;
using MahApps.Metro.Controls;
using mshtml;

namespace IXTATIX.Client
{
    /// <summary>
    /// BraviViaMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BraviViaMainWindow : MetroWindow, INotifyPropertyChanged
    {
        private void InitWindow()
        {
            // Minimizing and leaving the taskbar first keeps the window from appearing before the
            // queued show-or-hide decision runs.
            this.WindowState = WindowState.Minimized;
            this.ShowInTaskbar = false;
            this.Activate();
            this.ForegroundTextBlock.Foreground = Brushes.Black;
            try
            {
                // 获取配置文件路径
                string configPath = Application.Current.MainWindow.GetType().Assembly.Location + ".config";
                // 获取配置文件中服务配置节点
                var item = CommonUtil.GetSWFWConfigInfo("BraviVia_", configPath);
                // Any one of the three values being empty sends startup down the error branch.
                if (string.IsNullOrEmpty(item.Code) || string.IsNullOrEmpty(item.KakPWD) || string.IsNullOrEmpty(item.QYLX))
                {
                    IXTATIX.Client.Log.Logger.Writer.Error("代码：" + item.Code);
                    IXTATIX.Client.Log.Logger.Writer.Error("请检查配置项的值！");
                    // 窗口尚未显示，不能作为提示框的 Owner
                    PopupMSGBox.Show("请检查配置项的值！", MessageBoxButton.OK);
                    TOAD_FrameworkInfomation.RemoteOperating = false;
                }
                else
                {
                    // 判断当前时间是否在配置文件配置的运行时间范围内
                    DateTime nowTime = DateTime.Now;
                    // 运行时间到后只隐藏一次，之后用户仍可从托盘还原窗口
                    bool startTimeHidden = false;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // For example, ServiceStartTime 3 shows the window normally, while 10
                        // keeps it hidden. In both cases the timer still hides it once the limit
                        // passes.
                        if (item.ServiceStartTime < 5)
                        {
                            this.WindowState = WindowState.Normal;
                            this.ShowInTaskbar = true;
                        }
                        else
                        {
                            this.Hide();
                        }
                    }));
                    this.HGDM = item.HGDM;
                    IXTATIX.Client.Log.Logger.Writer.Error("代码：" + item.Code);
                    IXTATIX.Client.Log.Logger.Writer.Error("千寻：" + item.QYLX);
                    IXTATIX.Client.Log.Logger.Writer.Error("服务启动时间：" + item.ServiceStartTime.ToString() + "分钟");
                    // 1秒定时
                    timer.Interval = 1000;//1000毫秒
                    // 绑定定时器事件
                    timer.Elapsed += (obj, args) =>
                    {
                        // System.Timers.Timer raises Elapsed on a pool thread, so all window
                        // access goes through the Dispatcher. The limit is measured from when the
                        // window was constructed. For example, with ServiceStartTime 3 and
                        // construction at 10:00:00, the first tick after 10:03:00 queues one Hide.
                        if (!startTimeHidden && nowTime.AddMinutes(item.ServiceStartTime) < DateTime.Now)
                        {
                            // The flag is set before the Hide is queued, so later ticks see it and
                            // never queue another Hide. The user can then restore the window
                            // freely.
                            startTimeHidden = true;
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Hide();
                            }));
                        }
                        // This runs on every tick, so the date text is rebuilt once a second
                        // through the Dispatcher.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DateTimeTextBlock.Text = string.Format("{0}年{1}月{2}号，{3}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, CommonUtil.ConvertDateToChinese(DateTime.Now));
                        }));
                        
                        // This check runs on the timer's pool thread every second, so the session
                        // folder is recreated within a second if it is deleted.
                        if (!Directory.Exists(Class.SessionExpand.sessionFilePath))
                        {
                            Directory.CreateDirectory(Class.SessionExpand.sessionFilePath);
                        }
                    };
                    // The timer is static. Every call to InitWindow adds one more Elapsed handler
                    // to the same shared timer.
                    timer.Start();
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ForegroundTextBlock.Foreground = Brushes.Black;
                        // CheckNeedUpdate returns 0 when the check ran (FlagIsUpdate then tells whether a
                        // newer version exists) and a negative code when it failed.
                        UpdateType updateResult = UpdateHelper.CheckNeedUpdate() != 0 ? UpdateType.Error : (TOAD_FrameworkInfomation.FlagIsUpdate ? UpdateType.NeedUpdate : UpdateType.NoUpdate);
                        // The banner and its cancel button appear for both Error and NeedUpdate,
                        // and only the banner text differs.
                        switch (updateResult)
                        {
                            case UpdateType.NoUpdate:
                                this.HasUpdate.Visibility = Visibility.Hidden;
                                this.CancelUpdateButton.Visibility = Visibility.Hidden;
                                break;
                            case UpdateType.Error:
                                this.HasUpdate.Visibility = Visibility.Visible;
                                this.CancelUpdateButton.Visibility = Visibility.Visible;
                                this.HasUpdate.Text = string.Format("检查更新过程中出现异常！");
                                break;
                            case UpdateType.NeedUpdate:
                                this.HasUpdate.Visibility = Visibility.Visible;
                                this.CancelUpdateButton.Visibility = Visibility.Visible;
                                this.HasUpdate.Text = "系统检测到有新版本可以更新，是否现在更新？";
                                break;
                        }
                    }));
                }
                // This runs before any of the actions queued with BeginInvoke above. The first of
                // them, the show-or-hide decision, can therefore still show the window again after
                // this Hide.
                this.Hide();
            }
            catch (Exception ex)
            {
                // This runs only for exceptions thrown synchronously in InitWindow. Exceptions
                // from the timer handler or from queued Dispatcher actions happen later and are
                // not caught here. The window keeps whatever state was already set, which may be
                // minimized and off the taskbar.
                Logger.Writer.Error("代码：" + System.Web.HttpUtility.UrlEncode(CommonUtil.ToSering<SWFW_Constance>(BizFunction.ReadFlagInfo())));
                Logger.Writer.Error("捕获未处理的异常：" + ex.Message);
                Logger.Writer.Error(ex.StackTrace);
            }
        }

        #region 成员变量  
        /// <summary>
        /// One timer is shared by every instance of this window class.
        /// </summary>
        static System.Timers.Timer timer = new System.Timers.Timer();
        #endregion

        #region 事件
        /// <summary>
        /// 日志内容变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // 显示最新一行日志
            if (LogList != null && LogList.Count > 0)
            {
                // The count check avoids calling Last on an empty list, which would throw.
                this.ForegroundTextBlock.Text = LogList.Last().DisPlayInfo;
            }
        }

        /// <summary>
        /// 鼠标左键按下移动窗体（自定义标题栏）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is down, which this
            // MouseLeftButtonDown handler ensures.
            this.DragMove();
        }

        /// <summary>
        /// 最小化按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing hides the window instead of changing WindowState, so it leaves the
            // taskbar as well.
            this.Hide();
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing also only hides the window. The window object and the static timer keep
            // running.
            this.Hide();
        }

        /// <summary>
        /// 取消更新按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // This only hides the banner. Nothing records the choice, so nothing here decides
            // whether the banner appears again.
            this.HasUpdate.Visibility = Visibility.Hidden;
            this.CancelUpdateButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 升级按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo();
            // 获取程序所在路径
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The folder is taken up to the last backslash of the executing assembly's path, so
            // CopyPatch.exe must sit beside this program.
            proc.FileName = path.Substring(0, path.LastIndexOf("\\")) + @"\CopyPatch.exe";
            proc.Arguments = "CopyPatch";
            System.Diagnostics.Process.Start(proc);
            System.GC.Collect();
        }
        #endregion

    }
}
