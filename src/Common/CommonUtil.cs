using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// 记录方法的错误信息
        /// </summary>
        public static void WriteErrorLog(string methodName, string message)
        {
            Logger.Writer.Error(methodName + "：" + message);
        }
    }
}
