/*
 * Wraps a received SVMsgInfo message as a pending task entry, with the time it was added and a
 * display text chosen by the message's msgId. Token and StartFunction read the same field, so
 * replacing Token also changes StartFunction.
 */
using System;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.Entity
{
    public class GTaskEntity
    {
        public GTaskEntity(SVMsgInfo token)
        {
            Token = token;
        }

        private SVMsgInfo _token;
        public SVMsgInfo Token
        {
            get { return _token; }
            set { _token = value; }
        }

        /// <summary>
        /// 启动该任务的消息（即 Token）
        /// </summary>
        public SVMsgInfo StartFunction
        {
            get { return _token; }
        }



        public string DisplayText
        {
            get
            {                              
                string displayText = string.Empty;
                MsgId msgId = MsgId.None;
                // A msgId that does not parse to a MsgId name yields an empty string. A numeric
                // string such as "5" does parse, even if no member has that value, and then
                // reaches the default case. A null Token throws here.
                if (!Enum.TryParse<MsgId>(Token.msgId, out msgId))
                {
                    return displayText;
                }
                switch (msgId)
                {
                    case MsgId.XTSV1001:
                    case MsgId.XTSV1002:
                    case MsgId.XTSV1003:
                    case MsgId.XTTS1001:
                        displayText = Token.msgTitle;
                        break;
                    case MsgId.XTSV1004:
                    case MsgId.XTJL1007:
                    case MsgId.XTSV2001:
                        // The reporting period from sbYm and the title are placed into the
                        // GTask_ShowText format string.
                        displayText = string.Format(Message.GTask_ShowText, Token.sbYm, Token.msgTitle); 
                        break;
                    
                    #region 预留                        
                    // These reserved ids currently give an empty string, the same as the default
                    // case.
                    case MsgId.XTJL1003:                                              
                    case MsgId.XTJL1004:
                    case MsgId.XTJL1005:                    
                    case MsgId.XTTS1004:
                    case MsgId.XTJL1006:                       
                        break;
                    #endregion (End)


                    default:
                        break;
                }
                return displayText;
            }
        }
       
        /// <summary>
        /// 添加时间
        /// </summary>
        private DateTime _addTime;
        public DateTime AddTime
        {
            get { return _addTime; }
            set { _addTime = value; }
        }

    }
}
