/*
 * Computes request signatures. hmacSha1 appends each parameter's name and value to the base string
 * and hashes the result with the secret key. toHex then turns the 20-byte digest into 40 uppercase
 * hex characters.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace com.ixvonex.openapi.client.util
{
    /// <summary>
    /// 请求签名：HMAC-SHA1(密钥, base串 + 按参数名排序的 参数名+参数值 ...)，结果转为大写十六进制
    /// </summary>
    public class SignatureUtil
    {
        public static byte[] hmacSha1(string baseString, Dictionary<string, Object> parameters, string secretKey)
        {
            StringBuilder signString = new StringBuilder(baseString);
            List<string> names = new List<string>(parameters.Keys);
            // Ordinal order compares character codes and ignores culture, so uppercase sorts
            // before lowercase: names b, A, a are signed as A, a, b. A verifier must sort the same
            // way to get the same digest.
            names.Sort(StringComparer.Ordinal);
            foreach (string name in names)
            {
                Object value = parameters[name];
                // Nothing separates the entries, so a=1 and b=2 add a1b2. A null value adds only
                // its name.
                signString.Append(name).Append(value == null ? "" : value.ToString());
            }
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secretKey)))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(signString.ToString()));
            }
        }

        public static string toHex(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }
    }
}
