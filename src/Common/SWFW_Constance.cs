namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 服务配置：程序 .config 的 appSettings 中以前缀（如 "BraviVia_"）开头的各项
    /// </summary>
    public class SWFW_Constance
    {
        public string Code { get; set; }
        public string KakPWD { get; set; }
        public string QYLX { get; set; }
        public string HGDM { get; set; }
        /// <summary>
        /// 启动后显示窗口的分钟数
        /// </summary>
        public int ServiceStartTime { get; set; }
    }
}
