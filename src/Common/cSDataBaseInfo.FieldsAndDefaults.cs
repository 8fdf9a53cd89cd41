using System.Collections.Generic;
using System.Reflection;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 消息信息类（消息提醒接口与 websocket 推送的字段）
    /// </summary>
    public partial class SVMsgInfo
    {
        /// <summary>
        /// 信息ID（同 msgId）
        /// </summary>
        public string MsgId { get { return msgId; } set { msgId = value; } }

        /// <summary>
        /// 业务ID（同 ywId）
        /// </summary>
        public string BusinessId { get { return ywId; } set { ywId = value; } }

        /// <summary>
        /// 接收用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 消息Guid主键
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// 0未发送,1 已发送
        /// </summary>
        public string MsgStatus { get; set; }

        /// <summary>
        /// 0常规提醒,1高级提醒
        /// </summary>
        public string MsgType { get; set; }

        /// <summary>
        /// 消息子类型
        /// </summary>
        public string MsgSubType { get; set; }

        /// <summary>
        /// 消息状态标记
        /// </summary>
        public string MsgFlag { get; set; }

        /// <summary>
        /// 消息描述
        /// </summary>
        public string MsgDesc { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public string IsDelete { get; set; }

        /// <summary>
        /// 主服务器消息ID
        /// </summary>
        public string svmsgid { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public string fssj { get; set; }

        /// <summary>
        /// 字符串字段默认为空串
        /// </summary>
        private static void InitialSVMsgInfo(SVMsgInfo info)
        {
            SetEmptyStrings(info);
        }

        /// <summary>
        /// 把对象的可写字符串属性置为空串
        /// </summary>
        internal static void SetEmptyStrings(object info)
        {
            foreach (PropertyInfo property in info.GetType().GetProperties())
            {
                if (property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(info, string.Empty, null);
                }
            }
        }
    }

    /// <summary>
    /// 交互数据信息类（签名任务文件）
    /// </summary>
    public partial class JQDataInfo
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string path { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 字符串字段默认为空串，md5校验位为空表
        /// </summary>
        private static void InitialJQDataInfo(JQDataInfo info)
        {
            SVMsgInfo.SetEmptyStrings(info);
            info.md5Sign = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// 不规范单据明细信息
    /// </summary>
    public partial class InvNoBgd
    {
        /// <summary>
        /// 字符串字段默认为空串
        /// </summary>
        private static void InitialInvNoBgd(InvNoBgd info)
        {
            SVMsgInfo.SetEmptyStrings(info);
        }
    }
}
