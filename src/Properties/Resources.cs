/*
 * Each property reads an embedded resource by its manifest name on every get. icon builds a new
 * Icon from the stream, and ResourceZip copies the whole zip into a new byte array. Repeated reads
 * reopen the stream each time.
 */
using System.Drawing;
using System.IO;

namespace IXTATIX.Client.Properties
{
    /// <summary>
    /// 程序资源：托盘图标（Properties\icon.ico）与内置资源文件包（Properties\Resource.zip），嵌入程序集
    /// </summary>
    internal static class Resources
    {
        internal static Icon icon
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("IXTATIX.Client.Properties.icon.ico"))
                {
                    return new Icon(stream);
                }
            }
        }

        /// <summary>
        /// 内置资源文件包，释放到程序目录的 Resource 文件夹
        /// </summary>
        internal static byte[] ResourceZip
        {
            get
            {
                // GetManifestResourceStream returns null for a name that is not embedded, and then
                // CopyTo throws.
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("IXTATIX.Client.Properties.Resource.zip"))
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
