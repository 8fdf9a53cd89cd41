using System.Drawing;
using System.IO;

namespace IXTATIX.Client.Properties
{
    /// <summary>
    /// 程序资源：托盘图标（Properties\icon.ico，嵌入程序集）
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
    }
}
