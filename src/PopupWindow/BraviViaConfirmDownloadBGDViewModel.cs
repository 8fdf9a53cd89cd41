/*
 * A view model for a confirmation popup with only an OK button, which is labelled to download the
 * latest ticket-sample package. When the window loads, it queries the notify-message service with
 * code "1510" and shows the content of the first matching system message as the popup text. OK
 * closes the window through the object the view passes in; cancel and link do nothing.
 */
namespace IXTATIX.Client.PopupWindow
{
    using System;
    using IXTATIX.Client.Common;

    /// <summary>
    /// 确认下载弹窗窗口的逻辑层。
    /// </summary>
    public class BraviViaConfirmDownloadBGDViewModel : PopupMsgViewModelBase
    {
        #region 构造函数

        /// <summary>
        /// 初始化XTAiConfirmDownloadBGDViewModel的新实例。
        /// </summary>
        /// <param name="token">弹窗窗口显示需要的信息。</param>
        public BraviViaConfirmDownloadBGDViewModel(SVMsgInfo token)
            : this(null, token)
        {
        }

        /// <summary>
        /// 初始化XTAiConfirmDownloadBGDViewModel的新实例。
        /// </summary>
        /// <param name="recordLogAction">记录日志的回调。</param>
        /// <param name="token">弹窗窗口显示需要的信息。</param>
        public BraviViaConfirmDownloadBGDViewModel(Action<string, LogLevel, System.Windows.Media.SolidColorBrush, bool> recordLogAction, SVMsgInfo token)
            : base(recordLogAction, token)
        {
            // 根据需要是否显示取消按钮。true:显示，false:不显示。
            this.IsCancelButtonVisible = false;
            // The base constructor runs first, so this label replaces any value the base assigned.
            this.OkButtonContent = "下载最新票样包";
        }
        #endregion
        #region 自定义事件

        /// <summary>
        /// 响应确定按钮点击动作。
        /// </summary>
        /// <param name="args">由示图传递过来的一个对象。</param>
        protected override void DoOkCommand(object args)
        {
            ((dynamic)args).IsWindowClosed = true;
        }

        /// <summary>
        /// 响应取消按钮点击动作。
        /// </summary>
        /// <param name="args">由示图传递过来的一个对象。</param>
        protected override void DoCancelCommand(object args)
        {
        }

        /// <summary>
        /// 响应硬链接点击动作。
        /// </summary>
        /// <param name="args">由示图传递过来的一个对象。</param>
        protected override void DoLinkCommand(object args)
        {
        }

        /// <summary>
        /// 弹窗窗口加载完成时触发
        /// </summary>
        /// <param name="args">由示图传递过来的一个对象。</param>
        protected override void Loaded(object args)
        {
            // 获取提示信息
            CompactPostRes statusCode = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, string.Empty, "1510");

            // Any code other than 200 leaves Text unchanged.
            if (statusCode.code == 200)
            {
                // Messages are scanned in the order returned, and the first one whose id matches
                // decides the text.
                foreach (SVMsgInfo m in statusCode.SVMsgInfo)
                {
                    // Ids are compared as enum names, e.g. "XTSV1001", using case-sensitive string
                    // equality.
                    if (m.msgId.Equals(MsgId.XTSV1001.ToString()) || m.msgId.Equals(MsgId.XTSV1003.ToString()))
                    {
                        // 系统消息体
                        this.Text = m.msgContent;
                        // Returning here keeps later matching messages from overwriting the text.
                        return;
                    }

                    // XTSV1002 is handled the same way as the two ids above.
                    if (m.msgId.Equals(MsgId.XTSV1002.ToString()))
                    {
                        // 系统消息体
                        this.Text = m.msgContent;
                        return;
                    }
                }
            }
        }
        #endregion
    }
}
