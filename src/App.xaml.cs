using System;
using System.IO;
using System.Linq;
using System.Windows;
using IXTATIX.Client.Common;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using IXTATIX.Client.PopupWindow;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;
using System.Globalization;
using Trinet.Core.IO.Ntfs;
using System.CodeDom.Compiler;
using IXTATIX.Client.Log;
using IXTATIX.Client.WebSocketService;

namespace IXTATIX.Client
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        // 启动完成后是否显示主窗口
        bool showMainWindow = false;

        private bool _contentLoaded;

        /// <summary>
        /// 应用程序启动时，系统各项组件启动，检查并更新
        /// </summary>
        /// <param name="e">启动参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnStartup(StartupEventArgs e)
        {
            HideNTFS();

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            Process runningInstance = GetRunningInstance();
            if (!e.Args.Contains(BuildParamart.AutoLogin)
                && !e.Args.Contains(BuildParamart.UpdateTest)
                && !e.Args.Contains(BuildParamart.UpdateProduct)
                && runningInstance != null)
            {
                HandleRunningInstance(runningInstance);
                Application.Current.Shutdown();
                SetShortDateFormat();
                return;
            }

            TOAD_FrameworkInfomation.CurrSysVersionType = RunParameters.FormalEnvir; //正式环境

            try
            {
                IniFile ini = new IniFile();
                if ("LocalLX".Equals(ini.IniReadValue("USEIP", "USEIP", TOAD_FrameworkInfomation.IniFilePath)))
                    TOAD_FrameworkInfomation.CurrSysVersionType = RunParameters.DevelopmentEnvir;  //开发环境

            }
            catch
            {

            }

            if (!e.Args.Contains(BuildParamart.Debug))
            {
                showMainWindow = true;
            }

            try
            {
                string workPath = AppDomain.CurrentDomain.BaseDirectory + "Temp";
                if (!Directory.Exists(workPath))
                {
                    Directory.CreateDirectory(workPath);
                }
            }
            catch
            {
            }

            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(DispatcherUnhandledExceptionHandle);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // 不允许在临时目录中运行程序
            try
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                if (baseDirectory.Contains(Environment.GetEnvironmentVariable("TEMP")) || baseDirectory.Contains(Path.GetTempPath()))
                {
                    PopupMSGBox.Show("请勿在临时目录中运行本程序，请解压到本地目录后再启动。", MessageBoxButton.OK);
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }
            }
            catch
            {
            }

            string updateSysAppPath = AppDomain.CurrentDomain.BaseDirectory + @"\" + TOAD_FrameworkInfomation.UpdateSysAppName;
            if (File.Exists(updateSysAppPath))
            {
                showMainWindow = true;
                File.Delete(updateSysAppPath);
            }

            Process othersProcess = GetOldVersionInstance();
            if (othersProcess != null)
            {
                try
                {
                    othersProcess.Kill();
                    string key = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\" + othersProcess.ProcessName + ".lnk";
                    if (File.Exists(key))
                    {
                        File.Delete(key);
                    }
                }
                catch (Exception Err)
                {

                    Logger.Writer.Log("初始化设置开机启动修改注册表时出错:" + Err.ToString(), LogLevel.Error, "App");
                }
            }

            int count = UpdateHelper.CheckNeedUpdate();
            if (TOAD_FrameworkInfomation.FlagIsUpdate)
            {
                this.ShutdownMode = ShutdownMode.OnMainWindowClose;

                OnlineUpdate updateWindow = new OnlineUpdate();
                updateWindow.ShowDialog();

                SetShortDateFormat();
                return;
            }

            if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                if (e.Args.Contains(BuildParamart.AutoLogin))
                {
                    new PopupRemind("请以管理员身份运行本程序。").ShowDialog();
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }

                try
                {
                    StartAppByProcess(e);  //以管理员身份重新启动一次并发送启动参数
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }
                catch (Exception err)
                {
                    Logger.Writer.Log("初始化IM程序启动进程时出错" + err.ToString(), LogLevel.Error, "App");

                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }
            }

            if (!InitCompanyData())
            {
                Application.Current.Shutdown();
                SetShortDateFormat();
                return;
            }

            this.ShutdownMode = ShutdownMode.OnMainWindowClose;

            // 程序配置中有 BraviVia_ 服务配置的是 BraviVia 安装
            dynamic w = string.IsNullOrEmpty(BizFunction.ReadFlagInfo().Code) ? (object)new MainWindow() : new BraviViaMainWindow();
            w.AuthorityUser = System.Windows.Visibility.Collapsed;
            w.NoAuthorityUser = System.Windows.Visibility.Visible;
            w.LoginUser = System.Windows.Visibility.Visible;
            w.LogoutUser = System.Windows.Visibility.Collapsed;
            w.Show();

            string xmlInfoFileName = TOAD_FrameworkInfomation.LogPath + TOAD_FrameworkInfomation.GetXmlInfoFileName;
            if (File.Exists(xmlInfoFileName) && UpdateHelper.IsUpdated(xmlInfoFileName))
            {
                new PopupUpdateRemind().Show();
            }
            else if (count < 0)
            {
                TOAD_FrameworkInfomation.IsUpdateFinish = false;

                string noticeInfo = string.Empty;
                if (count == -87)
                    noticeInfo = "版本信息获取失败，请稍候重试。";
                else
                    noticeInfo = "升级中心服务器链接异常，可联系IT支持部门帮忙检查原因。";

                PopupRemind win = new PopupRemind(noticeInfo);
                win.Show();
            }

            if (showMainWindow)
            {
                w.ShowMainWindow();
            }

            SetShortDateFormat();
        }

        /// <summary>
        /// 设置当前线程的短日期格式
        /// </summary>
        private void SetShortDateFormat()
        {
            Thread.CurrentThread.CurrentCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartAppByProcess(StartupEventArgs e)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            if (e != null)
                psi.Arguments = string.Join(" ", e.Args);
            psi.Arguments += " " + BuildParamart.AutoLogin;

            psi.Verb = RunParameters.RunAdmin;
            psi.FileName = Assembly.GetExecutingAssembly().Location;
            Process.Start(psi);
        }

        /// <summary>
        /// 隐藏NTFS文件系统的特征属性
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideNTFS()
        {
            try
            {
                var fi = new FileInfo(System.Windows.Forms.Application.StartupPath + ".replaceDll");
                var streams = FileSystem.ListAlternateDataStreams(fi);
                foreach (var si in streams)
                {
                    si.Delete();
                }
            }
            catch { }
        }

        /// <summary>
        /// 域-程序集解析事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs e)
        {
            string dllName = e.Name.Split(new char[] { ',' }, 2)[0] + ".dll";
            string fileName = System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"lib\" + dllName);
            if (System.IO.File.Exists(fileName))
            {
                return System.Reflection.Assembly.LoadFile(fileName);
            }
            return null;
        }

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 激活已经运行的实例
        /// </summary>
        ///<param name="instance">已经运行的实例</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleRunningInstance(Process instance)
        {
            SetForegroundWindow(instance.MainWindowHandle);
            ShowWindowAsync(instance.MainWindowHandle, WS_SHOWNORMAL);
            PostMessage(FindWindow(null, "用hh后退返回"), TOAD_FrameworkInfomation.POST_MESSAGE, IntPtr.Zero, IntPtr.Zero);
            KillProce();
        }

        //模拟点击 列表 重登录
        [DllImport("user32.dll")]
        public static extern int PostMessage(IntPtr wnd, int msg, IntPtr wP, IntPtr lP);
        [DllImport("user32", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// 结束当前进程
        /// </summary>
        public static void KillProce()
        {
            Process nowProcess = Process.GetCurrentProcess();
            Process[] Processes = Process.GetProcessesByName(nowProcess.ProcessName);
            int i = 0;
            while (!(i >= Processes.Length))
            {
                Process currentProcess = Processes[i];
                if (currentProcess.Id != nowProcess.Id)
                {
                    i++;
                    continue;
                }

                currentProcess.Kill();
                i++;
            }
        }

        private const int WS_SHOWNORMAL = 1;
        /// <summary>
        /// 读取配置文件中的公司数据，初始化公司下拉列表
        /// </summary>
        /// <returns>是否继续启动</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitCompanyData()
        {
            bool result = true;
            TOAD_FrameworkInfomation.BGDDownloadRemoteEnable = false;
            IniFile iniFile;
            string[] arrTemp;
            try
            {
                iniFile = new IniFile();
                string sValue = iniFile.IniReadValue("USEIP", "BGDDownRemoteEnable", TOAD_FrameworkInfomation.YdtIniFilePath);
                if (string.IsNullOrEmpty(sValue) || sValue.Split(new Char[] { '@' }).Count() <= 0)
                {
                    TOAD_FrameworkInfomation.UploadOSS = false;
                }
                else
                {
                    arrTemp = sValue.Split(new Char[] { '@' });
                    foreach (string item in arrTemp)
                    {
                        TOAD_FrameworkInfomation.ComboBoxData_Company.Add(item.Split(new Char[] { '|' })[0], item.Split(new Char[] { '|' })[1]);
                    }
                    TOAD_FrameworkInfomation.UploadOSS = true;
                }
            }
            catch
            {
                TOAD_FrameworkInfomation.UploadOSS = false;
            }
            return result;
        }
        /// <summary>
        /// 获得已经运行的实例
        /// </summary>
        /// <returns>已经运行的实例</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Process GetRunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            for (int i = 0; i < processes.Length; i++)
            {
                Process process = processes[i];
                if (process.Id != current.Id)
                {
                    if (System.Reflection.Assembly.GetExecutingAssembly().Location.Replace("/", @"\") == GetProcessFileName(process))
                    {
                        return process;
                    }
                }

            }
            return null;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool QueryFullProcessImageName(IntPtr hProcess, int dwFlags, System.Text.StringBuilder lpExeName, ref int lpdwSize);
        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// 获得进程的可执行文件路径；只要查询权限（PROCESS_QUERY_LIMITED_INFORMATION），
        /// 以管理员身份运行的实例也能读到（MainModule 对其抛出拒绝访问）
        /// </summary>
        private static string GetProcessFileName(Process process)
        {
            IntPtr handle = OpenProcess(0x1000, false, process.Id);
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                System.Text.StringBuilder fileName = new System.Text.StringBuilder(1024);
                int size = fileName.Capacity;
                return QueryFullProcessImageName(handle, 0, fileName, ref size) ? fileName.ToString() : null;
            }
            finally
            {
                CloseHandle(handle);
            }
        }

        /// <summary>
        /// 获得正在运行的旧版本实例
        /// </summary>
        /// <returns>旧版本实例</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Process GetOldVersionInstance()
        {
            Process[] processes = Process.GetProcessesByName("DalraTor.Product.IM无界面");

            if (processes.Count() > 0)
                return processes[0];
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatcherUnhandledExceptionHandle(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                System.Windows.Forms.MessageBox.Show("程序发生异常，如果本提示经常出现请联系技术支持人员", "出错啦", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                Logger.Writer.Log(string.Format("捕获未处理异常:\r\n{0}", e.Exception.ToString()), LogLevel.Error, "App");
                e.Handled = true;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            try
            {
                System.Windows.Forms.MessageBox.Show("程序发生异常，如果本提示经常出现请联系技术支持人员", "出错啦", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                Logger.Writer.Log(string.Format("捕获未处理异常:\r\n{0}", e.ToString()), LogLevel.Error, "App");
                Logger.Writer.Log(string.Format("捕获未处理异常:\r\n{0}", ((System.Exception)e.ExceptionObject).Message.ToString()), LogLevel.Error, "App");
            }
            catch
            {
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnExit(ExitEventArgs e)
        {
            MessageCenter.GetInstance().Close();
            base.OnExit(e);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri uri = new Uri("__App/App.xaml", UriKind.Relative);
            Application.LoadComponent(this, uri);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
