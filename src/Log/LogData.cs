/*
 * Records one log entry, stamping the local time when it is built, and renders it as text in
 * ToString. Entries at Debug level or below get a compact line carrying level and colour; higher
 * levels get a header naming the caller's declaring type and method, with a multi-line message
 * laid out beneath it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.Log
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 对应日志的数据结构
    /// </summary>
    public class LogData
    {
        /// <summary>
        /// 调用者
        /// </summary>
        private StackFrame caller;

        /// <summary>
        /// 日志的日期和时间
        /// </summary>
        private DateTime date;

        /// <summary>
        /// 日志的等级
        /// </summary>
        private LogLevel level;

        /// <summary>
        /// 日志的信息
        /// </summary>
        private string message;

        /// <summary>
        /// 日志的显示颜色
        /// </summary>
        private string displayColour;

        /// <summary>
        /// 日志的数据结构
        /// </summary>
        /// <param name="level">日志等级</param>
        /// <param name="caller">方法调用者</param>
        /// <param name="message">日志信息</param>
        /// <param name="displayColour">显示颜色</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LogData(LogLevel level, StackFrame caller, string message, string displayColour = "#FF555555 ")
        {
            this.caller = caller;
            this.level = level;
            // A null message becomes empty so ToString can call Contains, Replace and Split on it.
            this.message = (message ?? string.Empty);
            this.date = DateTime.Now;
            this.displayColour = displayColour;
        }

        /// <summary>
        /// 获得调用者
        /// </summary>
        public StackFrame Caller
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.caller;
            }
        }

        /// <summary>
        /// 获得日志的日期和时间
        /// </summary>
        public DateTime Date
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.date;
            }
        }

        /// <summary>
        /// 获得日志的等级
        /// </summary>
        public LogLevel Level
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.level;
            }
        }

        /// <summary>
        /// 获得日志信息
        /// </summary>
        public string Message
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.message;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Relies on the enum's numeric order: every level up to Debug takes the compact form.
            if (this.level <= LogLevel.Debug)
            {
                string levelAndColour = string.Format(" <{0},{1}>", this.level, this.displayColour);
                // Messages containing "SSML" are written without a timestamp, so the line starts
                // with the level and colour part.
                string dateText = this.message.Contains("SSML") ? "" : this.date.ToString("yyyy-MM-dd HH:mm:ss.fff");
                return string.Format("{0}{1} {2}", dateText, levelAndColour, this.message);
            }

            string text = string.Format("{0} [{1}]", this.date.ToString("yyyy-MM-dd HH:mm:ss.fff"), this.level);
            // This branch needs a caller frame whose method is known; the header uses only the
            // declaring type's short name.
            MethodBase methodBase = this.caller.GetMethod();
            Type type = methodBase.DeclaringType;
            string header = string.Format("{0} {1}::{2}", text, type.Name, methodBase.Name);
            // Example: "a\r\nb\n\n" loses its carriage returns and trailing newlines, giving the
            // lines "a" and "b".
            string[] lines = this.message.Replace("\r", "").TrimEnd(new char[] { '\n' }).Split(new char[] { '\n' });

            if (lines.Length <= 1)
            {
                // A single line prints the original message, so newlines or carriage returns
                // stripped above still appear here.
                return string.Format("{0} {1}", header, this.message);
            }

            StringBuilder stringBuilder = new StringBuilder(string.Format("{0} {1}\n", header, lines[0]), 64);
            // Doubled braces escape to a format like "{0,30} {1}\n" when the level name has four
            // letters (23-character timestamp plus " [xxxx]"), so each following line is indented
            // by that width plus one space.
            string lineFormat = string.Format("{{0,{0}}} {{1}}\n", text.Length);
            for (int i = 1; i < lines.Length; i++)
            {
                stringBuilder.AppendFormat(lineFormat, "", lines[i]);
            }
            // Drops the newline appended after the last line.
            stringBuilder.Length = stringBuilder.Length - 1;
            return stringBuilder.ToString();
        }
    }
}
