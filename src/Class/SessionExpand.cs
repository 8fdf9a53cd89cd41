/*
 * Exposes a Session folder path under the application base directory; it is computed once at type
 * initialisation and is a writable public field.
 */
using System;
using System.IO;

namespace IXTATIX.Client.Class
{
    /// <summary>
    /// 会话文件夹（程序目录下的 Session）
    /// </summary>
    public static class SessionExpand
    {
        public static string sessionFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Session");
    }
}
