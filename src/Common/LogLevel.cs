namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 日志等级。Operate（操作日志）是最低一级：Logger.Writer 以 Operate 运行时其余各级都写出，
    /// LogData 对 Debug 及以下（含 Operate）写出显示颜色，ReadLog 按颜色显示操作日志。
    /// </summary>
    public enum LogLevel
    {
        Operate = 0,
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        /// <summary>
        /// 与 Error 同级（MainWindow 以大写名调用）
        /// </summary>
        ERROR = Error
    }
}
