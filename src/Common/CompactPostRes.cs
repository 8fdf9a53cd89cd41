using System.Collections.Generic;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 服务器接口的通用返回结构
    /// </summary>
    public class CompactPostRes
    {
        /// <summary>
        /// 返回码（序列号、报关单等接口 200 成功；短信接口 0 成功）
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// 同一返回码的另一写法（企业配置、消息提醒的调用方读此名）
        /// </summary>
        public int Code { get { return code; } set { code = value; } }

        /// <summary>
        /// 同一返回码（消息提醒、更多管理查询读此名）
        /// </summary>
        public int HttpStatusCode { get { return code; } set { code = value; } }

        /// <summary>
        /// 同一返回码（主服务器签名列表查询读此名）
        /// </summary>
        public int returncode { get { return code; } set { code = value; } }

        /// <summary>
        /// 返回信息
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 返回数据：消息提醒、更多管理为 JSON 文本；企业配置查询时由 Result 解析为 Pzxx
        /// </summary>
        public dynamic Data { get; set; }

        /// <summary>
        /// 企业配置查询返回的 JSON 文本
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 不规范单据列表（由 Data 解析）
        /// </summary>
        public List<InvNoBgd> InvNoBgdNoList { get; set; }

        /// <summary>
        /// 消息列表（由 Data 解析）
        /// </summary>
        public List<SVMsgInfo> SVMsgInfo { get; set; }

        /// <summary>
        /// 签名任务数据 JSON 文本
        /// </summary>
        public string JQRw_data { get; set; }

        /// <summary>
        /// 签名任务列表（由 JQRw_data 解析）
        /// </summary>
        public List<JQDataInfo> JQDataInfo { get; set; }

        /// <summary>
        /// 序列号查询结果：剩余次数与到期日
        /// </summary>
        public SerialPostRes SerialPostRes { get; set; }
    }

    /// <summary>
    /// 序列号查询的授权信息
    /// </summary>
    public class SerialPostRes
    {
        /// <summary>
        /// 剩余次数
        /// </summary>
        public int dataCount { get; set; }

        /// <summary>
        /// 到期日
        /// </summary>
        public string endDate { get; set; }
    }
}
