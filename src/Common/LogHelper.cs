/*
 * Sends business log lines to the shared Logger.Writer at Error, Warn or Info level, chosen from
 * an ErrorMesType, with the sender's runtime type name in front; it also exposes the writer itself
 * and a token that changes with the day.
 */
using System;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 业务日志：写入 Logger.Writer
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 日志信息类型
        /// </summary>
        public enum ErrorMesType
        {
            Exception,
            Warning,
            Information
        }

        /// <summary>
        /// 调试日志写入器（即 Logger.Writer）
        /// </summary>
        public static Logger LogTextWritterDebug
        {
            get { return Logger.Writer; }
        }

        /// <summary>
        /// 企业端接口令牌：应用密钥加当天日期的MD5
        /// </summary>
        public static string MD5
        {
            // Recomputed on every read; because the date part is yyyyMMdd in local time, the token
            // changes at local midnight.
            get { return BizFunction.StringToMD5Hash("YOUR_APP_SECRET" + DateTime.Now.ToString("yyyyMMdd"), 0); }
        }

        /// <summary>
        /// 按类型写日志，注明来源类型
        /// </summary>
        public static void WriteLogMes(ErrorMesType type, object sender, string message)
        {
            // A null sender gives an empty prefix, so the line starts with the full-width colon
            // (e.g. "：timeout"); a Button sender gives "Button：timeout".
            string text = string.Format("{0}：{1}", sender == null ? string.Empty : sender.GetType().Name, message);
            switch (type)
            {
                case ErrorMesType.Exception:
                    Logger.Writer.Error(text);
                    break;
                case ErrorMesType.Warning:
                    Logger.Writer.Warn(text);
                    break;
                // Information and any value outside the enum both log at Info level.
                default:
                    Logger.Writer.Info(text);
                    break;
            }
        }
    }
}
