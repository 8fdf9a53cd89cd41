/*
 * Formats an error as the code in brackets, followed directly by message and detail, e.g.
 * "[ER005]" + message + detail.
 */
namespace IXTATIX.Client
{
    /// <summary>
    /// 错误信息：错误代码、说明与详情
    /// </summary>
    public static class ERR_CodeHandler
    {
        public static string GetErrorInfo(string errorCode, string message, string detail)
        {
            return string.Format("[{0}]{1}{2}", errorCode, message, detail);
        }
    }
}
