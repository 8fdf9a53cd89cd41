/*
 * A WPF window that shows a message's title and content and moves records between the server and
 * an .xlsx file in both directions. Export queries InvnoNullBgdQuery and writes the returned list
 * to a file the user saves. Import reads the file chosen through btnload_Click and posts its rows
 * with InvnoBgdUpdate. Both run on their own background STA thread and set BtnEnable false while
 * they work and true when done. The BtnEnable setter drives IsBusy, and every result goes through
 * ShowErrMsg into properties that the XAML binds to.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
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
        /// <summary>
        /// Kept as the inverse of _BtnEnable by Window_IsBusy rather than set directly by the
        /// workers.
        /// </summary>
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

        /// <summary>
        /// Written from the worker threads, so the IsBusy update is queued onto the dispatcher and
        /// happens after this setter returns, while the BtnEnable notification is raised on the
        /// caller's thread.
        /// </summary>
        public bool BtnEnable { get => _BtnEnable;
            set {
                _BtnEnable = value;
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
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// A null token leaves Text and Title empty and IsBtnDetailVisible at its default false;
        /// with a token, a null msgTitle falls back to "" but msgContent is used as is.
        /// </summary>
        public BraviViaExportReceipt(IXTATIX.Client.Common.SVMsgInfo token)
        {
            InitializeComponent();
            // Binding the window to itself lets the XAML resolve every property declared above.
            this.DataContext = this;
            if (token != null)
            {
                IsBtnDetailVisible = true;
                Text = token.msgContent;
                this.Title = token.msgTitle ?? "";
            }
            else
            {
                Text = string.Empty;
                this.Title = "";
            }
        }

        /// <summary>
        /// 导出：把服务器上待补录发票号的报关单（InvnoNullBgdQuery）写入另存的 .xlsx 文件，供填写发票号后导入
        /// </summary>
        private void hlk_out_Click(object sender, RoutedEventArgs e)
        {
            // WinForms file dialogs need an STA thread, so the dialog and the server call both run
            // on this new thread instead of the UI thread; IsBackground keeps it from holding the
            // process open on exit.
            System.Threading.Thread newWindowThread = new System.Threading.Thread(
              new System.Threading.ThreadStart(() =>
              {
                  System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
                  saveFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);//默认桌面
                  saveFile.Filter = "Xlsx数据 (*.xlsx)|*.xlsx";
                  saveFile.FileName = "报关单发票号.xlsx";
                  if (saveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                  {
                      // Cancelling returns before BtnEnable is cleared, so the buttons are never
                      // disabled and no message is shown.
                      return;
                  }
                  BtnEnable = false;
                  try
                  {
                      CompactPostRes res = BusinessDataBiz.InvnoNullBgdQuery(ConfigurationInfo.CfgEntity);
                      // Either a non-200 status or a missing list counts as failure, so a 200 with
                      // a null list still reports "返回码：200".
                      if (res.HttpStatusCode != 200 || res.InvNoBgdNoList == null)
                      {
                          ShowErrMsg(string.Format("查询待补录发票号的报关单失败，返回码：{0}", res.HttpStatusCode));
                          return;
                      }
                      // FileName holds the full path the user chose, which is also echoed in the
                      // success message.
                      InvNoBgdExcel.Write(saveFile.FileName, res.InvNoBgdNoList);
                      ShowErrMsg(string.Format("已导出{0}张报关单到{1}，填写发票号后请导入。", res.InvNoBgdNoList.Count, saveFile.FileName));
                  }
                  catch (Exception ex)
                  {
                      Logger.Writer.Error(ex.ToString());
                      ShowErrMsg("导出失败：" + ex.Message);
                  }
                  finally
                  {
                      // Runs on every exit after BtnEnable was cleared, including the early return
                      // above, so the buttons come back after a failure.
                      BtnEnable = true;
                  }
              }));
            // Set the apartment state
            newWindowThread.SetApartmentState(System.Threading.ApartmentState.STA);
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
            // Unlike export and import, this dialog runs on the UI thread itself, and either OK or
            // Yes is accepted as a choice.
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);//默认桌面 
            openFile.Multiselect = false;//是否允许多选文件
            openFile.Filter = "Xlsx数据 (*.xlsx)|*.xlsx";//文件扩展名筛选
            var dialog = openFile.ShowDialog();
            if (dialog == System.Windows.Forms.DialogResult.OK || dialog == System.Windows.Forms.DialogResult.Yes)
            {
                this.ExcelFilePath = openFile.FileName;
            }
        }

        /// <summary>
        /// 导入：读出所选 .xlsx 文件中的报关单及其发票号，提交服务器（InvnoBgdUpdate）
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread newWindowThread = new System.Threading.Thread(
              new System.Threading.ThreadStart(() =>
              {
                  // Checked on the worker thread before BtnEnable is cleared, so a missing or
                  // deleted file only shows the prompt and leaves the buttons enabled.
                  if (string.IsNullOrEmpty(ExcelFilePath) || !File.Exists(ExcelFilePath))
                  {
                      ShowErrMsg("请先选择要导入的Excel文件。");
                      return;
                  }
                  BtnEnable = false;
                  try
                  {
                      List<InvNoBgd> list = InvNoBgdExcel.Read(ExcelFilePath);
                      CompactPostRes res = BusinessDataBiz.InvnoBgdUpdate(ConfigurationInfo.CfgEntity, list);
                      // Success here is judged by res.code, not HttpStatusCode as in export, and
                      // the count reported is the number of rows read from the file, not a count
                      // returned by the server.
                      ShowErrMsg(res.code == 200
                          ? string.Format("已导入{0}张报关单的发票号。", list.Count)
                          : string.Format("导入失败，返回码：{0}", res.code));
                  }
                  catch (Exception ex)
                  {
                      Logger.Writer.Error(ex.ToString());
                      ShowErrMsg("导入失败：" + ex.Message);
                  }
                  finally
                  {
                      BtnEnable = true;
                  }
              }));
            // Set the apartment state
            newWindowThread.SetApartmentState(System.Threading.ApartmentState.STA);
            newWindowThread.IsBackground = true;
            // Make the thread a background thread
            newWindowThread.Start();
        }

        /// <summary>
        /// 在画面下方显示处理结果
        /// </summary>
        private void ShowErrMsg(string msg)
        {
            // Used for both success and error text; nothing in this class collapses the message
            // again, so the latest result stays on screen.
            ErrMsg = msg;
            ErrMsgVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs later on the UI thread and reads BtnEnable as it stands then, not as it was when
        /// queued; after a fast false then true, both queued calls set IsBusy false.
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
