using System.Collections.Generic;
using System.Xml.Serialization;
using System.Web.Services;

namespace IXTATIX.Client.Service
{
    /// <summary>
    /// Extra command or file details. Times are strings with no format enforced here.
    /// </summary>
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
        /// Serialized as repeated FILE elements without a wrapper; null leaves FILE out entirely.
        /// </summary>
        private List<string> files;
        public List<string> FILE { get { return files; } set { files = value; } }

        /// <summary>
        /// 请求、客户端与操作的附加信息
        /// </summary>
        public string SerialNo { get; set; }
        public string Parameter { get; set; }
        public string ClientId { get; set; }
        public string IsAuto { get; set; }
        public string Remark { get; set; }
        public string Sequence { get; set; }
        public string FrmName { get; set; }
        public string request_id { get; set; }
        public string VERSION { get; set; }
        public string Login { get; set; }

        /// <summary>
        /// 登录信息获取、验证与远程访问的结果
        /// </summary>
        public string GetCookieNum { get; set; }
        public string GetCookieErrMsg { get; set; }
        public string CWXX { get; set; }
        public string dzsw_status { get; set; }
        public string dzsw_result { get; set; }

        /// <summary>
        /// 设置结果码（CODE）
        /// </summary>
        public void SetERROR(string code)
        {
            CODE = code;
        }

        /// <summary>
        /// 设置结果信息（MSG）
        /// </summary>
        public void SetContent(string content)
        {
            MSG = content;
        }
    }
}
