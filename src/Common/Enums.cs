/*
 * Enumerations and constants shared by the client: websocket event kinds, command kinds, result
 * and progress codes, message ids, status codes and folder names. Members without explicit values
 * number from 0 in declaration order. The explicit codes (0–6, 302, 308–311, and -90/-89) are kept
 * apart so that a single integer can be read without ambiguity.
 */
namespace IXTATIX.Client.Common
{
    /// <summary>
    /// websocket 通知的动作类型
    /// </summary>
    public enum ActionType
    {
        Open,
        Error,
        Close,
        Message
    }

    /// <summary>
    /// 远程（或本地）下达的动作指令
    /// </summary>
    public enum ActionCommand
    {
        /// <summary>
        /// None is 0, the default value of an unset ActionCommand.
        /// </summary>
        None,
        RemoteBGDDownload,
        RemoteSign,
        RemoteCheckBgd,
        RemoteCheckSkp,
        RemoteBGDPLDownload,
        ConnectCheck,
        LocalBGDDownload
    }

    /// <summary>
    /// 远程操作的结果码（0成功，1失败）
    /// </summary>
    public enum TOAD_RemoteResult
    {
        /// <summary>
        /// These values are the integers exchanged as results; renumbering changes what a receiver
        /// sees.
        /// </summary>
        成功 = 0,
        失败 = 1,
        未连接口岸卡 = 2,
        口岸卡密码为空 = 3,
        口岸卡密码错误次数 = 4,
        网络异常 = 5,
        客户端无此功能 = 6,
        /// <summary>
        /// 302 is set explicitly, so it does not follow 6.
        /// </summary>
        客户端繁忙 = 302
    }

    /// <summary>
    /// 服务器消息的类型ID
    /// </summary>
    public enum MsgId
    {
        /// <summary>
        /// None is 0, so an unset MsgId reads as None.
        /// </summary>
        None,
        XTSV1001,
        XTSV1002,
        XTSV1003,
        XTSV1004,
        XTSV2001,
        XTSV3001,
        XTTS1001,
        XTTS1004,
        XTJL1002,
        XTJL1003,
        XTJL1004,
        XTJL1005,
        XTJL1006,
        XTJL1007,
        XTJL2001,
        XTJL2002,
        JALDAZA1002,
        JALDAZA1003,
        JALDAZA2002,
        APP1002,
        APP2001,
        APP2002
    }

    /// <summary>
    /// 口岸卡校验的发起方式
    /// </summary>
    public enum KakCheckCommond
    {
        Check,
        Refresh,
        EditKakPWD,
        AutoDownBefore
    }

    /// <summary>
    /// 错误编号
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// There is no ER004, so the numeric values drift from the suffixes: ER005 is 3 and ER013
        /// is 10.
        /// </summary>
        ER001,
        ER002,
        ER003,
        ER005,
        ER006,
        ER007,
        ER008,
        ER009,
        ER010,
        ER011,
        ER012,
        ER013
    }

    /// <summary>
    /// 升级检查结果
    /// </summary>
    public enum UpdateType
    {
        NoUpdate,
        NeedUpdate,
        Error
    }

    /// <summary>
    /// 备份与云端操作的状态码
    /// </summary>
    public enum CommonStatusEnum
    {
        /// <summary>
        /// The negative values are error codes, while 1 and 5 identify backup types; the two kinds
        /// share this enum.
        /// </summary>
        CLOUD_NET_ERROR = -89,//网络异常
        BACKUP_DBERROR = -90,//备份数据库失败
        CLOUD_AUTO_TYPE = 1,//自动代办
        NO5 = 5//自动备份文书
    }

    /// <summary>
    /// 备份与临时文件夹名称
    /// </summary>
    public static class CommonTextEnum
    {
        public const string IXTATIX_BackupFloderName = "IXTATIX_Backup";//备份文件夹
        public const string FLODERNAMEDB = "DB";//数据库文件夹
        public const string TSSBTEMPFLODER = "TSSBTemp";//临时文件夹
    }

    /// <summary>
    /// 远程任务的错误码（与 TOAD_RemoteResult 的结果码不重）
    /// </summary>
    public enum TOAD_RemoteProgress
    {
        /// <summary>
        /// These continue past 302 so they never collide with TOAD_RemoteResult codes.
        /// </summary>
        远程任务错误 = 308,
        本地任务错误 = 309
    }

    /// <summary>
    /// 服务器设置的错误码：收到时停止自动下载
    /// </summary>
    public enum TOAD_RemoteDomain
    {
        /// <summary>
        /// 310 and 311 follow the progress codes in the same range.
        /// </summary>
        设置消息车牌参数 = 310,
        设置车牌不匹配 = 311
    }
}
