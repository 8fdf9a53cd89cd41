/*
 * Holds the settings of ConfigEntity: enterprise configuration, delegated-acceptance data, cloud
 * backup and feedback fields, login user fields and download settings. Several members are
 * read-only aliases (Nsrsbh and Name for CName or Code, TaxOrgCode for SwCode), so they always
 * follow those fields. CurrentFolder and Version are recomputed on each read: the first gives the
 * app domain base directory, the second the version of the assembly containing this class.
 * GetHxUrlQyPzxxQuery serializes the field values current at the moment of reading into a request
 * body.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 企业端配置、业务接口与登录用户的设置项
    /// </summary>
    public partial class ConfigEntity
    {
        #region 企业端配置（QyPzxxQuery 返回）
        /// <summary>
        /// These string fields are sent back by GetHxUrlQyPzxxQuery under their own names.
        /// </summary>
        public string QPTdrbm { get; set; }
        public string QTdrbm { get; set; }
        public string QPTdrmc { get; set; }
        public string CommunicationWay { get; set; }
        public string EnterpriseURL { get; set; }
        public string CollateSnapshotDate { get; set; }
        /// <summary>
        /// From here to KafkaBootstrapServers the fields are not part of GetHxUrlQyPzxxQuery, so
        /// that request never carries changes to them.
        /// </summary>
        public bool IsEp3dComparison { get; set; }
        public bool Jump { get; set; }
        public int MoniMode { get; set; }
        public int SyncFjdzsphSum { get; set; }
        public int SyncFjdzsphIndex { get; set; }
        public int ShcwModelHanding { get; set; }
        public int OpenKafkaCloudService { get; set; }
        public string KafkaBootstrapServers { get; set; }

        /// <summary>
        /// 执行版本文件
        /// </summary>
        public string ZxbbhExetxt { get; set; }

        /// <summary>
        /// 纳税人识别号（即社会信用代码 Code）
        /// </summary>
        public string Nsrsbh { get { return Code; } }

        /// <summary>
        /// 纳税人名称（即企业名称 CName）
        /// </summary>
        public string Nsrmc { get { return CName; } }

        /// <summary>
        /// 企业端配置修改的请求参数（与查询同格式：appSecret、token、hxpara）；hxpara 带查询的键和以 Pzxx 字段名表示的配置记录
        /// </summary>
        public string GetHxUrlQyPzxxQuery
        {
            get
            {
                // A new dictionary is built on every read, so the result always mirrors the
                // current field values.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Every key must be distinct, because Add throws ArgumentException on a duplicate
                // and would break the getter.
                parameters.Add("QPTdrbm", QPTdrbm);
                parameters.Add("Nsrsbh", Nsrsbh);
                parameters.Add("Nsrmc", Nsrmc);
                // ZxbbhExetxt travels under the key ExeVersionFile.
                parameters.Add("ExeVersionFile", ZxbbhExetxt);
                parameters.Add("CommunicationWay", CommunicationWay);
                parameters.Add("QTdrbm", QTdrbm);
                parameters.Add("QPTdrmc", QPTdrmc);
                parameters.Add("EnterpriseURL", EnterpriseURL);
                parameters.Add("CollateSnapshotDate", CollateSnapshotDate);
                parameters.Add("qyId", QyId);
                parameters.Add("nsrdjNo", NsrdjNo);
                // Code is sent twice, as Nsrsbh and shxyNo, and CName likewise as Nsrmc and qyMc.
                parameters.Add("shxyNo", Code);
                parameters.Add("cpcode", HGDM);
                parameters.Add("qyMc", CName);
                parameters.Add("qyLx", QYLX);
                parameters.Add("tel", Phone);
                parameters.Add("invType", InvType.ToString());
                parameters.Add("kakmm", KakPWD);
                parameters.Add("dzyx", Mail);
                parameters.Add("zhfwptmm", Zhfwptmm);
                parameters.Add("hlgz", HlRule.ToString());
                parameters.Add("fwqdsj", ServiceStartTime.ToString());
                parameters.Add("skpmm", SkpPWD);
                // Booleans are sent as "1" or "0", not as true or false.
                parameters.Add("isInit", IsInit ? "1" : "0");
                parameters.Add("userName", UserName);
                parameters.Add("lastDlbgdYm", LastDlbgdYm);
                parameters.Add("xthxsb", Xthxsb ? "1" : "0");
                // The same literal sent as appSecret is appended to the JSON, and every space then
                // becomes '+'. For example, a name "A B" arrives as "A+B", and spaces in the
                // appended literal change too.
                string hxpara = (JsonConvert.SerializeObject(parameters) + "YOUR_APP_SECRET").Replace(" ", "+");
                Dictionary<string, string> par = new Dictionary<string, string>();
                par.Add("appSecret", "YOUR_APP_SECRET");
                // Only the upper-cased LogHelper.MD5 value is sent as the token.
                par.Add("token", LogHelper.MD5.ToUpper());
                par.Add("hxpara", hxpara);
                // hxpara is a JSON string nested inside this JSON, so a receiver has to parse
                // twice to reach the fields.
                return JsonConvert.SerializeObject(par);
            }
        }
        #endregion

        #region 委托受理数据
        public string App_Type { get; set; }
        public string App_Another_Type { get; set; }
        public string App_Version { get; set; }
        public string Machine_Code { get; set; }
        public string TaxOrg { get; set; }
        public string ReqDzswjigGuid { get; set; }
        public string Swjg_Zzjg_Dm { get; set; }
        public string Swjg_Zzjg_Mc { get; set; }
        public string UserGuid_Logout { get; set; }
        public string GuidDkyzbsZhxx { get; set; }
        public string ClientType { get; set; }
        public string HttpType { get; set; }
        public string SfDzdj { get; set; }
        public string SfDwjg { get; set; }
        public string swjgDm { get; set; }
        public string swjgMc { get; set; }
        public string LoginName { get; set; }
        public string SvrMacInfo { get; set; }
        public bool IsOnlineFlag { get; set; }
        public string NsrJhlx { get; set; }
        public string SfNdhzsb { get; set; }
        public string GuidDlr { get; set; }
        #endregion

        #region 云备份与意见反馈
        /// <summary>
        /// 企业名称（即 CName）
        /// </summary>
        public string Name { get { return CName; } }

        /// <summary>
        /// 税务机关代码（即 SwCode）
        /// </summary>
        public string TaxOrgCode { get { return SwCode; } }

        /// <summary>
        /// 所在地区名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// "1" 开启自动云备份
        /// </summary>
        public string IsCloudBack { get; set; }

        /// <summary>
        /// 程序所在目录
        /// </summary>
        public string CurrentFolder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>
        /// 区县代码
        /// </summary>
        public string Qxdm { get; set; }

        /// <summary>
        /// 所属期起
        /// </summary>
        public string Skssqq { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }
        #endregion

        #region 报关单组件
        /// <summary>
        /// 报关单组件的校验码（保存时写入 ini 的 HnKakFileMd5）
        /// </summary>
        public string AutoVerCode { get; set; }
        #endregion

        #region 登录用户
        /// <summary>
        /// Login user properties keep their lower-case names as they stand; renaming them changes
        /// any mapping that goes by property name.
        /// </summary>
        public string userId { get; set; }
        public string realName { get; set; }
        public string companyName { get; set; }
        public string taxpayerId { get; set; }
        public string token { get; set; }
        public string serialNo { get; set; }
        public string authCount { get; set; }
        public string password { get; set; }
        #endregion

        #region BraviVia 下载
        /// <summary>
        /// 每月从该日起开机即下载报关单
        /// </summary>
        public int BGD_Up_Auto_Day { get; set; }

        /// <summary>
        /// 报关单文件的保存目录
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// 已修改、待口岸卡校验的口岸卡密码
        /// </summary>
        public string CHANGED_KAKPWD { get; set; }
        #endregion

        /// <summary>
        /// 以社会信用代码表示企业（主服务器通道的 code 取此值）
        /// </summary>
        public override string ToString()
        {
            // String concatenation or formatting of a ConfigEntity yields the credit code, which
            // may be null.
            return Code;
        }
    }
}
