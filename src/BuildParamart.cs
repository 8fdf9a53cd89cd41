/*
 * Holds only string constants: command-line switches for starting the client, the environment
 * names used as version types, and the verb for an elevated start.
 */
namespace IXTATIX.Client
{
    /// <summary>
    /// 启动参数
    /// </summary>
    public static class BuildParamart
    {
        /// <summary>
        /// 以管理员身份重新启动时附加
        /// </summary>
        public const string AutoLogin = "/AutoLogin";
        /// <summary>
        /// 升级程序（测试、正式）启动时附加，可与运行中的实例并存
        /// </summary>
        public const string UpdateTest = "/UpdateTest";
        public const string UpdateProduct = "/UpdateProduct";
        /// <summary>
        /// 调试：启动后不显示主窗口
        /// </summary>
        public const string Debug = "/Debug";
    }

    /// <summary>
    /// 运行环境（升级清单中的版本类型）与提权启动
    /// </summary>
    public static class RunParameters
    {
        public const string FormalEnvir = "RELEASE";
        public const string DevelopmentEnvir = "DEBUG";
        /// <summary>
        /// "runas" is the Windows shell verb that asks for administrator elevation when used as a
        /// process start verb.
        /// </summary>
        public const string RunAdmin = "runas";
    }
}
