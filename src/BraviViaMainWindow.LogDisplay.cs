/*
 * Shows a log message in one of two newest-first display lists, chosen by level, and always passes
 * it to the log writer. Info messages go to the detail list unless hidden, Operate messages go to
 * the main list, and other levels reach only the writer.
 */
using System;
using System.Linq;
using System.Windows.Media;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;

namespace IXTATIX.Client
{
    public partial class BraviViaMainWindow : System.ComponentModel.INotifyPropertyChanged
    {
        //日志显示
        private void showDAT(string message, LogLevel logLevel, SolidColorBrush brush, bool hideDetail)
        {
            if (!hideDetail && logLevel == LogLevel.Info)
            {
                // Clearing [LATEST] from the current top entry before inserting means only the
                // newest entry can keep that marker.
                if (this.LogDetailData.Count > 0)
                {
                    this.LogDetailData.First().DisPlayInfo = this.LogDetailData.First().DisPlayInfo.Replace("[LATEST]", "");
                }
                this.LogDetailData.Insert(0, new DisPlayLogData { DisPlayColour = brush, DisPlayInfo = string.Format("[{0}] {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message) });
            }
            else if (logLevel == LogLevel.Operate)
            {
                if (this.LogData.Count > 0)
                {
                    this.LogData.First().DisPlayInfo = this.LogData.First().DisPlayInfo.Replace("[LATEST]", "");
                }
                // A message containing [NOTIME] gets an empty timestamp, shown as "[] text", and
                // keeps the marker in its text.
                this.LogData.Insert(0, new DisPlayLogData { DisPlayColour = brush, DisPlayInfo = string.Format("[{0}] {1}", message.Contains("[NOTIME]") ? "" : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message) });
            }
            // The writer gets the text without [LATEST] and the brush as a string.
            Logger.Writer.Log(message.Replace("[LATEST]", ""), logLevel, brush.ToString());
        }
    }
}
