/*
 * Holds process-wide client settings and shared runtime state as static members of a partial
 * class: file paths fixed at type load, feature switches, timeouts, service path fragments, keys,
 * timers and a customs-area code lookup. Nothing here is per-instance, so a value written by one
 * part of the client is seen by every other part at once. Every address property passes a literal
 * to OnServerHost, and three key properties call ReadKey, both on each read, so those values are
 * computed per access rather than stored. The RemoteOperating setter is the one place where
 * writing a value also runs other code, calling MessageCenter's InvokeAction when the flag is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Media;
using System.IO;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using IXTATIX.Client.Service;
using IXTATIX.Client.WebSocketService;
using System.Data;
using System.Net.Sockets;
using System.Security.Cryptography;


namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 框架基础参数 方便访问
    /// </summary>
    public partial class TOAD_FrameworkInfomation
    {
        /// <summary>
        /// Const values are copied into every assembly that uses them at compile time, so changing
        /// this or any other const here needs those assemblies rebuilt too.
        /// </summary>
        public const LogLevel DefaultLogLevel = LogLevel.Operate;

        /// <summary>
        /// Both keys come back as literals on each read; unlike KEY, Crypt_Key and DES_SERIAL_Key,
        /// they do not go through ReadKey.
        /// </summary>
        public static string PUBLICKEY { get { return "YOUR_RSA_PUBLIC_KEY"; } }
        public static string PRIVATEKEY { get { return "YOUR_RSA_PRIVATE_KEY"; } }
        #region //framework中各文件的路径
        /// <summary>
        /// The path is resolved against the application base directory, not the current working
        /// directory, so it stays the same however the client is launched. It is fixed once, when
        /// the type is first used. LogPath is the log folder, ending in a separator, so log file
        /// names are appended to it directly.
        /// </summary>
        public static readonly string LogPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Log\\");
        /// <summary>
        /// The net log file lies inside the folder LogPath names, but its path is built on its own
        /// rather than from LogPath, so changing one does not move the other.
        /// </summary>
        public static readonly string NetLogPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Log\\IXTATIX_BGD_Net.log");
        public static readonly string IniFilePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "IXTATIX_BGD_ClientConfig.ini");
        public static readonly string YdtIniFilePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "IXTATIX_BGD_Config.ini");
        public static readonly string WCFFilePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "SbClient.WCF.Config.Common.ini");
        #endregion

        /// <summary>
        /// These switches are plain public fields with no change notification; code sees a new
        /// value only when it reads the field again.
        /// </summary>
        public static bool JQEnable = true;
        public static bool JQRemoteEnable = true;
        public static bool BGDDownloadEnable = true;
        public static bool BGDDownloadRemoteEnable = false;
        public static bool SJQYEnable = true;
        public static bool SJQYRemoteEnable = true;
        public static bool UploadOSS = false;
        /// <summary>
        /// Created at type initialisation, so it is non-null unless something assigns null to it;
        /// all callers share and can change the one instance.
        /// </summary>
        public static Dictionary<string, string> ComboBoxData_Company = new Dictionary<string, string>();
        public static string BucketName = "cktssbgd-YOUR_APPID";//oss存储桶名
        //升级文件名
        public static string GetXmlListFileName = "CKUpgrade_Client.xml";
        public static string GetXmlInfoFileName = "CKUpgrade_Client_Info.xml";
        public static string UpdatedDetail = string.Empty;//更新详情记录
        public static bool OnlineUpgradeSwitch = true;//网络更新开关
        /// <summary>
        /// Starts as an empty DataSet with no tables.
        /// </summary>
        public static DataSet DsSysVar = new DataSet();
        public static string CurrSysVersion = string.Empty;
        public static string NewSysVersion = string.Empty;//新版本号
        public static bool FlagIsUpdate = false;
        /// <summary>
        /// A relative folder that ends in a separator, so a file name can be appended directly;
        /// unlike the readonly paths above, it is not combined with the application base directory
        /// here.
        /// </summary>
        public static string LocalFilePathName = "IXTATIX_Upgrade_Temp\\";//本地下载目录
        public static string NewSysVerUrl = string.Empty;
        public static string NewSysVerFol = "CKUpgradeClient";
        public static string UpdateSysAppName = "CKUpgrade_Client";
        public static string ClientSysAppName = "PMIS_Client";
        public const string CPInfoXML = "CKTSCpinfo.xml";
        public const string SignKey = "SHA1withRSA";//签名算法
        public const int SignFlag = 0x400003;//读写密钥标志
        #region //防止多次重复提交请求交易

        /// <summary>
        /// Backing field for RemoteOperating; starts false, meaning no remote operation is in
        /// progress.
        /// </summary>
        private static bool _remoteOperating = false;

        public static bool RemoteOperating
        {
            get { return _remoteOperating; }
            // The field is written before InvokeAction runs, so anything that action reads sees
            // RemoteOperating already false. Every assignment of false calls InvokeAction, even
            // when the flag was already false; assigning true never does.
            set
            {
                _remoteOperating = value;
                if (!_remoteOperating)
                {
                    MessageCenter.GetInstance().InvokeAction();
                }
            }
        }
        #endregion
        public const string CurrentStatus = "．．．";//当前状态显示文字
        /// <summary>
        /// 180000 ms = 180 s = 3 minutes.
        /// </summary>
        public const int DownBGDTimeout = 180000;//下载报关单超时时间（3分钟）
        public const int WSTimeout = 30000;//web服务 超时时间（30秒）
        public static string WebServiceURL;//本地loacal服务地址

        /// <summary>
        /// Both upload fragments hold the same text. Each ends in "?", so query parameters are
        /// appended straight after it with no separator added.
        /// </summary>
        public const string BgdUploadParaForRemote = "/recevieBgdData?";
        public const string BgdUploadPara = "/recevieBgdData?";//报关单上传参数
        #region //签收远程对象参数
        public const string JQLBCXURLPara = "/getJiaQianList?";//报关单列表查询
        public const string JQSQURLPara = "/getJiaQianSq?";//报关单签收
        public const string JQResultUploadURLPara = "/uploadQianMing?";//签收结果回写
        #endregion
        //报关单接口参数
        public static string BgdInterfaceKey = "";
        /// <summary>
        /// The command codes are held as strings rather than integers, so they are compared and
        /// sent as text.
        /// </summary>
        public static string BgdInterfaceCommandAuto = "1200";
        public static string BgdInterfaceCommandPost = "1101";
        public static string BgdInterfaceCommandSd = "1102";
        public static string BgdNoToDownload = string.Empty;
        public static string XTBZ = string.Empty;

        public static bool IsRemoteOperate=false;//是否正在处理远程申报
        public static bool IsBlackList = false;//是否企业黑名单

        #region 本地操作相关
        public const int KaPwdErrorMaxCount = 3;
        #endregion

        /// <summary>
        /// //网络更新版本类型
        /// </summary>
        public static string CurrSysVersionType = string.Empty;
        /// <summary>
        /// 是否通知远程报关单下载
        /// </summary>
        public static bool NeedTONotifyRemoteBGDDownload = false;
        /// <summary>
        /// Left null; a caller must create the dictionary before adding to it, or Add will throw
        /// NullReferenceException.
        /// </summary>
        public static Dictionary<TOAD_MessageEntity,TOAD_RemoteResult> BGDDownloadNotifyMsg;
        public static string BGDDownloadType;

        /// <summary>
        /// 获取云端连接token的URl
        /// </summary>
        public static string TokenServiceURL;
        /// <summary>
        /// 云端调用token方法名称
        /// </summary>
        public const string TokenServiceMethod = "/gjl/myhq";

        /// <summary>
        /// The card state starts as TOAD_RemoteResult.未连接口岸卡 and stays so until code assigns a new
        /// state.
        /// </summary>
        public static TOAD_RemoteResult KAKState = TOAD_RemoteResult.未连接口岸卡;
        public static bool IsCheckState = false;
        #region //电子业务卡信息

        /// <summary>
        /// 数据库文件名
        /// </summary>
        public static readonly string DatabasName = "SQLiteDBV2_TOAD_BGD.db";
        /// <summary>
        /// 电子业务卡口令验证信息
        /// </summary>
        public static string CheckErrMsg = string.Empty;

        /// <summary>
        ///电子业务卡口令 
        ///</summary>
        public static string KakPWD = string.Empty;
        /// <summary>
        /// 氢网通讯秘钥
        /// </summary>
        public static string SER_KEY = "YOUR_SER_KEY";
        #endregion

        /// <summary>
        /// 电子口岸卡签到操作离上次签到操作的时间间隔
        /// </summary>
        public static string DYCK_LastCheck = "";
        /// <summary>
        /// 申报对象
        /// </summary>
        public static Expand BGD_Up_Expand = new Expand();
        /// <summary>
        /// 申报操作员编码（关务赋予）
        /// </summary>
        public static string BGD_Up_SwCode = string.Empty;
        /// <summary>
        /// 关务密码(MD5加密)校验值
        /// </summary>
        public static string BGD_Up_PWD_CheckCode = string.Empty;
        /// <summary>
        /// 关务密码(MD5加密)校验返回信息
        /// </summary>
        public static string BGD_Up_PWD_CheckMsg = string.Empty;

        /// <summary>
        ///是否定时接收报关单
        /// </summary>
        public static bool BGD_Download_Auto = true;
        /// <summary>
        /// A double, matching the type of System.Timers.Timer.Interval; read in milliseconds as
        /// that interval is, 864000000 ms is 864,000 s, which is ten days.
        /// </summary>
        public static double Timer_Interval_Max = 864000000.0;

        /// <summary>
        /// 报关单自动下载定时器
        /// </summary>
        public static Timer BGD_Up_Timer;
        /// <summary>
        /// 口岸卡状态是否正常的定时检查器
        /// </summary>
        public static Timer Kak_Check_AutoBefore_Timer;

        /// <summary>
        /// 口岸卡状态校验定时器（每个小时第一次不签到时间设置）
        /// </summary>
        public static Timer Kak_Check_BeforeHour_Timer;

        /// <summary>
        ///  当前安全邮件验证码（也称机器码）
        /// </summary>
        public static string SQYZ_Cpcode = string.Empty;
        /// <summary>
        /// DateTime.MinValue marks that no time has been recorded yet, since any real timestamp
        /// compares later than it.
        /// </summary>
        public static DateTime Serial_no_lasttime = DateTime.MinValue;//上次时间
        public static bool Serial_no_flag = false;//true处于生成流程编号过程中，否则没有
        public static bool Serial_bravivia_flag = false;//true 申报状态 false 暂存状态
        /// <summary>
        /// Each colour string is parsed on the first read of its brush, which is then kept; the class
        /// itself holds no WPF-typed field, so its other members load without WPF. WPF reads eight hex
        /// digits as alpha, red, green, blue.
        /// </summary>
        public static SolidColorBrush IMP_LEVEL_COLOR { get { return LevelColour(ref _impLevelColour, "#009FFFff"); } }
        public static SolidColorBrush ERR_LEVEL_COLOR { get { return LevelColour(ref _errLevelColour, "#ff0003ff"); } }
        public static SolidColorBrush NOR_LEVEL_COLOR { get { return LevelColour(ref _norLevelColour, "#ff16ff00"); } }
        /// <summary>
        /// The separator is two characters long, so splitting on it needs the string overload of
        /// Split; splitting on a char array would cut at either '#' or '@' alone.
        /// </summary>
        public static string Log_Split = "#@";//自定义分割，用于在日志正文内根据分割符拆分内容

        /// <summary>
        /// DES对称密钥
        /// </summary>
        public static string KEY { get { return ReadKey("KEY", "YOUR_DES_KEY"); } }

        /// <summary>
        /// 云端连接的序号
        /// </summary>
        public static string Crypt_Key
        {
            // Read from the ini file ([Keys] Crypt_Key) on every read; the placeholder is the default.
            get
            {
                return ReadKey("Crypt_Key", "YOUR_CRYPT_KEY");
            }
        }

        public static bool IsUpdateFinish = true;

        public const int POST_MESSAGE = 0x00AA;

        public const string CloudErrCode_RequestTimeTooSkewed = "RequestTimeTooSkewed";//云端阿里服务器，请求时间与服务器时间超出允许误差范围
        public const int INT_LICENSE_NUM_WARNING = 20;//预警提示次数

        /// <summary>
        /// 加密校验地址
        /// </summary>
        public static string GetTokenUrl
        {
            get
            {
                // The literal passed here ends in the same path as TokenServiceMethod.
                return OnServerHost("http://203.0.113.10:5008/gjl/myhq");
            }
        }
        public static string DES_YZM_Key
        {
            get
            {
                // Returned as a literal rather than read through ReadKey, so changing it means
                // rebuilding the client.
                return "YOUR_DES_YZM_KEY";
            }
        }
        public static string DES_SERIAL_Key
        {
            get
            {
                // ReadKey is called with a key name equal to the property name, as for KEY and
                // Crypt_Key, and no result is cached in this class.
                return ReadKey("DES_SERIAL_Key", "YOUR_DES_SERIAL_KEY");
            }
        }
        /// <summary>
        /// websocket连接地址
        /// </summary>
        public static string WebSocketURL { get { return OnServerHost("ws://203.0.113.10/ws"); } }
        /// <summary>
        /// 发送移动端验证码接口URl
        /// </summary>
        public static string SendMessageUrl
        {
            get
            {
                // The cloud endpoint literals share one root and differ only in their final path
                // segment; that root is the literal CloudUrl_ServerName passes.
                return OnServerHost("http://203.0.113.10/lanrifen/xtts/encryt/sendMessage");
            }
        }
        /// <summary>
        /// 验证获取的验证码接口URl
        /// </summary>
        public static string ValidateMessageUrl
        {
            get
            {
                return OnServerHost("http://203.0.113.10/lanrifen/xtts/encryt/validateMessage");
            }
        }
        /// <summary>
        /// 获取报关单号的接口URl
        /// </summary>
        public static string SerialAndUploadBgdNoUrl
        {
            get
            {
                return OnServerHost("http://203.0.113.10/lanrifen/xtts/encryt/generatorNo");
            }
        }
        /// <summary>
        /// 查询及修改补增报单状态的解决URL
        /// </summary>
        public static string QueryAndUpdatePzxxUrl
        {
            get
            {
                return OnServerHost("http://203.0.113.10/lanrifen/xtts/encryt/queryStatus");
            }
        }

        public static string SaveFeedBackUrl
        {
            get
            {
                return OnServerHost("http://203.0.113.10/lanrifen/xtts/encryt/saveFeedBack");
            }
        }
        /// <summary>
        /// 云端用户报关单授权接口完整URl拼接的格式
        /// </summary>
        public const string CloudUrl_UserBgdAuth = "{0}/lanrifen/xtts/encryt/getUserBgdAuth?param={1}";

        /// <summary>
        /// 云端服务器名称地址
        /// </summary>
        public static string CloudUrl_ServerName
        {
            get
            {
                // The root has no trailing slash, which fits CloudUrl_UserBgdAuth, whose path
                // begins with "/". With {0} set to this value and {1} = abc, string.Format gives
                // the root, then /lanrifen/xtts/encryt/getUserBgdAuth?param=abc, with a single
                // slash at the join. The format does not URL-encode {1}, so a value holding '&' or
                // '=' must be encoded first.
                return OnServerHost("http://203.0.113.10");
            }
        }

        /// <summary>
        /// 外网网关IP地址
        /// </summary>
        public static string URL_WEB_SERVER
        {
            get
            {
                // Unlike the other address properties, this one is a bare host with no scheme or
                // path.
                return OnServerHost("203.0.113.10");
            }
        }


        /// <summary>
        /// 云后台上报通讯密钥（校验请求参数）
        /// </summary>
        public static string CloudUrl_BackAccess
        {
            get
            {
                // A fixed literal that does not go through ReadKey.
                return "YOUR_BACK_ACCESS_KEY";
            }
        }

        /// <summary>
        /// 云端自动上报的生成云端报关单文件名的文件名开头
        /// </summary>
        public static string CloudFileNameHeader_Auto
        {
            get
            {
                // A prefix for generated file names, so a name is built by appending text to it,
                // for example AutoUpload_ followed by the rest of the name.
                return "AutoUpload_";
            }
        }

        /// <summary>
        /// These start as null or empty and are filled in only when other code assigns them.
        /// </summary>
        public static OSSAccessDto ossAccessInfo = null;
        public static string backUpFilePath = string.Empty;
        public static string DBSourcePath = string.Empty;
        public static string DBDestPath = string.Empty;
        private static Dictionary<string, string> _AreaCodeDictionary;
        /// <summary>
        /// Readonly, so every lock taken on it uses the same object for the life of the process.
        /// </summary>
        public static readonly object LockObjectSign = new object();
        public static string CaCpcode = string.Empty;

        /// <summary>
        /// 口岸代码-关区代码字典
        /// </summary>
        public static Dictionary<string, string> AreaCodeDictionary
        {
            get
            {
                // The table is built on the first read only; later reads skip this block and reuse
                // it.
                if (_AreaCodeDictionary == null)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so entering any
                    // code twice would make the first read fail. Codes with an H suffix, such as
                    // 0101H, are keys of their own, separate from 0101.
                    _AreaCodeDictionary = new Dictionary<string, string>();
                    _AreaCodeDictionary.Add("0101", "石家庄关区");
                    _AreaCodeDictionary.Add("0101H", "石家庄关区（总关）");
                    _AreaCodeDictionary.Add("0104", "新机场海关");
                    _AreaCodeDictionary.Add("0201", "太原关区");
                    _AreaCodeDictionary.Add("0301", "呼和浩特关区");
                    _AreaCodeDictionary.Add("0401", "沈阳关区");
                    _AreaCodeDictionary.Add("0501", "长春关区");
                    _AreaCodeDictionary.Add("0601", "哈尔滨关区");
                    _AreaCodeDictionary.Add("0701", "上海关区");
                    _AreaCodeDictionary.Add("0701H", "上海关区（总关）");
                    _AreaCodeDictionary.Add("0800", "南京关区");
                    _AreaCodeDictionary.Add("0801", "南京海关");
                    _AreaCodeDictionary.Add("0810", "苏州办");
                    _AreaCodeDictionary.Add("0820", "连云港办");
                    _AreaCodeDictionary.Add("0830", "扬州办");
                    _AreaCodeDictionary.Add("0840", "无锡办");
                    _AreaCodeDictionary.Add("0850", "常州办");
                    _AreaCodeDictionary.Add("0860", "泰州办");
                    _AreaCodeDictionary.Add("0870", "新生圩办");
                    _AreaCodeDictionary.Add("0901", "杭州关区");
                    _AreaCodeDictionary.Add("0901H", "杭州关区（总关）");
                    _AreaCodeDictionary.Add("0902", "杭州经济技术开发区");
                    _AreaCodeDictionary.Add("0930", "宁波关区");
                    _AreaCodeDictionary.Add("0931", "宁波海关");
                    _AreaCodeDictionary.Add("0971", "温州办");
                    _AreaCodeDictionary.Add("0972", "嘉兴办");
                    _AreaCodeDictionary.Add("0973", "湖州办");
                    _AreaCodeDictionary.Add("0974", "萧山机场办");
                    _AreaCodeDictionary.Add("0975", "绍兴办");
                    _AreaCodeDictionary.Add("0976", "义乌办");
                    _AreaCodeDictionary.Add("0977", "金华办");
                    _AreaCodeDictionary.Add("0978", "舟山办");
                    _AreaCodeDictionary.Add("0979", "衢州办");
                    _AreaCodeDictionary.Add("0981", "台州办");
                    _AreaCodeDictionary.Add("0982", "丽水办");
                }
                // Every caller receives this same mutable instance, so an entry added or removed
                // by one caller is seen by all. Looking up a code that is absent with the indexer
                // throws KeyNotFoundException, while TryGetValue returns false.
                return _AreaCodeDictionary;
            }
        }
    }

}
