using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using IXTATIX.Client.Sign;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 字符串、对象与响应的扩展方法
    /// </summary>
    public static class CommonExtensions
    {
        /// <summary>
        /// 3DES-CBC 加密为 Base64（同 ExtendLogic.EncodeCBCstr）
        /// </summary>
        public static string EncodeCBCstr(this string data, string key)
        {
            return ExtendLogic.EncodeCBCstr(data, key);
        }

        /// <summary>
        /// 解密 EncodeCBCstr 的结果（同 ExtendLogic.DecodeCBCstr）
        /// </summary>
        public static string DecodeCBCstr(this string data, string key)
        {
            return ExtendLogic.DecodeCBCstr(data, key);
        }

        /// <summary>
        /// 3DES 加密为 Base64（同 BizFunction.DESEncrypt）
        /// </summary>
        public static string Encrypt(this string data, string key)
        {
            return BizFunction.DESEncrypt(data, key);
        }

        /// <summary>
        /// 解密 Encrypt 的结果（同 BizFunction.DESDecrypst）
        /// </summary>
        public static string Decrypt(this string data, string key)
        {
            return BizFunction.DESDecrypst(data, key);
        }

        /// <summary>
        /// UTF8 Base64 编码（同 BizFunction.EncodeBase64）
        /// </summary>
        public static string EncodeBase64(this string source)
        {
            return BizFunction.EncodeBase64(source);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// null 为空串，其余为 ToString()
        /// </summary>
        public static string ToStr(this object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// null 为 0
        /// </summary>
        public static int ToInt(this object value)
        {
            return value == null ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// null 为 false
        /// </summary>
        public static bool ToBool(this object value)
        {
            return value != null && Convert.ToBoolean(value);
        }

        /// <summary>
        /// 路径末尾补反斜杠
        /// </summary>
        public static string AddBackSlash(this string path)
        {
            return path.EndsWith("\\") ? path : path + "\\";
        }

        /// <summary>
        /// 序列化为 JSON
        /// </summary>
        public static string JsonHelperSerializeObject(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// 按指定编码读出响应正文（同 HttpHelpers.GetResponseString）
        /// </summary>
        public static string GetResponseStream(this HttpWebResponse response, Encoding encoding)
        {
            return HttpHelpers.GetResponseString(response, encoding);
        }
    }
}
