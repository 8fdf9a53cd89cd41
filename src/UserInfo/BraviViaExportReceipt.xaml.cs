using MahApps.Metro.Controls;
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using IXTATIX.Client.Common;
using System.IO.Compression;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXTATIX.Client.UserInfo
{
    /// <summary>
    /// BraviViaExportReceipt.xaml 的交互逻辑
    /// </summary>
    public partial class BraviViaExportReceipt : MetroWindow, INotifyPropertyChanged
    {
        private string _text = "";
        private string _ErrMsg = string.Empty;
        private Visibility _ErrMsgVisibility = Visibility.Collapsed;
        private bool _BtnEnable = true;
        private string _ExcelFilePath = string.Empty;
        private bool _IsBusy;
        private bool _IsBtnDetailVisible;

        public string Text
        {
            get => _text;
            set { _text = value; this.OnPropertyChanged("Text"); }
        }

        public string ErrMsg
        {
            get => _ErrMsg;
            set { _ErrMsg = value; this.OnPropertyChanged("ErrMsg"); }
        }

        public Visibility ErrMsgVisibility
        {
            get => _ErrMsgVisibility;
            set { _ErrMsgVisibility = value; this.OnPropertyChanged("ErrMsgVisibility"); }
        }

        public bool BtnEnable { get => _BtnEnable;
            set {
                _BtnEnable = value;
                // The IsBusy refresh is queued, not run inline, so a change made off the UI thread
                // reaches the window through the Dispatcher; Window_IsBusy then reads BtnEnable at
                // run time, not the value passed here.
                this.Dispatcher.BeginInvoke(new Action(Window_IsBusy));
                this.OnPropertyChanged("BtnEnable");
            }
        }

        public string ExcelFilePath
        {
            get => _ExcelFilePath;
            set { _ExcelFilePath = value; this.OnPropertyChanged("ExcelFilePath"); }
        }

        public bool IsBusy
        {
            get => _IsBusy;
            set { _IsBusy = value; this.OnPropertyChanged("IsBusy"); }
        }

        public bool IsBtnDetailVisible
        {
            get => _IsBtnDetailVisible;
            set { _IsBtnDetailVisible = value; this.OnPropertyChanged("IsBtnDetailVisible"); }
        }


        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Checked because nothing may be subscribed before the layout binds.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public BraviViaExportReceipt(IXTATIX.Client.Common.SVMsgInfo token)
        {
            InitializeComponent();
            // The window is its own binding source; every bound property raises PropertyChanged by
            // name, so a renamed property must keep its string in step.
            this.DataContext = this;
            // A null token leaves IsBtnDetailVisible false and shows an empty title and content.
            if (token != null)
            {
                IsBtnDetailVisible = true;
                Text = token.msgContent;
                // Title falls back to empty when msgTitle is null; Text takes msgContent as it is.
                this.Title = token.msgTitle ?? "";
            }
            else
            {
                Text = string.Empty;
                this.Title = "";
            }
        }

        private void hlk_out_Click(object sender, RoutedEventArgs e)
        {
            // The worker runs in STA, the apartment WPF and clipboard or dialog code require.
            System.Threading.Thread newWindowThread = new System.Threading.Thread(
              new System.Threading.ThreadStart(() =>
              {
                 
              }));
            // Set the apartment state
            newWindowThread.SetApartmentState(System.Threading.ApartmentState.STA);
            // A background thread does not keep the process alive after the window closes.
            newWindowThread.IsBackground = true;
            // Make the thread a background thread
            newWindowThread.Start();
        }
        /// <summary>
        /// 选择Excel文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnload_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);//默认桌面 
            openFile.Multiselect = false;//是否允许多选文件
            // Only .xlsx files are offered, so the bound path never shows an older .xls workbook.
            openFile.Filter = "Xlsx数据 (*.xlsx)|*.xlsx";//文件扩展名筛选
            var dialog = openFile.ShowDialog();
            // Windows Forms dialogs report OK on a confirmed pick; Yes is accepted too. A cancel
            // leaves the current path unchanged.
            if (dialog == System.Windows.Forms.DialogResult.OK || dialog == System.Windows.Forms.DialogResult.Yes)
            {
                // Setting through the property raises PropertyChanged so the read-only TextBox
                // bound to ExcelFilePath updates.
                this.ExcelFilePath = openFile.FileName;
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread newWindowThread = new System.Threading.Thread(
              new System.Threading.ThreadStart(() =>
              {
                  
              }));
            // Set the apartment state
            newWindowThread.SetApartmentState(System.Threading.ApartmentState.STA);
            newWindowThread.IsBackground = true;
            // Make the thread a background thread
            newWindowThread.Start();
        }

        /// <summary>
        /// Keeps IsBusy the inverse of BtnEnable: false BtnEnable gives IsBusy true. Only called
        /// through the Dispatcher from the BtnEnable setter.
        /// </summary>
        private void Window_IsBusy()
        {
            if (!this.BtnEnable)
            {
                IsBusy = true;
            }
            else
            {
                IsBusy = false;
            }
        }
    }
}
