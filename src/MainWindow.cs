/*
 * Backs the main window's data bindings, its tray icon and its startup shortcut. Most properties
 * store a private field and raise PropertyChanged by name on every set, even when the value is
 * unchanged. ProgressInfoBrush is the exception: it skips a repeated reference. BgdNo reads and
 * writes a static field in TOAD_FrameworkInfomation. NoAuthorityUser and AuthorityUser both write
 * RightColour, so whichever is assigned later decides the colour. Requests to bring the window
 * forward, whether a posted window message or an AcceptInterface event, both end in
 * ShowMainWindow, and Write appends log lines on the UI thread.
 */
using IWshRuntimeLibrary;
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using IXTATIX.Client.Common;
using IXTATIX.Client.Service;

namespace IXTATIX.Client
{
	public partial class MainWindow : MetroWindow, INotifyPropertyChanged, IComponentConnector
	{
		/// <summary>
		/// The value lives in the static TOAD_FrameworkInfomation.BgdNoToDownload rather than in
		/// this window, so it is shared with any code reading that field. Writes made directly to
		/// that field raise no BgdNo notification.
		/// </summary>
		public string BgdNo
		{
			get
			{
				return TOAD_FrameworkInfomation.BgdNoToDownload;
			}
			set
			{
				TOAD_FrameworkInfomation.BgdNoToDownload = value;
				this.OnPropertyChanged("BgdNo");
			}
		}

		public bool IsByBgdNo
		{
			get
			{
				return this.isByBgdNo;
			}
			set
			{
				this.isByBgdNo = value;
				this.OnPropertyChanged("IsByBgdNo");
			}
		}

		public bool IsByDate
		{
			get
			{
				return this.isByDate;
			}
			set
			{
				this.isByDate = value;
				this.OnPropertyChanged("IsByDate");
			}
		}

		public ConfigEntity ConfigInfo
		{
			get
			{
				return this.configInfo;
			}
			set
			{
				this.configInfo = value;
				this.OnPropertyChanged("ConfigInfo");
			}
		}

		public Visibility EditVisibility
		{
			get
			{
				return this.editVisibility;
			}
			set
			{
				this.editVisibility = value;
				this.OnPropertyChanged("EditVisibility");
			}
		}

		public Visibility SaveVisibility
		{
			get
			{
				return this.saveVisibility;
			}
			set
			{
				this.saveVisibility = value;
				this.OnPropertyChanged("SaveVisibility");
			}
		}

		public Visibility ErrMsg_Date_Visibility
		{
			get
			{
				return this.errMsgDateVisibility;
			}
			set
			{
				this.errMsgDateVisibility = value;
				this.OnPropertyChanged("ErrMsg_Date_Visibility");
			}
		}

		public Visibility ErrMsg_Kak_Visibility
		{
			get
			{
				return this.errMsgKakVisibility;
			}
			set
			{
				this.errMsgKakVisibility = value;
				this.OnPropertyChanged("ErrMsg_Kak_Visibility");
			}
		}

		public Visibility ErrMsg_Kak_Auto_Visibility
		{
			get
			{
				return this.errMsgKakAutoVisibility;
			}
			set
			{
				this.errMsgKakAutoVisibility = value;
				this.OnPropertyChanged("ErrMsg_Kak_Auto_Visibility");
			}
		}

		public string ErrMsg_Date
		{
			get
			{
				return this.errMsgDate;
			}
			set
			{
				this.errMsgDate = value;
				this.OnPropertyChanged("ErrMsg_Date");
			}
		}

		public string ErrMsg_Kak
		{
			get
			{
				return this.errMsgKak;
			}
			set
			{
				this.errMsgKak = value;
				this.OnPropertyChanged("ErrMsg_Kak");
			}
		}

		public string AutoDownHeader
		{
			get
			{
				return this.autoDownHeader;
			}
			set
			{
				this.autoDownHeader = value;
				this.OnPropertyChanged("AutoDownHeader");
			}
		}

		public Visibility NoAuthorityUser
		{
			get
			{
				return this.noAuthorityUser;
			}
			set
			{
				this.noAuthorityUser = value;
				// Collapsed paints RightColour green and Visible paints it red. Hidden matches
				// neither branch and leaves the colour as it was. RightColour's own change notice
				// is raised before this property's.
				if (value == Visibility.Collapsed)
				{
					this.RightColour = Brushes.Green;
				}
				else if (value == Visibility.Visible)
				{
					this.RightColour = Brushes.Red;
				}
				this.OnPropertyChanged("NoAuthorityUser");
			}
		}

		public Visibility AuthorityUser
		{
			get
			{
				return this.authorityUser;
			}
			set
			{
				this.authorityUser = value;
				// The mapping is the reverse of NoAuthorityUser's: Visible gives green and
				// Collapsed gives red. Setting AuthorityUser to Visible and then NoAuthorityUser
				// to Visible therefore ends with red.
				if (value == Visibility.Collapsed)
				{
					this.RightColour = Brushes.Red;
				}
				else if (value == Visibility.Visible)
				{
					this.RightColour = Brushes.Green;
				}
				this.OnPropertyChanged("AuthorityUser");
			}
		}

		public Visibility LoginUser
		{
			get
			{
				return this.loginUser;
			}
			set
			{
				this.loginUser = value;
				this.OnPropertyChanged("LoginUser");
			}
		}

		public Visibility LogoutUser
		{
			get
			{
				return this.logoutUser;
			}
			set
			{
				this.logoutUser = value;
				this.OnPropertyChanged("LogoutUser");
			}
		}

		public Brush RightColour
		{
			get
			{
				return this.rightColour;
			}
			set
			{
				this.rightColour = value;
				this.OnPropertyChanged("RightColour");
			}
		}

		public bool TabControlEnable
		{
			get
			{
				return this.tabControlEnable;
			}
			set
			{
				this.tabControlEnable = value;
				// RefreshTabControl runs synchronously through the window's dispatcher before
				// listeners hear of the change. A caller on another thread waits for it, while on
				// the UI thread Invoke runs it directly.
				this.Dispatcher.Invoke(new Action(this.RefreshTabControl), new object[0]);
				this.OnPropertyChanged("TabControlEnable");
			}
		}

		public string AuthorityEndDate
		{
			get
			{
				return this.authorityEndDate;
			}
			set
			{
				this.authorityEndDate = value;
				this.OnPropertyChanged("AuthorityEndDate");
			}
		}

		public string AuthorityCount
		{
			get
			{
				return this.authorityCount;
			}
			set
			{
				this.authorityCount = value;
				this.OnPropertyChanged("AuthorityCount");
			}
		}

		public Visibility WaitingState
		{
			get
			{
				return this.waitingState;
			}
			set
			{
				this.waitingState = value;
				this.OnPropertyChanged("WaitingState");
			}
		}

		public bool SaveEnable
		{
			get
			{
				return this.saveEnable;
			}
			set
			{
				this.saveEnable = value;
				this.OnPropertyChanged("SaveEnable");
			}
		}

		public bool KakPWDEnable
		{
			get
			{
				return this.kakPWDEnable;
			}
			set
			{
				this.kakPWDEnable = value;
				this.OnPropertyChanged("KakPWDEnable");
			}
		}

		public Visibility DownLoading
		{
			get
			{
				return this.downLoading;
			}
			set
			{
				this.downLoading = value;
				this.OnPropertyChanged("DownLoading");
			}
		}

		public Visibility FirstBgdlogDisplay
		{
			get
			{
				return this.firstBgdlogDisplay;
			}
			set
			{
				this.firstBgdlogDisplay = value;
				this.OnPropertyChanged("FirstBgdlogDisplay");
			}
		}

		public string ProgressInfoText
		{
			get
			{
				return this.progressInfoText;
			}
			set
			{
				this.progressInfoText = value;
				this.OnPropertyChanged("ProgressInfoText");
			}
		}

		public Brush ProgressInfoBrush
		{
			get
			{
				return this.progressInfoBrush;
			}
			set
			{
				// Brushes are compared by reference here. Assigning Brushes.Red twice raises one
				// notification, but a new SolidColorBrush of the same colour raises another.
				if (value == this.progressInfoBrush)
				{
					return;
				}
				this.progressInfoBrush = value;
				this.OnPropertyChanged("ProgressInfoBrush");
			}
		}

		public string XmlFilePath
		{
			get
			{
				return this.xmlFilePath;
			}
			set
			{
				this.xmlFilePath = value;
				this.OnPropertyChanged("XmlFilePath");
			}
		}

		public bool IsHandling
		{
			get
			{
				return this.isHandling;
			}
			set
			{
				this.isHandling = value;
				this.OnPropertyChanged("IsHandling");
			}
		}

		public string Waiting
		{
			get
			{
				return this.waiting;
			}
			set
			{
				this.waiting = value;
				this.OnPropertyChanged("Waiting");
			}
		}

		private IntPtr WindowMessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// The window hook shows the main window only for POST_MESSAGE (0xAA). It always returns zero
			// and never sets handled, so every message, POST_MESSAGE included, still reaches the other
			// handlers.
			if (msg == TOAD_FrameworkInfomation.POST_MESSAGE)
			{
				this.ShowMainWindow();
			}
			return IntPtr.Zero;
		}

		private void InitTrayIcon()
		{
			// Menu order is maximise, minimise, exit. Double-clicking the icon is handled
			// separately by notifyIcon_MouseClick.
			this.notifyIcon = new System.Windows.Forms.NotifyIcon();
			this.notifyIcon.Icon = GetAppIcon();
			this.notifyIcon.Visible = true;
			// The tooltip copies the window title once, at this point, so later Title changes do
			// not reach the tray icon.
			this.notifyIcon.Text = this.Title;
			System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem("退出");
			menuItem.Click += this.Close;
			System.Windows.Forms.MenuItem menuItem2 = new System.Windows.Forms.MenuItem("最大化窗口");
			menuItem2.Click += this.Show;
			System.Windows.Forms.MenuItem menuItem3 = new System.Windows.Forms.MenuItem("最小化窗口");
			menuItem3.Click += this.Hide;
			System.Windows.Forms.MenuItem[] menuItems = new System.Windows.Forms.MenuItem[]
			{
				menuItem2,
				menuItem3,
				menuItem
			};
			this.notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(menuItems);
			this.notifyIcon.MouseDoubleClick += this.notifyIcon_MouseClick;
		}

		/// <summary>
		/// Ensures a shortcut to the running executable exists in the current user's Startup folder
		/// and reports whether that worked. For an executable C:\Apps\Client.exe, the link is
		/// &lt;Startup&gt;\Client.lnk. An existing link whose target already matches the executable
		/// path, ignoring case, is left alone and counts as success. Any other link at that path is
		/// overwritten. An exception anywhere, from creating the COM object through Save, yields
		/// false.
		/// </summary>
		private bool CreateShortcut()
		{
			string filePath = System.Windows.Forms.Application.ExecutablePath;
			string fileName = Path.GetFileNameWithoutExtension(filePath);
			string startupFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
			string text = startupFolderPath + "\\" + fileName + ".lnk";
			IWshShortcut iwshShortcut = null;
			try
			{
				iwshShortcut = (IWshShortcut)new WshShell().CreateShortcut(text);
				// When the .lnk file exists, CreateShortcut returns its saved settings, so
				// TargetPath here is the stored target being compared with the running executable.
				if (System.IO.File.Exists(text) && iwshShortcut.TargetPath.Equals(filePath, StringComparison.CurrentCultureIgnoreCase))
				{
					return true;
				}
				iwshShortcut.TargetPath = filePath;
				iwshShortcut.Arguments = string.Empty;
				iwshShortcut.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
				iwshShortcut.WindowStyle = 7;
				iwshShortcut.Description = fileName;
				iwshShortcut.Save();
				return true;
			}
			catch (Exception)
			{
			}
			finally
			{
				iwshShortcut = null;
			}
			return false;
		}

		public void ShowMainWindow()
		{
			// A negative Left is treated as the window being off screen. The size is reset and the
			// window is centred in the work area. For example, a 1920x1040 work area and 642x452
			// size give Left 639 and Top 294.
			if (base.Left < 0.0)
			{
				this.Width = 642.0;
				this.Height = 452.0;
				// The Width and Height just assigned are used: ActualWidth and ActualHeight still
				// hold the old layout size.
				this.Left = SystemParameters.WorkArea.Width / 2.0 - this.Width / 2.0;
				this.Top = SystemParameters.WorkArea.Height / 2.0 - this.Height / 2.0;
			}
			this.Show();
			// Show alone does not restore a minimised window, so the state is reset to Normal.
			// Topmost then keeps the window above others, and Activate gives it focus.
			this.WindowState = WindowState.Normal;
			this.Topmost = true;
			this.Activate();
		}

		private void Write(string message, LogLevel logType, bool isBold = false)
		{
			// Passes a transparent background to the other overload, so callers that need no
			// highlight can omit it.
			this.Write(message, logType, Brushes.Transparent, isBold);
		}

		private void Write(string message, LogLevel logType, SolidColorBrush backgroundColor, bool isBold = false)
		{
			// The arguments are packed into a LogAppendContext so that its Append method has
			// everything it needs when it runs on the UI thread. isBold travels in its isDetail
			// field.
			MainWindow.LogAppendContext state = new MainWindow.LogAppendContext();
			state.isDetail = isBold;
			state.level = logType;
			state.window = this;
			state.colour = backgroundColor;
			state.message = message;
			try
			{
				// The append runs synchronously on the application's UI thread, so callers on any
				// thread block until the line is added. Failures are logged through the logger
				// instead of being thrown to the caller.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(state.Append), new object[0]);
			}
			catch (Exception ex)
			{
				IXTATIX.Client.Log.Logger.Writer.Log(ex.ToString(), LogLevel.ERROR);
			}
		}

		private void EmptyHandler()
		{
		}

		/// <summary>
		/// Sender and event arguments are not read, so any AcceptInterface notification brings the
		/// window forward.
		/// </summary>
		private void AcceptInterface_Received(object sender, AcceptInterfaceEventArgs e)
		{
			// The event may be raised off the UI thread, so ShowMainWindow is marshalled
			// synchronously onto this window's dispatcher.
			this.Dispatcher.Invoke(new Action(this.ShowMainWindow), new object[0]);
		}
	}
}
