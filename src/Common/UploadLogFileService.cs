using System;
using System.IO;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    public class UploadLogFileService
    {
        /// <summary>
        /// 错误日志记录
        /// </summary>
        private ExceptionRecorder exceptionRecorder = new ExceptionRecorder();

        /// <summary>
        /// 上传日志文件
        /// </summary>
        /// <param name="configEntity">纳税人信息对象</param>
        /// <param name="message">报文</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool UploadLogFile(ConfigEntity configEntity,string message,string typeId)
        {
            // The prefix comes from the global configuration, not from configEntity. An empty code
            // gives no prefix and no underscore.
            string dka_code = string.IsNullOrEmpty(ConfigurationInfo.CfgEntity.HGDM) ? "" : ConfigurationInfo.CfgEntity.HGDM + "_";//纳税人编码
            // The log is read from the file the Logger writes (Logger.Writer.File); sendFileName is only
            // the name the upload carries.
            string sendFileName = "IXTATIX_" + dka_code + DateTime.Now.ToString("yyyyMMdd") + "_TSSBLOG";//当天的日志文件名
            string logText = GetLastFileName(Logger.Writer.File);//读取日志文件内容
            if (logText == null)
            {
                return false;
            }
            // Only the upload name changes. Date plus seconds go before the suffix, e.g.
            // IXTATIX_<code>_<yyyyMMdd><yyyyMMddss>_TSSBLOG.
            sendFileName = sendFileName.Replace("_TSSBLOG", DateTime.Now.ToString("yyyyMMddss") + "_TSSBLOG");//上传文件名
            return BusinessDataBiz.SaveSuggestPost(configEntity, message, sendFileName, logText, typeId);
        }

        /// <summary>
        /// 读取日志文件内容
        /// </summary>
        /// <param name="strDirectory">日志文件的路径</param>
        /// <returns>日志文件内容，文件不存在时为 null</returns>
        private string GetLastFileName(string strDirectory)
        {
            if (false == File.Exists(strDirectory))
            {
                Logger.Writer.Error("日志文件路径不存在。");
                return null;
            }
            return File.ReadAllText(strDirectory);
        }
    }
}
