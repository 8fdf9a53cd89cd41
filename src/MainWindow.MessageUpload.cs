using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interop;

using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using MahApps.Metro.Controls;
using System.Web.Services.Protocols;
using System.ServiceModel;

namespace IXTATIX.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        public bool XmlDecrypt(string filePath,string pwd)
        {
            try
            {
                // Takes the file name between the last backslash and the last dot as the key part,
                // so a path like C:\data\ABC.xml yields ABC.
                string aes_key = filePath.Substring(filePath.LastIndexOf(@"\") + 1
                    , filePath.LastIndexOf(".") - filePath.LastIndexOf(@"\") - 1);
                // The password and the key part are joined into one string and held in a
                // single-element array, which is the form passed to the decrypt helper below.
                string [] psw = { pwd + aes_key};

                // If the joined string equals any of the three listed values, the user is told
                // that the declared version and the message content version differ, and the method
                // stops with false before any decryption.
                switch (psw[0])
                {
                    case "20150804":
                    case "20150805":
                    case "20151230":
                        {
                            ShowMessageBox("申报版本与申报报文内容版本不一致，请检查申报报文！");
                            return false;
                        }
                }

                if (!psw[0].Contains(""))
                {
                    int version = Convert.ToInt32(psw[0]);
                    if (version <= Convert.ToInt32("") || version >= Convert.ToInt32(""))
                    {
                        ShowMessageBox("" + psw[0] + "");
                        return false;
                    }
                    int post3 = Convert.ToInt32(psw[0].Substring(psw[0].Length - 1, 1));
                    ShowMessageBox("" + post3.ToString() + "");
                    return false;
                }

                // The helper gets a copy of the array, so any change it makes to its elements does
                // not reach psw.
                string[] psws = (string[])psw.Clone();
                // Passing false to the constructor makes this UTF-8 encoding write no byte order
                // mark.
                UTF8Encoding UTF8_ENCODING_NO_BOM = new UTF8Encoding(false);
                CommondHelper.XmlDecrypt(filePath, psws, UTF8_ENCODING_NO_BOM);
                ShowInfoMessage("");
            }
            catch (Exception ex)
            {
                // Any exception along the way, including one from the decrypt helper, is logged
                // and reported to the user as tampered or non-declaration content, and the method
                // returns false.
                Logger.Writer.Error(ex.ToString());
                ShowMessageBox("您导入的报文内容已被篡改或不是申报报文，请检查报文内容!");
                return false;
            }
            return true;
        }

        private bool VerfyDataBeforeUpload(string xmlFile)
        {
            // Clears the progress text and any earlier port-card error first, so a failed check
            // shows only its own message.
            ProgressInfoText = string.Empty;
            ErrMsg_Kak = string.Empty;
            ErrMsg_Kak_Visibility = Visibility.Collapsed;

            // The configured port-card password must be exactly 8 characters long.
            if (ConfigInfo.KakPWD.Length != 8)
            {
                ErrMsg_Kak = "";
                ErrMsg_Kak_Visibility = Visibility.Visible;
                return false;
            }

            // When OSS upload is on, Cpcode is required because it becomes a prefix of the upload
            // file name in btnConfirm_Click.
            if (TOAD_FrameworkInfomation.UploadOSS && string.IsNullOrEmpty(Cpcode))
            {
                ErrMsg_Kak = "";
                ErrMsg_Kak_Visibility = Visibility.Visible;
                return false;
            }

            // A missing file gets a message box rather than the inline error field used by the two
            // checks above.
            if (!File.Exists(xmlFile))
            {
                ShowMessageBox("");
                return false;
            }
            return true;
        }

        private void btnLoadDataFile_Click(object sender, RoutedEventArgs e)
        {
            ShowMessageBox("");
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "申报报文文件(*.XML)|*.XML";

            // Cancelling the dialog leaves XmlFilePath as it was.
            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            XmlFilePath = ofd.FileName;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Created before the try block so the catch can still reach uploadFile; starting it as
            // an empty string keeps the File.Exists check in the catch from matching any file.
            MyUpload myUpload = new MyUpload();
            myUpload.owner = this;
            myUpload.uploadFile = string.Empty;
            try
            {
                myUpload.md5Operate = new MD5Operate();
                // The connecting state and progress are set before the checks, so every early exit
                // below resets both.
                this.ConnectStatus = ConnectStatus.Connecting;
                IsProgressEnabled = true;
                if (IsNetworkUnavailable())
                {
                    MessageBox.Show(this, "您的网络环境异常，请重启一下，如若还有问题，请咨询技术人员", "提示", MessageBoxButton.OK);
                    IsProgressEnabled = false;   
                    this.ConnectStatus = ConnectStatus.None;
                    return;
                }
                if (VerfyDataBeforeUpload(XmlFilePath))
                {
                    // The upload copy goes in the same folder as the chosen file, with Cpcode in
                    // front of the base name when OSS upload is on.
                    myUpload.uploadFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(XmlFilePath),
                        (TOAD_FrameworkInfomation.UploadOSS ? Cpcode + "" : "")
                        + System.IO.Path.GetFileNameWithoutExtension(XmlFilePath)
                        + ""
                        + System.IO.Path.GetExtension(XmlFilePath));
                    CopyUploadFile(XmlFilePath, myUpload.uploadFile, true);
                    Konghu = true;
                    myUpload.isUploading = true;
                    // The upload runs on a thread-pool task, and dealTask is attached as a
                    // continuation, so it runs when Upload finishes, whether it succeeded or
                    // threw.
                    Task.Factory.StartNew(new Action(myUpload.Upload)).ContinueWith(new Action<Task>(myUpload.dealTask));
                }
                else
                {
                    IsProgressEnabled = false;   
                    this.ConnectStatus = ConnectStatus.None;
                }
            }
            catch (Exception ex)
            {
                // On failure the UI state is reset and the copy made for upload is deleted; an
                // error while deleting is swallowed so it cannot hide the logged one.
                Logger.Writer.Error(ex.ToString());
                IsProgressEnabled = false;
                this.ConnectStatus = ConnectStatus.None;
                try
                {
                    if (File.Exists(myUpload.uploadFile))
                    {
                        File.Delete(myUpload.uploadFile);
                    }
                }
                catch
                {

                }
            }
        }

        private void ShowMessageBox(string message)
        {
            // Dispatcher.Invoke runs the dialog on the UI thread and blocks the caller until it
            // closes, so the upload task can call this method safely.
            Dispatcher.Invoke(new Action(() =>
            {
                MessageBox.Show(this, message, "提示", MessageBoxButton.OK);
            }), new object[0]);
        }

        private void ShowInfoMessage(string message)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                MessageBox.Show(this, message, "提示", MessageBoxButton.OK);
            }), new object[0]);
        }
        
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // channelParam is cleared and the window closed only when the user confirms with OK.
            if (MessageBox.Show(this, "是否确认退出？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                channelParam = null;
                this.Close(this, EventArgs.Empty);
            }
        }


    }
}
