/*
 * Holds the helper objects MainWindow uses to carry out single steps on its own state. Each
 * context object carries the window plus the values one step needs, and one method then acts on
 * the window's lists, timers and threads. Log entries are put at the top of one of two display
 * lists and are also sent to the logger. The update prompt either restarts the server check on a
 * pool thread or closes the window. The start context either halts automation after a failed
 * serial check, or queues or loads work and then launches the download thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IXTATIX.Client.Common;
using System.Collections.ObjectModel;
using IXTATIX.Client.Log;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows.Forms.Integration;
using System.Windows.Controls.Primitives;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using IXTATIX.Client.Service;
using Microsoft.Win32;
using System.Windows.Threading;
using IXTATIX.Client.PopupWindow;

namespace IXTATIX.Client
{
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        private sealed class LogAppendContext
        {
            public bool isDetail; public LogLevel level; public MainWindow window; public System.Windows.Media.SolidColorBrush colour; public string message;

            /// <summary>
            /// Routing goes by level: a non-detail Info entry goes to LogDetailData and an Operate
            /// entry goes to LogData. Anything else, including a detail Info entry, reaches only
            /// the logger call at the end.
            /// </summary>
            internal void Append()
            {
                if (!this.isDetail && this.level == LogLevel.Info)
                {
                    // New entries are inserted at index 0, so First is the previous newest entry.
                    // Its <br/> markers are removed so that only the newest entry keeps them.
                    if (this.window.LogDetailData.Count > 0)
                    {
                        this.window.LogDetailData.First<DisPlayLogData>().DisPlayInfo = this.window.LogDetailData.First<DisPlayLogData>().DisPlayInfo.Replace("<br/>", "");
                    }
                    // The stored text is the current display time, a colon, then the message.
                    this.window.LogDetailData.Insert(0, new DisPlayLogData
                    {
                        DisPlayColour = this.colour,
                        DisPlayInfo = string.Format("{0}:{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), this.message)
                    });
                }
                else if (this.level == LogLevel.Operate)
                {
                    if (this.window.LogData.Count > 0)
                    {
                        this.window.LogData.First<DisPlayLogData>().DisPlayInfo = this.window.LogData.First<DisPlayLogData>().DisPlayInfo.Replace("<br/>", "");
                    }
                    // When the message contains "Start", the timestamp is left empty, so the text
                    // begins with the colon; for example, "Start job" is stored as ":Start job".
                    this.window.LogData.Insert(0, new DisPlayLogData
                    {
                        DisPlayColour = this.colour,
                        DisPlayInfo = string.Format("{0}:{1}", this.message.Contains("Start") ? "" : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), this.message)
                    });
                    // The first-run placeholder is shown only while logData is null or empty.
                    // This check runs on every Operate entry.
                    if (this.window.logData == null || this.window.logData.Count == 0)
                    {
                        this.window.FirstBgdlogDisplay = Visibility.Visible;
                    }
                    else
                    {
                        this.window.FirstBgdlogDisplay = Visibility.Collapsed;
                    }
                }
                // This runs for every level. The logged text has all <br/> markers removed, and
                // the colour is passed as the brush's string form.
                Logger.Writer.Log(this.message.Replace("<br/>", ""), this.level, this.colour.ToString());
            }
        }

        private sealed class UpdatePromptContext
        {
            public MainWindow window; public string serverUrl;

            internal void Show()
            {
                this.window.ShowMainWindow();
                // Trailing slashes are trimmed from the server URL so that the download path is
                // joined with exactly one slash.
                PopupPortWaring popup = new PopupPortWaring("请下载最新版本至" + this.serverUrl.TrimEnd('/') + "/download/ToolServer.exe运行");
                popup.Owner = this.window;
                // ShowDialog returns a nullable bool, so only true continues. False or null closes
                // the main window.
                if (popup.ShowDialog() == true)
                {
                    // CheckToolServer runs on a pool thread so the UI thread is not blocked.
                    Task.Factory.StartNew(new Action(this.window.CheckToolServer));
                }
                else
                {
                    this.window.Close(null, null);
                }
            }
        }

        private sealed partial class WorkStartContext
        {
            public MainWindow window; public bool addRecord; public DateTime startDate; public DateTime endDate;

            internal void Start()
            {
                // The branch below tests Serial_no_flag, not this return value.
                if (MainWindow.IsCheckSerial())
                {
                    this.window.REAQjp0Ndg();
                }
                // The wait image is cleared before either path is taken.
                this.window.WaitImg = false;
                // If the serial check failed, the code turns off auto-download, writes ZWT_ID into
                // the ini file, and passes an empty list to HnBGD_UP. It then returns before any
                // worker thread is started.
                if (!TOAD_FrameworkInfomation.Serial_no_flag)
                {
                    this.window.TimerStop();
                    this.window.StopKak_Check_AutoBefore_Timer();
                    this.window.StopKak_Check_BeforeHour_Timer();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.CODE = 0.ToString();
                    TOAD_FrameworkInfomation.BGD_Up_Expand.MSG = "校验失败";
                    this.window.ConfigInfo.AutoDown = false;
                    // AutoDown was set to false on the line above, so this always selects the
                    // second header text.
                    this.window.AutoDownHeader = (this.window.ConfigInfo.AutoDown ? "详情日志无数据" : "详情日志界面无显示");
                    IniFile iniFile = new IniFile();
                    iniFile.IniWriteValue("BASE_INFO", "ZWT_ID", CommonHelper.DESDecrypt(""), TOAD_FrameworkInfomation.IniFilePath);
                    this.window.HnBGD_UP(new List<string>(), null);
                    return;
                }
                // When addRecord is true, one request dictionary is appended to downloadQueue and
                // the existing data is kept. When it is false, BgdNoToDownload is cleared and the
                // data is loaded for startDate to endDate.
                if (this.addRecord)
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary["API_CODE"] = "1010-BGD-UPLOAD";
                    dictionary["serial_no"] = "已验证";
                    // RQ and RQ1 come from separate DateTime.Now calls.
                    dictionary["RQ"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    dictionary["RQ1"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    this.window.downloadQueue.Add(dictionary);
                }
                else
                {
                    TOAD_FrameworkInfomation.BgdNoToDownload = string.Empty;
                    this.window.InitData(this.startDate, this.endDate);
                }
                // isTaxLoggedIn is reset before the new thread starts, so doCmd begins from that
                // state.
                this.window.isTaxLoggedIn = false;
                // The new Thread replaces whatever downloadThread previously referred to.
                this.window.downloadThread = new Thread(new ThreadStart(this.window.doCmd));
                this.window.downloadThread.IsBackground = true;
                // SetApartmentState must be called before Start, otherwise it throws. As a
                // background thread, it does not keep the process alive once foreground threads
                // end.
                this.window.downloadThread.SetApartmentState(ApartmentState.STA);
                this.window.downloadThread.Start();
            }
        }

        /// <summary>
        /// 出口退税管理功能
        /// </summary>
        public partial class ModelDataXML
        {
            /// <summary>
            /// Every paging and date field is kept as a string.
            /// 报关单列表查询的条件：查询类型、页号、报文ID、报关单号、序列号、报关单类型、已下载的最大报关单号
            /// </summary>
            public string QueryType { get; set; }
            /// <summary>
            /// The page number is held as text, like every other condition here.
            /// </summary>
            public string PageNo { get; set; }
            public string XmlId { get; set; }
            public string BgdH { get; set; }
            public string Seqno { get; set; }
            public string BgdT { get; set; }
            public string XzMaxBgdH { get; set; }

            /// <summary>
            /// 序列化为查询请求的 JSON 报文
            /// </summary>
            public string serializeToJSON()
            {
                // This passes this instance to the outer class's SerializeObject and returns that
                // string.
                return SerializeObject(this);
            }
        }

        /// <summary>
        /// 出口退税管理功能,弹窗使用
        /// </summary>
        public class ModelDataDetails
        {
            /// <summary>
            /// The lower-case property names stand as written, so anything that maps this class by
            /// property name sees exactly these names.
            /// </summary>
            public string entryId { get; set; }
            public string decType { get; set; }
        }
    }
}
