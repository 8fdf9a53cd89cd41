/*
 * A popup message view model that offers only a close button: the cancel button is hidden and the
 * OK button is relabelled. Pressing OK sets IsOk, which closes the bound view, and the link
 * command hands LinkUri to Process.Start; cancel and load do nothing.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// 系统连结
    /// </summary>
    public class BraviViaConfirmYSBViewModel : PopupMsgViewModelBase
    {
        #region Property

        /// <summary>
        /// Backing field for IsOk; stays false until OK is pressed.
        /// </summary>
        private bool isOk;
        /// <summary>
        /// 已确认：置为 true 时视图（PopupMsgView.IsWindowClosed 绑定此属性）关闭
        /// </summary>
        public bool IsOk
        {
            get { return isOk; }
            set
            {
                isOk = value;
                // Notification is raised on every set, even when the value is unchanged.
                OnPropertyChanged("IsOk");
            }
        }
        #endregion

        #region CTOR

        /// <summary>
        /// C'Tor
        /// </summary>
        /// <param name="token">Token信息</param>
        public BraviViaConfirmYSBViewModel(SVMsgInfo token)
            : this(null, token)
        {
        }

        /// <summary>
        /// C'Tor
        /// </summary>
        /// <param name="token">Token信息</param>
        public BraviViaConfirmYSBViewModel(Action<string, LogLevel, SolidColorBrush, bool> recordLogAction, SVMsgInfo token)
            : base(recordLogAction, token)
        {
            // With cancel hidden, OK is the only button left for closing the popup.
            IsCancelButtonVisible = false;
            OkButtonContent = "关闭";
        }
        #endregion

        #region Protected Method

        /// <summary>
        /// 确认
        /// </summary>
        protected override void DoOkCommand(object args)
        {
            // The window is not closed directly here; closing happens through the binding on IsOk.
            IsOk = true;
        }

        /// <summary>
        /// 取消
        /// </summary>
        protected override void DoCancelCommand(object args)
        {
        }

        /// <summary>
        /// 进行链接
        /// </summary>
        protected override void DoLinkCommand(object args)
        {
            // LinkUri comes from the base class and is passed to Process.Start as it is.
            System.Diagnostics.Process.Start(LinkUri);
        }

        protected override void Loaded(object args)
        {
        }
        #endregion
    }
}
