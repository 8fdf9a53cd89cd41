/*
 * Decrypts configuration values; null or empty input maps straight to an empty string without
 * calling BizFunction.DESDecrypst.
 */
using IXTATIX.Client.Common;

namespace IXTATIX.Client
{
    /// <summary>
    /// 配置值的解密（3DES，密钥 TOAD_FrameworkInfomation.KEY）
    /// </summary>
    public static class CommonHelper
    {
        public static string DESDecrypt(string data)
        {
            return string.IsNullOrEmpty(data) ? string.Empty : BizFunction.DESDecrypst(data, TOAD_FrameworkInfomation.KEY);
        }
    }
}
