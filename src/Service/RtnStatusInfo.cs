/*
 * Return status of a reply as a code and message string pair, stored unchanged with no validation.
 */
using System.Xml.Serialization;
using System.Web.Services;

namespace IXTATIX.Client.Service
{
    public class RtnStatusInfo
    {
        private string rtnCode;
        public string RTN_CODE { get { return rtnCode; } set { rtnCode = value; } }

        private string rtnMsg;
        public string RTN_MSG { get { return rtnMsg; } set { rtnMsg = value; } }
    }
}
