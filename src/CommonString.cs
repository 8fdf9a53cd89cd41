/*
 * Fixed status texts for declaration downloads; 解密报关单号为空 ends with a colon so callers can append
 * the value.
 */
namespace IXTATIX.Client
{
    /// <summary>
    /// 下载报关单时的提示文字
    /// </summary>
    public static class CommonString
    {
        public const string 下载报关单列表登录 = "下载报关单列表失败，正在重新登录";
        public const string 没有查询到数据 = "没有查询到数据";
        public const string 解密报关单号为空 = "解密报关单号为空：";
        public const string 重新登录 = "登录已失效，请重新登录";
    }
}
