/*
 * Holds static state shared across one download run. QueryFailList is filled elsewhere with month
 * intervals. DownloadBGD extends the end date to the last interval's RQ1, logs the run, clears
 * firstQuery and passes the whole range to the registered MainWindow's StartWork. Window must be
 * set before DownloadBGD is called.
 */
using System;
using System.Collections.Generic;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;

namespace IXTATIX.Client
{
    /// <summary>
    /// 报关单下载线程：记录本次查询的各月区间，按整个区间启动主窗口的队列下载
    /// （序列号校验 → 排队 → doCmd 逐条下载 → HnBGD_UP 上传）
    /// </summary>
    public static class THREAD_ThreadWork
    {
        /// <summary>
        /// 本次查询的各月区间（RQ、RQ1）
        /// </summary>
        public static List<Dictionary<string, string>> QueryFailList = new List<Dictionary<string, string>>();

        /// <summary>
        /// 本次查询的区间数与总数
        /// </summary>
        public static int nCurrentRecordQuery;
        public static decimal totalcountGDan;

        /// <summary>
        /// 本次查询尚未开始下载
        /// </summary>
        public static bool firstQuery;

        /// <summary>
        /// 执行下载的主窗口（主窗口初始化时登记）
        /// </summary>
        internal static MainWindow Window;

        /// <summary>
        /// 下载报关单：beginDate、endDate 为首个区间（没有区间时为查询的起止日期），otherCond 为按报关单号下载
        /// </summary>
        public static void DownloadBGD(string beginDate, string endDate, ActionCommand command, bool otherCond)
        {
            // 区间到最后一个月份的结束日期
            if (QueryFailList.Count > 0)
            {
                // For example, with three intervals beginDate is kept and endDate becomes the
                // third interval's RQ1, so one StartWork call covers all of them.
                endDate = QueryFailList[QueryFailList.Count - 1]["RQ1"];
            }
            Logger.Writer.Info(string.Format("{0}：{1} 至 {2}，共 {3} 个区间", command, beginDate, endDate, totalcountGDan));
            firstQuery = false;
            // DateTime.Parse uses the current culture and throws FormatException for text it
            // cannot parse.
            Window.StartWork(otherCond, DateTime.Parse(beginDate), DateTime.Parse(endDate));
        }
    }
}
