/*
 * Shows release notes one line per entry in a WPF window, together with the current system
 * version. The constructor points the window's bindings at itself, then fills the line collection
 * and sets the version string. Both properties raise PropertyChanged so the view refreshes when
 * they are replaced. Dragging the title border moves the window and the close button dismisses it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IXTATIX.Client.Common;
using System.Windows.Input;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// PopupUpdateInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PopupUpdateInfo : MahApps.Metro.Controls.MetroWindow,INotifyPropertyChanged
    {
        /// <summary>
        /// Created at declaration so the constructor can Add to it at once; each Add notifies the
        /// view through the collection itself, not the setter.
        /// </summary>
        ObservableCollection<string> _updateInfoCollection = new ObservableCollection<string>();
        public ObservableCollection<string> UpdateInfoCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _updateInfoCollection; }
            set
            {
                _updateInfoCollection = value;
                OnPropertyChanged("UpdateInfoCollection");
            }
        }
        string _versionInfoNew;
        public string VersionInfoNew
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _versionInfoNew; }
            set
            {
                _versionInfoNew = value;
                OnPropertyChanged("VersionInfoNew");
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PopupUpdateInfo(string updateInfo)
        {
            InitializeComponent();
            DataContext = this;
            // Any exception while filling the list, such as Split on a null updateInfo, is
            // swallowed, so the window still opens and the version is still set.
            try
            {
                
                // On Windows, "a\r\n\r\nb" gives "a", "", "b"; the blank entry is skipped below,
                // so two lines show. Text joined by bare "\n" stays one entry.
                string[] lines = updateInfo.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    
                    if (!string.IsNullOrEmpty(line)) { UpdateInfoCollection.Add(line); }
                    
                }
                
            }
            catch { }
            VersionInfoNew = TOAD_FrameworkInfomation.CurrSysVersion;
        }
        /// <summary>
        /// DragMove needs the left button held down, which this handler's event guarantees.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TitleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { DragMove(); }
        public event PropertyChangedEventHandler PropertyChanged;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnClose_Click(object sender, RoutedEventArgs e) { Close(); }
    }
}
