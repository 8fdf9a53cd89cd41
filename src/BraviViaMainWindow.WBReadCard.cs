using MahApps.Metro.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using IXTATIX.Client.Common;
using MessageBox = System.Windows.MessageBox;

using System.Windows.Forms;
using System.Windows.Threading;
using IXTATIX.Client.Entity;
using IXTATIX.Client.WebSocketService;
using WebSocketSharp;

namespace IXTATIX.Client
{
	/// <summary>
	/// BraviViaMainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class BraviViaMainWindow : MetroWindow, INotifyPropertyChanged
	{
		/// <summary>
		/// Callback that starts a read of the certificate card. It takes no arguments and returns
		/// nothing, so a read result cannot come back through the call itself and must be delivered
		/// some other way. Being nested, code outside this window refers to it as
		/// BraviViaMainWindow.WBReadCard.
		/// </summary>
		public delegate void WBReadCard();

	}
}
