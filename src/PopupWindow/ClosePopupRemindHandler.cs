using System;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// 关闭提醒窗口事件句柄。
    /// </summary>
    public delegate void ClosePopupRemindHandler(object sender, CloseRemindEventArgs e);
    /// <summary>
    /// 关闭提醒窗口事件参数。
    /// </summary>
    public class CloseRemindEventArgs : EventArgs
    {
        /// <summary>
        /// 关闭的提醒窗口的 Token 属性值。
        /// </summary>
        public SVMsgInfo Token { get; set; }

        /// <summary>
        /// 关闭的提醒窗口的消息（即 Token）。
        /// </summary>
        public SVMsgInfo MsgInfo
        {
            get { return Token; }
            set { Token = value; }
        }

        /// <summary>
        /// 构造关闭提醒窗口事件参数。
        /// </summary>
        public CloseRemindEventArgs(SVMsgInfo token)
        {
            // Carries the same SVMsgInfo the window was shown with, so handlers can tell which
            // msgId closed.
            Token = token;
        }
    }
}
