using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 控件数据源类
    /// </summary>
    public class ComboBoxData
    {
        /// <summary>
        /// 控件key值
        /// </summary>
        public int KeyValue { get; set; }
        /// <summary>
        /// 控件内容属性
        /// </summary>
        public string ContentValue { get; set; }

    }
}
