/*
 * Static helpers read the configured enterprise (ConfigurationInfo.CfgEntity) for its taxpayer
 * number and type code, resolve local folders, and build a feedback URL template and a renewal key
 * from framework settings. Pub.GetComFlag goes through Common.ReadQyLxCode, so only the configured
 * enterprise gets a non-empty flag, and that flag can then be passed to IsAreaNameSZ.
 */
using System;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 企业信息与本机路径
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// 企业类型代码：当前配置的企业（按社会信用代码）的 QYLX，其他企业为空
        /// </summary>
        public static string ReadQyLxCode(string code)
        {
            // Returns the type code only when the code equals the configured Code exactly; with
            // configured Code "A", passing "B" gives an empty string.
            return code == ConfigurationInfo.CfgEntity.Code ? ConfigurationInfo.CfgEntity.QYLX : string.Empty;
        }

        /// <summary>
        /// 我的文档文件夹
        /// </summary>
        public static string GetMyDocumentsFloderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// 数据文件所在目录（程序目录，其下 DB 文件夹存放数据库）
        /// </summary>
        public static string GetDataBasePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    /// <summary>
    /// 地区与企业类别判断
    /// </summary>
    public static class Pub
    {
        /// <summary>
        /// 企业类别标识（企业类型代码）
        /// </summary>
        public static string GetComFlag(string code)
        {
            return Common.ReadQyLxCode(code);
        }

        /// <summary>
        /// 是否深圳地区的生产企业（类别 "1"）
        /// </summary>
        public static bool IsAreaNameSZ(string areaName, string comFlag)
        {
            // The null check runs first, so a null area gives false without calling Contains. For
            // example, "广东省深圳市" with flag "1" gives true, and with flag "2" gives false.
            return !string.IsNullOrEmpty(areaName) && areaName.Contains("深圳") && comFlag == "1";
        }
    }

    /// <summary>
    /// 当前纳税人信息
    /// </summary>
    public static class GlobalsCMBZDAY
    {
        /// <summary>
        /// 纳税人识别号（当前企业的社会信用代码）
        /// </summary>
        public static string TAXPAYER_NO
        {
            // This is read on every access, so it follows any later change to CfgEntity.
            get { return ConfigurationInfo.CfgEntity.Code; }
        }
    }

    /// <summary>
    /// 意见反馈地址
    /// </summary>
    public static class TOAD_SNHelper
    {
        public static readonly SNConvertInfo SNConvert = new SNConvertInfo();

        public class SNConvertInfo
        {
            /// <summary>
            /// 意见反馈URL格式：{0} 纳税人识别号，{1} 企业参数，{2} 企业名称，{3} 联系方式，{4} 意见
            /// </summary>
            public string SuggestUrl
            {
                // The query-string template is appended to the server address. Callers must fill
                // {0} to {4} in order, and the getter does no URL encoding.
                get { return TOAD_FrameworkInfomation.ServerUrl("SuggestUrl") + "?nsrsbh={0}&data={1}&qymc={2}&lxfs={3}&suggest={4}"; }
            }
        }
    }

    /// <summary>
    /// 续费接口密钥
    /// </summary>
    public static class MHttpHelper
    {
        public static class Key
        {
            /// <summary>
            /// 续费参数加密密钥：[Keys] V3
            /// </summary>
            public static string V3
            {
                get { return TOAD_FrameworkInfomation.ReadKey("V3", "YOUR_V3_KEY"); }
            }
        }
    }
}
