/*
 * Holds the extension data of a service message: command, result code and text, key, time range,
 * file names and request details. Alias properties marked JsonIgnore read and write the same
 * backing fields as COMMAND, CODE, MSG, START_TIME and END_TIME. Newtonsoft.Json therefore carries
 * each of those values only under its upper-case name, while code can use any alias. SetERROR and
 * SetContent are shorthand setters for CODE and MSG.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Web.Services;
using Newtonsoft.Json;

namespace IXTATIX.Client.Service
{
    public class Expand
    {
        private string cpCode;
        public string CPCODE { get { return cpCode; } set { cpCode = value; } }

        private string code;
        public string CODE { get { return code; } set { code = value; } }

        private string msg;
        public string MSG { get { return msg; } set { msg = value; } }

        internal string command;
        public string COMMAND { get { return command; } set { command = value; } }

        private string key;
        public string KEY { get { return key; } set { key = value; } }

        private string startTime;
        public string START_TIME { get { return startTime; } set { startTime = value; } }

        private string endTime;
        public string END_TIME { get { return endTime; } set { endTime = value; } }

        /// <summary>
        /// The list starts null and the setter stores the given list reference, so a caller must
        /// assign a list before adding file names through FILE.
        /// </summary>
        private List<string> files;
        public List<string> FILE { get { return files; } set { files = value; } }

        /// <summary>
        /// 请求、客户端与操作的附加信息
        /// </summary>
        public string SerialNo { get; set; }
        public string Parameter { get; set; }
        public string ClientId { get; set; }
        public string Remark { get; set; }
        public string Sequence { get; set; }
        public string request_id { get; set; }
        public string Login { get; set; }

        /// <summary>
        /// 登录信息获取、验证与远程访问的结果
        /// </summary>
        public string dzsw_status { get; set; }
        public string dzsw_result { get; set; }

        /// <summary>
        /// 指令（COMMAND）的其它写法：定时下载写作 IsAuto，手动查询写作 FrmName
        /// </summary>
        [JsonIgnore] public string Command { get { return COMMAND; } set { COMMAND = value; } }
        /// <summary>
        /// All three aliases share the command field, so the last write wins: after IsAuto = "1"
        /// and then FrmName = "Q", COMMAND, Command and IsAuto all return "Q".
        /// </summary>
        [JsonIgnore] public string IsAuto { get { return COMMAND; } set { COMMAND = value; } }
        [JsonIgnore] public string FrmName { get { return COMMAND; } set { COMMAND = value; } }

        /// <summary>
        /// 结果码（CODE）与结果信息（MSG）的其它写法
        /// </summary>
        [JsonIgnore] public string ResultCode { get { return CODE; } set { CODE = value; } }
        /// <summary>
        /// VERSION and GetCookieNum share CODE with ResultCode, so a version, a cookie count and a
        /// result code cannot be held at the same time.
        /// </summary>
        [JsonIgnore] public string VERSION { get { return CODE; } set { CODE = value; } }
        [JsonIgnore] public string GetCookieNum { get { return CODE; } set { CODE = value; } }
        [JsonIgnore] public string ResultMessage { get { return MSG; } set { MSG = value; } }
        [JsonIgnore] public string ResultDesc { get { return MSG; } set { MSG = value; } }
        /// <summary>
        /// Every message alias here overwrites the same MSG value, CWXX and GetCookieErrMsg
        /// included.
        /// </summary>
        [JsonIgnore] public string CWXX { get { return MSG; } set { MSG = value; } }
        [JsonIgnore] public string GetCookieErrMsg { get { return MSG; } set { MSG = value; } }
        [JsonIgnore] public string Message { get { return MSG; } set { MSG = value; } }

        /// <summary>
        /// 起止时间（START_TIME、END_TIME）的其它写法
        /// </summary>
        [JsonIgnore] public string StartDate { get { return START_TIME; } set { START_TIME = value; } }
        /// <summary>
        /// Start and end aliases go through START_TIME and END_TIME, and their values stay strings
        /// with no parsing or format check.
        /// </summary>
        [JsonIgnore] public string SDate { get { return START_TIME; } set { START_TIME = value; } }
        [JsonIgnore] public string EndDate { get { return END_TIME; } set { END_TIME = value; } }
        [JsonIgnore] public string EDate { get { return END_TIME; } set { END_TIME = value; } }

        /// <summary>
        /// 设置结果码（CODE）
        /// </summary>
        public void SetERROR(string code)
        {
            // Same effect as setting CODE or any of its aliases directly.
            CODE = code;
        }

        /// <summary>
        /// 设置结果信息（MSG）
        /// </summary>
        public void SetContent(string content)
        {
            // Overwrites whatever MSG held, including text set through an alias.
            MSG = content;
        }
    }
}
