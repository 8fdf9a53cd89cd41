/*
 * Decrypts a declaration file in place: Base64 text is AES-decrypted with a key derived from a
 * password, and the plaintext replaces the file contents.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IXTATIX.Client
{
    /// <summary>
    /// 申报报文的解密：文件内容为 Base64 的 AES 密文，密钥为口令的 MD5，解密后按给定编码写回原文件
    /// </summary>
    public static class CommondHelper
    {
        public static void XmlDecrypt(string filePath, string[] passwords, Encoding encoding)
        {
            byte[] data = Convert.FromBase64String(File.ReadAllText(filePath).Trim());
            using (MD5 md5 = MD5.Create())
            using (Aes aes = Aes.Create())
            {
                // Only passwords[0] is used; its MD5 is 16 bytes, which makes this AES-128, and an
                // empty array throws.
                aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(passwords[0]));
                aes.Mode = CipherMode.ECB;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, 0, data.Length);
                    // The file is overwritten only after TransformFinalBlock succeeds; a wrong key
                    // normally fails there with a padding error.
                    File.WriteAllText(filePath, Encoding.UTF8.GetString(plain), encoding);
                }
            }
        }
    }
}
