/*
 * Computes a file's MD5 as lowercase hex and declares the connection states used for uploads.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace IXTATIX.Client
{
    /// <summary>
    /// 文件的 MD5（32 位小写十六进制）
    /// </summary>
    public class MD5Operate
    {
        public string GetMD5HashFromFile(string fileName)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(fileName))
            {
                // BitConverter gives dashed pairs such as "AB-CD-..."; removing the dashes and
                // lowering the case gives the 32-character form.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
            }
        }
    }

    /// <summary>
    /// 报文上传的连接状态
    /// </summary>
    public enum ConnectStatus
    {
        None,
        Connecting
    }
}
