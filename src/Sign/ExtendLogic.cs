using System;
using System.Linq;
using System.Windows;
using System.IO;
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
                CryptoStream encStream = new CryptoStream(memStream, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                encStream.Write(data, 0, data.Length);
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
                byte[] resultByteData = new byte[data.Length];
                decStream.Read(resultByteData, 0, resultByteData.Length);
                return resultByteData;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return null;
        }
    }
}
