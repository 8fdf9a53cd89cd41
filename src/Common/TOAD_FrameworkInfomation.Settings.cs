/*
 * Supplies server addresses, interface URLs, keys and shared run-state flags. Most values are read
 * from the client ini file on every property access through ReadIniSetting, which falls back to a
 * built-in default. ServerUrl and SVUrl_TYPE build their defaults from ServerHost, so changing
 * that one ini key moves every interface URL that has no entry of its own. The static fields hold
 * login results and busy flags that the main window and the helpers share.
 */
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 框架基础参数：服务器地址、接口URL与密钥（可在 IXTATIX_BGD_ClientConfig.ini 中配置）、运行状态
    /// </summary>
    public partial class TOAD_FrameworkInfomation
    {
        #region 配置文件读取
        /// <summary>
        /// 从客户端配置文件读取一项，未配置时返回默认值
        /// </summary>
        public static string ReadIniSetting(string section, string key, string defaultValue)
        {
            string value = new IniFile().IniReadValue(section, key, IniFilePath);
            // An empty value counts as unset, so a key written as "Key=" still yields the default.
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// 公司服务器 host[:port]：[ProServerURL] ServerHost，默认 203.0.113.10
        /// </summary>
        public static string ServerHost
        {
            get { return ReadIniSetting("ProServerURL", "ServerHost", "203.0.113.10"); }
        }

        /// <summary>
        /// 把URL中的公司主机 203.0.113.10（及其端口）换成 ServerHost
        /// </summary>
        public static string OnServerHost(string url)
        {
            string host = ServerHost;
            // Group 1 captures the original port, if any. A configured host without a colon keeps
            // that port, so a match ending in :8080 becomes ServerHost:8080. A configured host
            // that has its own port replaces the matched port as well. Every occurrence in the URL
            // is replaced.
            return Regex.Replace(url, @"203\.0\.113\.10(:\d+)?", m => host.Contains(":") ? host : host + m.Groups[1].Value);
        }

        /// <summary>
        /// 接口URL：[ProServerURL] 下同名键，未配置时为 http://ServerHost/lanrifen/xtts/encryt/名称
        /// </summary>
        public static string ServerUrl(string name)
        {
            return ReadIniSetting("ProServerURL", name, "http://" + ServerHost + "/lanrifen/xtts/encryt/" + name);
        }

        /// <summary>
        /// 密钥：[Keys] 下同名键，未配置时为占位值
        /// </summary>
        public static string ReadKey(string name, string placeholder)
        {
            return ReadIniSetting("Keys", name, placeholder);
        }
        #endregion

        #region 接口URL
        /// <summary>
        /// 验证短信验证码的接口URL（默认同 ValidateMessageUrl）
        /// </summary>
        public static string jobSAURL
        {
            // Unlike the other URLs, the fallback here is ValidateMessageUrl, not a path built by
            // ServerUrl.
            get { return ReadIniSetting("ProServerURL", "jobSAURL", ValidateMessageUrl); }
        }

        /// <summary>
        /// 序列号查询接口URL（ini 中 [ProServerURL] jobCZURL 未配置时用）
        /// </summary>
        public static string jobCZURL
        {
            get { return ServerUrl("jobCZURL"); }
        }

        /// <summary>
        /// 获取挑战码的接口URL
        /// </summary>
        public static string callJobTQURL
        {
            get { return ServerUrl("callJobTQURL"); }
        }

        /// <summary>
        /// 获取服务器时间的接口URL
        /// </summary>
        public static string jobGCClientTime
        {
            get { return ServerUrl("jobGCClientTime"); }
        }

        /// <summary>
        /// 登录记录接口URL
        /// </summary>
        public static string AddPopenidMapUrl
        {
            get { return ServerUrl("AddPopenidMapUrl"); }
        }

        /// <summary>
        /// 通用服务接口URL（获取上传密钥等）
        /// </summary>
        public static string ServicesCommonUrl
        {
            get { return ServerUrl("ServicesCommonUrl"); }
        }

        /// <summary>
        /// 消息提醒、更多管理（无需验签）的接口URL
        /// </summary>
        public static string QueryAndUpdatePzxxNoSignUrl
        {
            get { return ServerUrl("QueryAndUpdatePzxxNoSignUrl"); }
        }

        /// <summary>
        /// 云备份服务器地址（云备份URL格式中的 {0}）
        /// </summary>
        public static string SVUrl_TYPE
        {
            // The default is the scheme plus ServerHost, with no path.
            get { return ReadIniSetting("ProServerURL", "SVUrl_TYPE", "http://" + ServerHost); }
        }
        #endregion

        #region 密钥
        /// <summary>
        /// 登录记录签名密钥
        /// </summary>
        public static string HttpCenterKeyString
        {
            get { return ReadKey("HttpCenterKeyString", "YOUR_HTTP_CENTER_KEY"); }
        }
        #endregion

        #region 产品、登录信息
        /// <summary>
        /// 产品ID
        /// </summary>
        public static string CpId = "52";

        /// <summary>
        /// 产品与套餐标识
        /// </summary>
        public static readonly HardwareProInfo HardwareWritePro = new HardwareProInfo();

        /// <summary>
        /// 当前企业ID
        /// </summary>
        public static string QyId
        {
            // Read from ConfigurationInfo.CfgEntity on every access and not cached, so the
            // configuration must already be loaded.
            get { return ConfigurationInfo.CfgEntity.QyId; }
        }

        /// <summary>
        /// 当前海关代码
        /// </summary>
        public static string HGDM
        {
            get { return ConfigurationInfo.HGDM; }
        }

        /// <summary>
        /// 登录返回的 openid 与 token（登录记录签名用）
        /// </summary>
        public static string Openids = string.Empty;
        public static string Token = string.Empty;

        /// <summary>
        /// 客户端标识
        /// </summary>
        public static string ClientId = string.Empty;

        /// <summary>
        /// 口岸卡适配服务所在计算机：[KAK] ComputerIP，默认本机 127.0.0.1
        /// </summary>
        public static string ComputerIP
        {
            get { return ReadIniSetting("KAK", "ComputerIP", "127.0.0.1"); }
        }

        /// <summary>
        /// 系统代码（配置文件区段名）
        /// </summary>
        public static string SystemCode = "SYSTEM";

        /// <summary>
        /// 云备份：文件名头、版本构建号、云端通知信息
        /// </summary>
        public static string CurrAxCode = string.Empty;
        public static string CurrSysBuildNo = string.Empty;
        public static string cloudWeb = string.Empty;
        #endregion

        #region 运行状态
        /// <summary>
        /// These flags, together with IsRemoteOperate, are what ServiceHelper.IsTaskRunning checks
        /// to decide whether the client is busy.
        /// </summary>
        public static bool IsKakChecking = false;//正在校验口岸卡
        public static bool IsQuerying = false;//正在查询下载
        public static bool IsReportCustomRequest = false;//是否自定义申报请求
        public static bool KakPWD_Agin = false;//口岸卡密码再次输入
        public static bool NavgationAlert = true;//导航提示
        #endregion

        #region 日志颜色
        /// <summary>
        /// 日志颜色画刷，首次读取时创建（字段为 object，本类不因此加载 WPF）
        /// </summary>
        private static object _impLevelColour, _errLevelColour, _norLevelColour;

        private static SolidColorBrush LevelColour(ref object brush, string colour)
        {
            // The first call for a field converts the colour string (a name or a #-hex form that
            // ColorConverter accepts) and stores the brush through ref. Later calls return the
            // stored brush and ignore their colour argument. A string that cannot be parsed throws
            // and leaves the field null.
            return (SolidColorBrush)(brush ?? (brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colour))));
        }
        #endregion

        #region 提示信息
        public const string NET_EXCEPTION_TIP = "网络异常，请检查网络连接后重试！";
        public const string PLEASE_RETRY_DOWN_TIP = "请稍后重新下载";
        #endregion
    }

    /// <summary>
    /// 产品ID与套餐ID
    /// </summary>
    public class HardwareProInfo
    {
        public string CpId
        {
            // Reads TOAD_FrameworkInfomation.CpId on every access, so reassigning that static
            // field shows through here, while TcId is fixed per instance.
            get { return TOAD_FrameworkInfomation.CpId; }
        }

        public string TcId = "537";
    }
}
