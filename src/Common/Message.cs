namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 日志与任务列表用到的提示文字、格式
    /// </summary>
    public static class Message
    {
        /// <summary>
        /// 日志级别变更提示，{0} 为新级别
        /// </summary>
        public const string Logger_Level = "Logger 已被设置为： {0} 日志级别";

        /// <summary>
        /// 日志输出方式变更提示
        /// </summary>
        public const string Logger_OutPut = "Logger 的输出方式已被更改";

        /// <summary>
        /// 日志行中等级与颜色字段的前缀，LogData 写作 " &lt;等级,颜色&gt;"；{0} 为等级
        /// </summary>
        public const string Log_Pre = " <{0},";

        /// <summary>
        /// 颜色字段的起始标记（#AARRGGBB）
        /// </summary>
        public const string Log_Colour = "#";

        /// <summary>
        /// 任务列表显示文字：{0} 申报年月，{1} 消息标题
        /// </summary>
        public const string GTask_ShowText = "[{0}]{1}";
    }
}
