using System.Collections.Generic;

namespace IXTATIX.Client.Profile
{
    /// <summary>
    /// 界面文字表：按编号取弹窗等处显示的文字
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// 编号与文字（申报确认弹窗的确认、取消按钮，与加签确认弹窗所用文字相同）
        /// </summary>
        private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            { 2896, "确 认" },
            { 2897, "取 消" }
        };

        /// <summary>
        /// 取编号为 id 的文字，表中没有时为空串
        /// </summary>
        public static string GetString(int id)
        {
            string text;
            return strings.TryGetValue(id, out text) ? text : string.Empty;
        }
    }
}
