/*
 * Header of a service message: channel, transaction id, code, token, sequence and date as plain
 * strings, plus nested objects for return status, paging data and extension fields. The nested
 * objects are only stored and returned, and they start null, so callers create them before setting
 * their members.
 */
using System.Xml.Serialization;
using System.Web.Services;

namespace IXTATIX.Client.Service
{
    public class Head
    {
        private string channelId;
        public string CHANNEL_ID { get { return channelId; } set { channelId = value; } }

        private string tranId;
        public string TRAN_ID { get { return tranId; } set { tranId = value; } }

        private string tranSwCode;
        public string TRAN_SWCODE { get { return tranSwCode; } set { tranSwCode = value; } }

        private string tranToken;
        public string TRAN_TOKEN { get { return tranToken; } set { tranToken = value; } }

        private string tranSeq;
        public string TRAN_SEQ { get { return tranSeq; } set { tranSeq = value; } }

        private string tranDate;
        public string TRAN_DATE { get { return tranDate; } set { tranDate = value; } }
        
        /// <summary>
        /// Stays null until assigned, so reading RTN_STATUS_INFO.RTN_CODE on a new Head throws
        /// NullReferenceException.
        /// </summary>
        private RtnStatusInfo rtnStatusInfo;
        public RtnStatusInfo RTN_STATUS_INFO { get { return rtnStatusInfo; } set { rtnStatusInfo = value; } }

        private RtnDataInfo rtnDataInfo;
        public RtnDataInfo RTN_DATA_INFO { get { return rtnDataInfo; } set { rtnDataInfo = value; } }

        private Expand expand;
        public Expand EXPAND { get { return expand; } set { expand = value; } }
    }
}
