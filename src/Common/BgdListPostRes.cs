namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 返回结构体
    /// </summary>
    public class BgdListPostRes
    {
        /// <summary>
        /// 变单数据
        /// </summary>
        public string bgdList { get; set; }
    }
}
