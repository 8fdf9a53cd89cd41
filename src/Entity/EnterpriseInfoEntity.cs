namespace IXTATIX.Client.Entity
{
    /// <summary>
    /// 税控盘中的企业基本信息
    /// </summary>
    public class EnterpriseInfoEntity
    {
        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string EnterpriseName { get; set; }

        /// <summary>
        /// 统一社会信用代码
        /// </summary>
        public string SocialCreditCode { get; set; }

        /// <summary>
        /// 主管税务机关代码
        /// </summary>
        public string AreaCode { get; set; }

        /// <summary>
        /// 登记注册类型
        /// </summary>
        public string AreaName { get; set; }
    }
}
