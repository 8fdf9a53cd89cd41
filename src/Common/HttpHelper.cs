/*
 * Computes a request signature as an HMAC-MD5 over the UTF-8 bytes of the data, keyed with the
 * UTF-8 bytes of key.
 */
using System.Security.Cryptography;
using System.Text;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 请求签名
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 以 key 对 UTF8 文本做 HMAC-MD5，返回小写十六进制
        /// </summary>
        public static string HttpMD5(string data, string key)
        {
            using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(key)))
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hmac.ComputeHash(Encoding.UTF8.GetBytes(data)))
                {
                    // "x2" writes two lowercase hex digits per byte, so the 16-byte digest becomes
                    // 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
