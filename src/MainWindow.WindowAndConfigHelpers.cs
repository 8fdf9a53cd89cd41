/*
 * Static one-line forwarders that the rest of MainWindow calls instead of reaching WPF, the
 * WinForms tray icon, WSH shortcuts, processes, timers and configuration directly. Each method
 * passes its arguments to a single property, call or operator and returns the result unchanged, so
 * nulls, exceptions and threading rules are those of the wrapped API. The methods keep no state of
 * their own. The only shared state they reach is static, such as ConfigurationInfo.HGDM and
 * TOAD_FrameworkInfomation.RemoteOperating, and every caller in the process sees it alike. Some
 * calls must run in order: handle, then source, then hook, and all shortcut setters before
 * SaveShortcut.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IWshRuntimeLibrary;
using IXTATIX.Client.PopupWindow;
using IXTATIX.Client.Service;
namespace IXTATIX.Client
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : MetroWindow, INotifyPropertyChanged
	{
		#region 窗口句柄
		/// <summary>
		/// Returns IntPtr.Zero until the window's Win32 source exists, for example before
		/// SourceInitialized, so the later steps get nothing usable if called too early.
		/// </summary>
		internal static IntPtr GetWindowHandle(WindowInteropHelper helper)
		{
			return helper.Handle;
		}

		/// <summary>
		/// HwndSource.FromHwnd yields null for a zero handle or for one not owned by a WPF
		/// HwndSource, so check the result before AddWindowHook.
		/// </summary>
		internal static HwndSource GetHwndSource(IntPtr handle)
		{
			return HwndSource.FromHwnd(handle);
		}

		/// <summary>
		/// The hook then sees every Win32 message of that window on its UI thread; adding the same
		/// hook twice runs it twice.
		/// </summary>
		internal static void AddWindowHook(HwndSource source, HwndSourceHook hook)
		{
			source.AddHook(hook);
		}
		#endregion

		#region 配置
		/// <summary>
		/// Reads a static value, so the result reflects whatever was last assigned anywhere in the
		/// process.
		/// </summary>
		internal static string GetConfiguredHGDM()
		{
			return ConfigurationInfo.HGDM;
		}

		internal static string GetKakPassword(ConfigEntity config)
		{
			return config.KakPWD;
		}

		/// <summary>
		/// Writes into the given ConfigEntity only; nothing here persists it.
		/// </summary>
		internal static void SetKakPassword(ConfigEntity config, string value)
		{
			config.KakPWD = value;
		}

		internal static int GetDaysIndex(ConfigEntity config)
		{
			return config.DaysIndex;
		}

		internal static void SetAutoDown(ConfigEntity config, bool value)
		{
			config.AutoDown = value;
		}

		internal static bool GetAutoDown(ConfigEntity config)
		{
			return config.AutoDown;
		}

		/// <summary>
		/// Forwards to BizFunction unchanged; the encoding and the handling of null are those of
		/// that method.
		/// </summary>
		internal static string EncodeBase64(string value)
		{
			return BizFunction.EncodeBase64(value);
		}

		internal static string DecodeBase64(string value)
		{
			return BizFunction.DecodeBase64(value);
		}

		/// <summary>
		/// The value goes between key and path, unlike ReadIniValue, where path follows key
		/// directly.
		/// </summary>
		internal static void WriteIniValue(IniFile ini, string section, string key, string value, string path)
		{
			ini.IniWriteValue(section, key, value, path);
		}

		internal static string ReadIniValue(IniFile ini, string section, string key, string path)
		{
			return ini.IniReadValue(section, key, path);
		}

		internal static bool GetRemoteOperating()
		{
			return TOAD_FrameworkInfomation.RemoteOperating;
		}

		/// <summary>
		/// Process-wide flag: setting it here changes what GetRemoteOperating returns for every
		/// caller.
		/// </summary>
		internal static void SetRemoteOperating(bool value)
		{
			TOAD_FrameworkInfomation.RemoteOperating = value;
		}

		/// <summary>
		/// The meaning of the returned integer is defined by UpdateHelper, not here.
		/// </summary>
		internal static int CheckNeedUpdate()
		{
			return UpdateHelper.CheckNeedUpdate();
		}
		#endregion

		#region 字符串
		/// <summary>
		/// Whitespace counts as content: " " gives false, while null and "" give true.
		/// </summary>
		internal static bool IsEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// string.Concat treats null as empty, so ConcatTwo(null, "a") returns "a" rather than
		/// throwing.
		/// </summary>
		internal static string ConcatTwo(string first, string second)
		{
			return string.Concat(first, second);
		}

		internal static string ConcatFour(string first, string second, string third, string fourth)
		{
			return string.Concat(first, second, third, fourth);
		}

		/// <summary>
		/// Two nulls compare equal; null against "" does not.
		/// </summary>
		internal static bool StringEquals(string first, string second, StringComparison comparison)
		{
			return string.Equals(first, second, comparison);
		}

		/// <summary>
		/// Throws NullReferenceException on null, unlike IsEmpty; GetTextLength behaves the same
		/// way.
		/// </summary>
		internal static string TrimText(string value)
		{
			return value.Trim();
		}

		internal static int GetTextLength(string value)
		{
			return value.Length;
		}

		/// <summary>
		/// Placeholders beyond {1} throw FormatException; FormatText("{0}-{1}", 3, "x") yields
		/// "3-x".
		/// </summary>
		internal static string FormatText(string format, object arg0, object arg1)
		{
			return string.Format(format, arg0, arg1);
		}
		#endregion

		#region 画刷与调度
		/// <summary>
		/// Brushes.White is a shared frozen brush, so modifying the returned object throws instead
		/// of changing it.
		/// </summary>
		internal static Brush GetWhiteBrush()
		{
			return Brushes.White;
		}

		internal static Brush GetBlackBrush()
		{
			return Brushes.Black;
		}

		/// <summary>
		/// Identical to GetObjectDispatcher; both return the dispatcher of the thread that created
		/// target.
		/// </summary>
		internal static Dispatcher GetDispatcher(DispatcherObject target)
		{
			return target.Dispatcher;
		}

		/// <summary>
		/// Blocks the calling thread until method has run on the dispatcher's thread and rethrows
		/// its exceptions; args must match the delegate's parameters.
		/// </summary>
		internal static object InvokeOnDispatcher(Dispatcher dispatcher, Delegate method, object[] args)
		{
			return dispatcher.Invoke(method, args);
		}

		/// <summary>
		/// Null when no WPF Application object exists in the process.
		/// </summary>
		internal static Application GetCurrentApplication()
		{
			return Application.Current;
		}

		internal static Dispatcher GetObjectDispatcher(DispatcherObject target)
		{
			return target.Dispatcher;
		}
		#endregion

		#region 托盘图标
		internal static System.Drawing.Icon GetAppIcon()
		{
			return IXTATIX.Client.Properties.Resources.icon;
		}

		/// <summary>
		/// The tray icon shows nothing while Icon is null, so set it before making the icon
		/// visible.
		/// </summary>
		internal static void SetNotifyIconImage(System.Windows.Forms.NotifyIcon notifyIcon, System.Drawing.Icon icon)
		{
			notifyIcon.Icon = icon;
		}

		internal static void SetNotifyIconVisible(System.Windows.Forms.NotifyIcon notifyIcon, bool visible)
		{
			notifyIcon.Visible = visible;
		}

		/// <summary>
		/// WinForms rejects tray text longer than 63 characters with an exception.
		/// </summary>
		internal static void SetNotifyIconText(System.Windows.Forms.NotifyIcon notifyIcon, string text)
		{
			notifyIcon.Text = text;
		}

		/// <summary>
		/// Each call adds another subscription, so registering the same handler twice runs it twice
		/// per click.
		/// </summary>
		internal static void AddMenuItemClick(System.Windows.Forms.MenuItem menuItem, EventHandler handler)
		{
			menuItem.Click += handler;
		}

		internal static void SetNotifyIconMenu(System.Windows.Forms.NotifyIcon notifyIcon, System.Windows.Forms.ContextMenu menu)
		{
			notifyIcon.ContextMenu = menu;
		}

		internal static void AddNotifyIconMouseClick(System.Windows.Forms.NotifyIcon notifyIcon, System.Windows.Forms.MouseEventHandler handler)
		{
			notifyIcon.MouseClick += handler;
		}
		#endregion

		#region 快捷方式
		/// <summary>
		/// Full path of the running executable, for example ...\Client.exe, which
		/// GetFileNameWithoutExtension turns into Client.
		/// </summary>
		internal static string GetExecutablePath()
		{
			return System.Windows.Forms.Application.ExecutablePath;
		}

		internal static string GetFileNameWithoutExtension(string path)
		{
			return System.IO.Path.GetFileNameWithoutExtension(path);
		}

		/// <summary>
		/// Returns an empty string if the special folder does not exist on this machine.
		/// </summary>
		internal static string GetFolderPath(Environment.SpecialFolder folder)
		{
			return Environment.GetFolderPath(folder);
		}

		/// <summary>
		/// WSH loads an existing shortcut file at path or prepares a new one in memory, and writes
		/// nothing until SaveShortcut; cast the result to IWshShortcut before using the setters
		/// below.
		/// </summary>
		internal static object CreateShortcut(IWshShell3 shell, string path)
		{
			return shell.CreateShortcut(path);
		}

		/// <summary>
		/// Returns false rather than throwing for null, invalid or inaccessible paths.
		/// </summary>
		internal static bool FileExists(string path)
		{
			return System.IO.File.Exists(path);
		}

		internal static string GetShortcutTarget(IWshShortcut shortcut)
		{
			return shortcut.TargetPath;
		}

		internal static void SetShortcutTarget(IWshShortcut shortcut, string value)
		{
			shortcut.TargetPath = value;
		}

		internal static void SetShortcutArguments(IWshShortcut shortcut, string value)
		{
			shortcut.Arguments = value;
		}

		/// <summary>
		/// The process's current directory, which can differ from the executable's folder when the
		/// program is started by a shortcut or by another program.
		/// </summary>
		internal static string GetCurrentDirectory()
		{
			return Environment.CurrentDirectory;
		}

		internal static void SetShortcutWorkingDirectory(IWshShortcut shortcut, string value)
		{
			shortcut.WorkingDirectory = value;
		}

		/// <summary>
		/// Takes the WSH window-style code, for example 1 normal, 3 maximized, 7 minimized.
		/// </summary>
		internal static void SetShortcutWindowStyle(IWshShortcut shortcut, int value)
		{
			shortcut.WindowStyle = value;
		}

		internal static void SetShortcutDescription(IWshShortcut shortcut, string value)
		{
			shortcut.Description = value;
		}

		/// <summary>
		/// Writes all previously set properties to the shortcut file; any setter call not followed
		/// by this is lost.
		/// </summary>
		internal static void SaveShortcut(IWshShortcut shortcut)
		{
			shortcut.Save();
		}
		#endregion

		#region 窗口位置与状态
		internal static double GetWindowTop(Window window)
		{
			return window.Top;
		}

		internal static void SetElementWidth(FrameworkElement element, double value)
		{
			element.Width = value;
		}

		internal static void SetElementHeight(FrameworkElement element, double value)
		{
			element.Height = value;
		}

		/// <summary>
		/// Primary screen area minus the taskbar, in device-independent units.
		/// </summary>
		internal static Rect GetWorkArea()
		{
			return SystemParameters.WorkArea;
		}

		/// <summary>
		/// Width is NaN unless it was set explicitly, so position maths such as WorkArea.Right -
		/// Width works only after SetElementWidth; a width of 300 on a work area ending at 1920
		/// puts the left edge at 1620.
		/// </summary>
		internal static double GetElementWidth(FrameworkElement element)
		{
			return element.Width;
		}

		internal static void SetWindowLeft(Window window, double value)
		{
			window.Left = value;
		}

		internal static double GetElementHeight(FrameworkElement element)
		{
			return element.Height;
		}

		internal static void SetWindowTop(Window window, double value)
		{
			window.Top = value;
		}

		internal static void ShowWindow(Window window)
		{
			window.Show();
		}

		internal static void SetWindowState(Window window, WindowState state)
		{
			window.WindowState = state;
		}

		internal static void SetShowInTaskbar(Window window, bool value)
		{
			window.ShowInTaskbar = value;
		}

		/// <summary>
		/// True when the window became the foreground window.
		/// </summary>
		internal static bool ActivateWindow(Window window)
		{
			return window.Activate();
		}

		internal static System.Windows.Input.MouseButtonState GetLeftButtonState(System.Windows.Input.MouseEventArgs e)
		{
			return e.LeftButton;
		}

		/// <summary>
		/// WPF throws InvalidOperationException unless the left button is pressed, so
		/// GetLeftButtonState should report Pressed first.
		/// </summary>
		internal static void DragMoveWindow(Window window)
		{
			window.DragMove();
		}

		/// <summary>
		/// The owner must already have been shown; an owned window stays above its owner and closes
		/// with it.
		/// </summary>
		internal static void SetWindowOwner(Window window, Window owner)
		{
			window.Owner = owner;
		}

		/// <summary>
		/// Same call as ShowWindow; the owner link comes from SetWindowOwner beforehand.
		/// </summary>
		internal static void ShowOwnedWindow(Window window)
		{
			window.Show();
		}

		/// <summary>
		/// Hiding keeps the window alive so ShowWindow can bring it back; after CloseWindow it can
		/// no longer be shown.
		/// </summary>
		internal static void HideWindow(Window window)
		{
			window.Hide();
		}

		internal static WindowState GetWindowState(Window window)
		{
			return window.WindowState;
		}

		/// <summary>
		/// Setting true inside a Closing handler keeps the window open.
		/// </summary>
		internal static void SetCancel(CancelEventArgs e, bool value)
		{
			e.Cancel = value;
		}

		internal static void CloseWindow(Window window)
		{
			window.Close();
		}
		#endregion

		#region 日志
		internal static Logger GetLogWriter()
		{
			return Logger.Writer;
		}

		internal static void WriteErrorLog(Logger logger, string message)
		{
			logger.Error(message);
		}

		internal static int GetLogCount(Collection<DisPlayLogData> logs)
		{
			return logs.Count;
		}
		#endregion

		#region 进程与线程
		/// <summary>
		/// Uses shell execution, so a document or URL opens in its default program; the result can
		/// be null when no new process is started.
		/// </summary>
		internal static Process StartProcess(string fileName)
		{
			return Process.Start(fileName);
		}

		/// <summary>
		/// Ends the process at once and hands the exit code to the OS; code after this call does
		/// not run.
		/// </summary>
		internal static void ExitApplication(int exitCode)
		{
			Environment.Exit(exitCode);
		}

		internal static TaskFactory GetTaskFactory()
		{
			return Task.Factory;
		}

		/// <summary>
		/// StartNew schedules on TaskScheduler.Current, and exceptions from action are stored in
		/// the returned Task rather than thrown to the caller.
		/// </summary>
		internal static Task StartTask(TaskFactory factory, Action action)
		{
			return factory.StartNew(action);
		}

		/// <summary>
		/// On the UI thread this freezes the window for the whole interval.
		/// </summary>
		internal static void SleepFor(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		internal static Assembly GetExecutingAssembly()
		{
			return Assembly.GetExecutingAssembly();
		}

		internal static string GetAssemblyLocation(Assembly assembly)
		{
			return assembly.Location;
		}

		internal static void SetStartFileName(ProcessStartInfo startInfo, string value)
		{
			startInfo.FileName = value;
		}

		internal static void SetStartArguments(ProcessStartInfo startInfo, string value)
		{
			startInfo.Arguments = value;
		}

		internal static Process StartProcess(ProcessStartInfo startInfo)
		{
			return Process.Start(startInfo);
		}

		/// <summary>
		/// Must be called before StartThread; STA is needed for clipboard or WPF work on that
		/// thread.
		/// </summary>
		internal static void SetThreadApartment(Thread thread, ApartmentState state)
		{
			thread.SetApartmentState(state);
		}

		/// <summary>
		/// Background threads do not keep the process alive once the last foreground thread ends.
		/// </summary>
		internal static void SetThreadBackground(Thread thread, bool value)
		{
			thread.IsBackground = value;
		}

		internal static void StartThread(Thread thread)
		{
			thread.Start();
		}
		#endregion

		#region 定时器
		/// <summary>
		/// Interval is in milliseconds and must be positive; changing it on a running timer
		/// restarts the count.
		/// </summary>
		internal static void SetTimerInterval(System.Timers.Timer timer, double value)
		{
			timer.Interval = value;
		}

		/// <summary>
		/// Unless SynchronizingObject is set, Elapsed fires on a thread-pool thread, so UI work
		/// inside it needs InvokeOnDispatcher.
		/// </summary>
		internal static void SetTimerEnabled(System.Timers.Timer timer, bool value)
		{
			timer.Enabled = value;
		}

		/// <summary>
		/// Same effect as SetTimerEnabled(timer, false).
		/// </summary>
		internal static void StopTimer(System.Timers.Timer timer)
		{
			timer.Stop();
		}

		/// <summary>
		/// A disposed timer stops raising events and must not be restarted.
		/// </summary>
		internal static void DisposeComponent(Component component)
		{
			component.Dispose();
		}

		internal static bool GetTimerEnabled(System.Timers.Timer timer)
		{
			return timer.Enabled;
		}
		#endregion

		#region 扩展指令
		/// <summary>
		/// Plain assignments with no checks; the caller fills the Expand object field by field
		/// through these setters.
		/// </summary>
		internal static void SetExpandCpCode(Expand expand, string value)
		{
			expand.CPCODE = value;
		}

		internal static void SetExpandCommand(Expand expand, string value)
		{
			expand.COMMAND = value;
		}

		internal static void SetExpandKey(Expand expand, string value)
		{
			expand.KEY = value;
		}

		internal static void SetExpandStartTime(Expand expand, string value)
		{
			expand.START_TIME = value;
		}

		internal static void SetExpandEndTime(Expand expand, string value)
		{
			expand.END_TIME = value;
		}

		internal static void SetExpandCode(Expand expand, string value)
		{
			expand.CODE = value;
		}

		internal static void SetExpandMessage(Expand expand, string value)
		{
			expand.MSG = value;
		}
		#endregion

		#region 链接与消息框
		internal static Uri GetNavigateUri(Hyperlink link)
		{
			return link.NavigateUri;
		}

		/// <summary>
		/// Throws for a relative URI, and on a null uri through the member access.
		/// </summary>
		internal static string GetAbsoluteUri(Uri uri)
		{
			return uri.AbsoluteUri;
		}

		/// <summary>
		/// Needs an STA thread and can throw while another process holds the clipboard open.
		/// </summary>
		internal static void CopyToClipboard(object data)
		{
			System.Windows.Clipboard.SetDataObject(data);
		}

		internal static MessageBoxResult ShowMessage(string message, MessageBoxButton button)
		{
			return PopupMSGBox.Show(message, button);
		}

		internal static MessageBoxResult ShowOwnedMessage(Window owner, string message, MessageBoxButton button)
		{
			return PopupMSGBox.Show(owner, message, button);
		}
		#endregion

		#region 事件
		/// <summary>
		/// Tolerates null: Combine(null, h) returns h, the pattern behind adding an event handler.
		/// </summary>
		internal static Delegate CombineDelegates(Delegate first, Delegate second)
		{
			return Delegate.Combine(first, second);
		}

		/// <summary>
		/// Removes the last matching occurrence and returns null once the invocation list is empty.
		/// </summary>
		internal static Delegate RemoveDelegate(Delegate source, Delegate value)
		{
			return Delegate.Remove(source, value);
		}

		/// <summary>
		/// Throws on a null handler, so callers must check for subscribers first.
		/// </summary>
		internal static void RaisePropertyChanged(PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs e)
		{
			handler.Invoke(sender, e);
		}
		#endregion

		#region 日期
		/// <summary>
		/// Negative when first is earlier; for example, 09:30 minus 10:00 gives -00:30.
		/// </summary>
		internal static TimeSpan Subtract(DateTime first, DateTime second)
		{
			return first - second;
		}

		/// <summary>
		/// Compares ticks only and ignores DateTimeKind, so local and UTC values are compared
		/// without conversion.
		/// </summary>
		internal static bool IsEarlier(DateTime first, DateTime second)
		{
			return first < second;
		}

		internal static bool IsLater(DateTime first, DateTime second)
		{
			return first > second;
		}

		/// <summary>
		/// Month must be 1 to 12 or the call throws; a leap-year February gives 29.
		/// </summary>
		internal static int GetDaysInMonth(int year, int month)
		{
			return DateTime.DaysInMonth(year, month);
		}

		/// <summary>
		/// Uses the current culture and throws FormatException on text it cannot parse.
		/// </summary>
		internal static DateTime ParseDate(string value)
		{
			return DateTime.Parse(value);
		}
		#endregion

		#region 集合
		/// <summary>
		/// Clears in place, so every holder of this list reference sees it empty.
		/// </summary>
		internal static void ClearRows(List<Dictionary<string, string>> rows)
		{
			rows.Clear();
		}
		#endregion
	}
}
