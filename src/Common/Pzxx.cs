namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 缓存的配置的信息
    /// </summary>
    public class Pzxx
    {
        /// <summary>
        /// 企业ID
        /// </summary>
        public string qyId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string yhId { get; set; }
        /// <summary>
        /// 企业登记号
        /// </summary>
        public string nsrdjNo { get; set; }
        /// <summary>
        /// 企业社会信用代码
        /// </summary>
        public string shxyNo { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string cpcode { get; set; }
        /// <summary>
        /// 企业名称
        /// </summary>
        public string qyMc { get; set; }
        /// <summary>
        /// 企业类型
        /// </summary>
        public string qyLx { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string tel { get; set; }
        /// <summary>
        /// 发票类型
        /// </summary>
        public string invType { get; set; }
        /// <summary>
        /// 开户密码
        /// </summary>
        public string kakmm { get; set; }
        /// <summary>
        /// 企业变更单地址
        /// </summary>
        public string qybgddzxz { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string dzyx { get; set; }
        /// <summary>
        /// 综合服务平台密码
        /// </summary>
        public string zhfwptmm { get; set; }
        /// <summary>
        /// 系统参数-一般纳税人核销规则
        /// </summary>
        public string hlgz { get; set; }
        /// <summary>
        /// 服务器端时间
        /// </summary>
        public string fwqdsj { get; set; }
        /// <summary>
        /// 上次申报时间
        /// </summary>
        public string scsbssq { get; set; }
        /// <summary>
        /// 通知信息下拉显示类型(已登录、登录登出都要显示,已登录显示N、登录登出都显示显示ALL)
        /// </summary>
        public string notyfyType { get; set; }
        /// <summary>
        /// 税控盘密码
        /// </summary>
        public string skpmm { get; set; }
        /// <summary>
        /// 是否为初次登录
        /// </summary>
        public string isInit { get; set; }
        /// <summary>
        /// 提前申报日期
        /// </summary>
        public string tqday { get; set; }
        /// <summary>
        /// 下载时间
        /// </summary>
        public string xztime { get; set; }
        /// <summary>
        /// 机器标识
        /// </summary>
        public string appUuid { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string userName { get; set; }
        /// <summary>
        /// 最后一次下发变更单版本号
        /// </summary>
        public string lastDlbgdYm { get; set; }
        /// <summary>
        /// 平台数据下载
        /// </summary>
        public string xthxsb { get; set; }
        /// <summary>
        /// 企业端配置：通道编码、名称、通讯方式、企业地址、核对快照日期
        /// </summary>
        public string QPTdrbm { get; set; }
        public string QTdrbm { get; set; }
        public string QPTdrmc { get; set; }
        public string CommunicationWay { get; set; }
        public string EnterpriseURL { get; set; }
        public string CollateSnapshotDate { get; set; }
        /// <summary>
        /// 企业端配置：比对、模式、附件同步、申报出库模块、Kafka（文本形式的数字或标志）
        /// </summary>
        public string IsEp3dComparison { get; set; }
        public string MoniMode { get; set; }
        public string MaxFjShGs { get; set; }
        public string DqFjShBs { get; set; }
        public string ShcwModelHanding { get; set; }
        public string OpenKafkaCloudService { get; set; }
        public string KafkaBootstrapServers { get; set; }
    }
}
