/*
 * A message with a command, summary, code and user or company fields. Only properties marked
 * DataMember take part in data-contract serialization. Setting command stores the raw string and
 * maps known values onto EnumActionCommand. Two of those values also write the raw string into the
 * static TOAD_FrameworkInfomation.BGDDownloadType, so the last such message set wins across the
 * process. Command and command are independent properties, and ToString reads only Command.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using IXTATIX.Client.Common;
using System.Runtime.Serialization;


namespace IXTATIX.Client.Entity
{
    [DataContract]
    public class TOAD_MessageEntity
    {
        /// <summary>
        /// Backing field for command only; Command has its own automatic storage.
        /// </summary>
        private string MessageCommand;

        public string Body { get; set; }
        /// <summary>
        /// 0成功，1失败
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 消息截要
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 图片文件名称
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 消息内容摘要
        /// </summary>
        public string Summary { get; set; }
        /// <summary>
        /// 具体指令
        /// </summary>
        public string Command { get; set; }
        /// <summary>
        /// 具体指令
        /// </summary>
        [DataMember]
        public string command
        {
            get
            {
                return MessageCommand;
            }
            set
            {
                MessageCommand = value;

                // A null or empty value is stored, but the mapping is skipped, so
                // EnumActionCommand keeps its earlier value, or the enum default if it was never
                // set.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Matching is exact and case-sensitive: "checkbgd" falls to default, while
                // "checkBGD" maps to RemoteCheckBgd.
                switch (value)
                {
                    case "CheckRemoteUserSignStatus":
                        EnumActionCommand = ActionCommand.RemoteSign;
                        break;
                    case "bgdDownload":
                        {
                            EnumActionCommand = ActionCommand.RemoteBGDDownload;
                            // Records which download command arrived, here "bgdDownload", for code
                            // that reads this static value later.
                            TOAD_FrameworkInfomation.BGDDownloadType = value;
                            break;
                        }
                    case "checkBGDDL":
                        {
                            EnumActionCommand = ActionCommand.RemoteBGDPLDownload;
                            // Overwrites the same static value with "checkBGDDL".
                            TOAD_FrameworkInfomation.BGDDownloadType = value;
                            break;
                        }
                    case "checkBGD":
                        {
                            EnumActionCommand = ActionCommand.RemoteCheckBgd;
                            break;
                        }
                    case "checkSkp":
                        {
                            EnumActionCommand = ActionCommand.RemoteCheckSkp;
                            break;
                        }
                    case "ConnectCheck":
                        {
                            EnumActionCommand = ActionCommand.ConnectCheck;
                            break;
                        }
                    // Unrecognized commands leave EnumActionCommand unchanged rather than
                    // resetting it.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Not a DataMember, so it is not serialized; it is filled only through the command setter
        /// or set directly.
        /// </summary>
        public ActionCommand EnumActionCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Not serialized, and nothing in this class assigns it.
        /// </summary>
        public ActionType EnumActionType
        {
            get;
            set;
        }
        [DataMember]
        public string cpcode { get; set; }
        [DataMember]
        public string nsrNo { get; set; }
        [DataMember]
        public string shxyNo { get; set; }
        [DataMember]
        public string mac { get; set; }
        [DataMember]
        public string key { get; set; }
        [DataMember]
        public string startTime { get; set; }
        [DataMember]
        public string endTime { get; set; }
        [DataMember]
        public Dictionary<string, string> md5List { get; set; }

        [DataMember]
        public string wzhmm { get; set; }
        [DataMember]
        public string kakmm { get; set; }
        [DataMember]
        public string ssd { get; set; }
        [DataMember]
        public string qylx { get; set; }
        [DataMember]
        public string bgdNo18 { get; set; }

        [DataMember]
        public string xtbz { get; set; }

        /// <summary>
        /// 用户联系方式
        /// </summary>
        [DataMember]
        public string yhLxdh { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        [DataMember]
        public string yhName { get; set; }
        /// <summary>
        /// 企业名称
        /// </summary>
        [DataMember]
        public string qyMc { get; set; }

        /// <summary>
        /// Uses Command, not command, so a message whose command alone was set prints "Command:"
        /// with nothing after it.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Command:{0}", this.Command);
        }

    }
}
