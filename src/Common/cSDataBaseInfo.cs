using System.Collections.Generic;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 消息信息类
    /// </summary>
    public partial class SVMsgInfo
    {
        /// <summary>
        /// 申报ID
        /// </summary>
        public string sbId { get; set; }

        /// <summary>
        /// 消息来源
        /// </summary>
        public string xxly { get; set; }

        /// <summary>
        /// 银行ID
        /// </summary>
        public string yhId { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>
        public string qyId { get; set; }

        /// <summary>
        /// 业务ID
        /// </summary>
        public string ywId { get; set; }

        /// <summary>
        /// 申报年月
        /// </summary>
        public string sbYm { get; set; }

        /// <summary>
        /// 申报批次
        /// </summary>
        public string sbPc { get; set; }

        /// <summary>
        /// 信息ID
        /// </summary>
        public string msgId { get; set; }

        /// <summary>
        /// 信息标题
        /// </summary>
        public string msgTitle { get; set; }

        /// <summary>
        /// 信息内容
        /// </summary>
        public string msgContent { get; set; }

        /// <summary>
        /// 链接URL
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string msgNote { get; set; }

        /// <summary>
        /// 业务类型  此处只做信息分类用
        /// </summary>
        public string ywType { get; set; }


        /// <summary>
        /// 操作时间
        /// </summary>
        public string opDate { get; set; }

        /// <summary>
        /// 留空标识
        /// </summary>
        public string flag { get; set; }

        /// <summary>
        /// 默认构造
        /// </summary>
        public SVMsgInfo()
        {
            // Every instance runs InitialSVMsgInfo before any property is set, including one built
            // by a serializer or an object initializer through this parameterless constructor.
            // Whatever it assigns therefore acts only as a default, and later assignments
            // overwrite it. Keep this call first if more setup is added here.
            InitialSVMsgInfo(this);
        }
    }

    /// <summary>
    /// 交互数据信息类
    /// </summary>
    public partial class JQDataInfo
    {
        /// <summary>
        /// 信息ID
        /// </summary>
        public string msgId { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>
        public string qyId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string yhId { get; set; }

        /// <summary>
        /// 留空标识
        /// </summary>
        public string flag { get; set; }

        /// <summary>
        /// 业务ID
        /// </summary>
        public string ywId { get; set; }

        /// <summary>
        /// 申报月份
        /// </summary>
        public string sbYm { get; set; }

        /// <summary>
        /// 申报批次
        /// </summary>
        public string sbPc { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string ywType { get; set; }

        /// <summary>
        /// 操作日期格式化
        /// </summary>
        public string opDateFormat { get; set; }

        /// <summary>
        /// 通知书日期格式化
        /// </summary>
        public string tzDateFormat { get; set; }

        /// <summary>
        /// md5校验位
        /// </summary>
        public Dictionary<string, string> md5Sign { get; set; }


        /// <summary>
        /// 默认构造
        /// </summary>
        public JQDataInfo()
        {
            // InitialJQDataInfo runs on the new instance before any caller assignment, including
            // to md5Sign. Values set afterwards replace what it sets. Code reading md5Sign should
            // not assume more than this call establishes.
            InitialJQDataInfo(this);
        }
    }

    /// <summary>
    /// 不规范单据明细信息
    /// </summary>
    public partial class InvNoBgd
    {
        /// <summary>
        /// 不规范单据单号
        /// </summary>
        public string bgdNo { get; set; }

        /// <summary>
        /// 不规范单据来款日期
        /// </summary>
        public string ljDate { get; set; }

        /// <summary>
        /// 不规范单据合同号
        /// </summary>
        public string htNo { get; set; }

        /// <summary>
        /// 发票号
        /// </summary>
        public string invNo { get; set; }

        /// <summary>
        /// 特殊标识位
        /// </summary>
        public string tsFlag { get; set; }

        /// <summary>
        /// 默认构造
        /// </summary>
        public InvNoBgd()
        {
            // InitialInvNoBgd runs before any property assignment, so object initializers and
            // deserializers overwrite its values rather than the reverse.
            InitialInvNoBgd(this);
        }
    }

}
