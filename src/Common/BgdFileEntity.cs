/*
 * Pairs a file name with its content, both held as settable strings.
 */
using System.Runtime.Serialization.Json;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 变单设置类
    /// </summary>
    public class BgdFileEntity
    {
        public string bgdFileName { get; set; }

        public string bytes { get; set; }
    }
}
