/*
 * Adds to the partial MainWindow a private TimerState enum and a public parameterless delegate
 * type.
 */
using System.Windows;
using System.ComponentModel;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IXTATIX.Client.Service;
using IXTATIX.Client.PopupWindow;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Security.Policy;
using System.Windows.Resources;

namespace IXTATIX.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow, INotifyPropertyChanged
    {
        private enum TimerState
        {
            /// <summary>
            /// As the only member and value zero, None is also the default of any unassigned
            /// TimerState field.
            /// </summary>
            None,
        }
        /// <summary>
        /// Nested public type, matching any method that takes no arguments and returns void.
        /// </summary>
        public delegate void WBReadCard();
    }
}
