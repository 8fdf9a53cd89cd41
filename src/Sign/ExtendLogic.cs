/*
 * Provides static helpers for Triple DES encryption in CBC mode with PKCS7 padding, and for
 * reading the processor ID through WMI. The byte-level methods Des3EncodeCBC and Des3DecodeCBC log
 * any exception and return null. EncodeCBCstr and DecodeCBCstr wrap them for strings: they turn
 * the key string into the cipher key, use its first 8 bytes as the IV, and exchange the result as
 * Base64. get_CPU_NO works on its own and returns an empty string when nothing can be read.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Management;
using System.Text;
using System.Security.Cryptography;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Sign
{
    /// <summary>
    /// 扩展逻辑类
    /// </summary>
    public class ExtendLogic
    {
        /// <summary>
        /// 加密法
        /// </summary> 
        public static byte[] Des3EncodeCBC(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream memStream = new MemoryStream();
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;
                // CreateEncryptor needs a key of 16 or 24 bytes and an 8-byte IV; other lengths
                // throw, and the catch below turns that into null.
                CryptoStream encStream = new CryptoStream(memStream, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                encStream.Write(data, 0, data.Length);
                // FlushFinalBlock writes the padded last block. Without it, ToArray would miss the
                // final 8 bytes. With 8-byte blocks, 5 bytes of input become 8 bytes of output,
                // and 8 bytes of input become 16.
                encStream.FlushFinalBlock();

                byte[] result = memStream.ToArray();
                encStream.Close();
                memStream.Close();
                return result;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// 解密法
        /// </summary>
        public static byte[] Des3DecodeCBC(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream memStream = new MemoryStream(data);
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;
                CryptoStream decStream = new CryptoStream(memStream, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
                MemoryStream resultStream = new MemoryStream();
                // Reading to the end removes the PKCS7 padding. A wrong key, IV or corrupted data
                // usually fails the padding check and throws, so the method returns null.
                decStream.CopyTo(resultStream);
                return resultStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// 3DES-CBC 加密字符串：密钥为 key 的 UTF8 字节（16 或 24 字节），IV 取密钥前 8 字节，结果为 Base64
        /// </summary>
        public static string EncodeCBCstr(string data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            // The IV is the first 8 key bytes, so the same data and key always give the same
            // ciphertext. For example, 8 bytes of input become 16 bytes, which is 24 Base64
            // characters.
            byte[] iv = keyBytes.Take(8).ToArray();
            return Convert.ToBase64String(Des3EncodeCBC(keyBytes, iv, Encoding.UTF8.GetBytes(data)));
        }

        /// <summary>
        /// 3DES-CBC 解密 EncodeCBCstr 的结果
        /// </summary>
        public static string DecodeCBCstr(string data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] iv = keyBytes.Take(8).ToArray();
            // Base64 that is not valid throws here, before the guarded decrypt, so that case is
            // not turned into an empty result.
            byte[] plain = Des3DecodeCBC(keyBytes, iv, Convert.FromBase64String(data));
            // A failed decryption is returned as an empty string. Callers cannot tell it apart
            // from a plaintext that really was empty.
            if (plain == null)
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(plain);
        }

        /// <summary>
        /// 获取CPU编号（处理器ID），取不到时为空串
        /// </summary>
        public static string get_CPU_NO()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
                {
                    foreach (ManagementObject processor in searcher.Get())
                    {
                        // Returns on the first row, so on a machine with several processors only
                        // the first one WMI lists is reported.
                        return Convert.ToString(processor["ProcessorId"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            // Reached when the WMI query throws or returns no processor rows.
            return string.Empty;
        }
    }
}
