/*
 * Holds the fields of one notification as plain get/set properties. The lowercase command setter
 * is the only one with side effects: it maps a recognised command string to an ActionCommand value
 * in EnumActionCommand. For the two download commands it also copies the string into
 * TOAD_FrameworkInfomation.BGDDownloadType. The uppercase Command property has separate storage
 * and is what ToString prints. Messages and md5List keep whatever reference is assigned.
 */
using System;
using IXTATIX.Client.Common;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Forms;

namespace IXTATIX.Client.WebSocketService
{
    public class NotificationMessage
    {
        private string _Body;
        public string Body
        {
            get { return _Body; }
            set { _Body = value; }
        }
        private string _code;
        public string code
        {
            get { return _code; }
            set { _code = value; }
        }
        private string _msg;
        /// <summary>
        /// 返回信息
        /// </summary>
        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
        private string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }
        private string _Summary;
        public string Summary
        {
            get { return _Summary; }
            set { _Summary = value; }
        }
        private string _Command;
        public string Command
        {
            get { return _Command; }
            set { _Command = value; }
        }
        /// <summary>
        /// This field is separate from _Command above, so setting either property never changes the
        /// other.
        /// </summary>
        private string _command;
        public string command
        {
            get { return _command; }
            set
            {
                // The raw string is stored before any check, so the getter returns it even when it
                // matches no command.
                _command = value;
                // Null or empty leaves EnumActionCommand at its current value, which is the enum
                // default unless it was set earlier.
                if (string.IsNullOrEmpty(_command))
                {
                    return;
                }
                // Matching is exact and case-sensitive, so an unrecognised string such as "Sign"
                // leaves EnumActionCommand unchanged.
                if (_command == "bgd_download")
                {
                    EnumActionCommand = ActionCommand.RemoteBGDDownload;
                    // Calling ToString on a string returns that same string, so BGDDownloadType
                    // receives "bgd_download" here and "bgd_upgrade_query_download" in the later
                    // branch. This sets state on TOAD_FrameworkInfomation, not on this message.
                    TOAD_FrameworkInfomation.BGDDownloadType = value.ToString();
                }
                else if (_command == "sign")
                {
                    EnumActionCommand = ActionCommand.RemoteSign;
                }
                else if (_command.Equals("bgd_upgrade_query"))
                {
                    EnumActionCommand = ActionCommand.RemoteCheckBgd;
                }
                else if (_command.Equals("skp_upgrade_query"))
                {
                    EnumActionCommand = ActionCommand.RemoteCheckSkp;
                }
                else if (_command.Equals("bgd_upgrade_query_download"))
                {
                    EnumActionCommand = ActionCommand.RemoteBGDPLDownload;
                    TOAD_FrameworkInfomation.BGDDownloadType = value.ToString();
                }
            }
        }


        private string _cpcode;
        public string cpcode
        {
            get { return _cpcode; }
            set { _cpcode = value; }
        }

        private string _key;
        public string key
        {
            get { return _key; }
            set { _key = value; }
        }

        private string _startTime;
        public string startTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        private string _endTime;
        public string endTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        /// <summary>
        /// md5列表
        /// </summary>
        private Dictionary<string, string> _md5List;
        public Dictionary<string, string> md5List
        {
            get { return _md5List; }
            set { _md5List = value; }
        }

        /// <summary>
        /// 动作指令
        /// </summary>
        public ActionCommand EnumActionCommand { get; set; }
        /// <summary>
        /// 动作类型
        /// </summary>
        public ActionType EnumActionType { get; set; }

        /// <summary>
        /// This prints Command, not the lowercase command that sets EnumActionCommand. With only
        /// command = "sign" set, Command is null, and string.Format renders null as empty, giving
        /// "命令：[]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("命令：[{0}]", Command);
        }

        /// <summary>
        /// 消息集合对象
        /// </summary>
        private List<SVMsgInfo> _Messages;
        /// <summary>
        /// 消息集合对象
        /// </summary>
        public List<SVMsgInfo> Messages
        {
            get { return _Messages; }
            set { _Messages = value; }
        } 
    }
}
