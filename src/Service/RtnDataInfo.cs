/*
 * Paging data for a reply: the total page count and the current page number, both kept as strings
 * with no range check.
 */
using System.Xml.Serialization;
using System.Web.Services;

namespace IXTATIX.Client.Service
{
    public class RtnDataInfo
    {
        private string pageTotalNum;
        public string PAGE_TOTAL_NUM { get { return pageTotalNum; } set { pageTotalNum = value; } }

        private string pageNum;
        public string PAGE_NUM { get { return pageNum; } set { pageNum = value; } }
    }
}
