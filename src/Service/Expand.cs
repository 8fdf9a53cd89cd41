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

        private string command;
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
    }
}
