/*
 * Shows popup reminder windows for incoming messages, keeping at most one open window per message
 * id and refusing some ids while others are open. Static Show filters the argument, then the
 * singleton's ShowRemind moves onto the UI thread, rejects duplicates and mutually exclusive ids,
 * creates and registers a window, and shows it. When a window closes, its Closed handler raises
 * the static Closed event with the window's token and then calls Remove, which frees that id for a
 * later reminder. The id-keyed dictionary is the state that showing and closing share.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Resources;
using IXTATIX.Client.Common;

namespace IXTATIX.Client.PopupWindow
{
    public class RemindManager
    {
        /// <summary>
        /// The single instance that Show and every window's Closed handler use, so registration and
        /// removal touch the same dictionary.
        /// </summary>
        private static RemindManager _instance = new RemindManager();
        private object _syncObj = new object();
        /// <summary>
        /// Holds an id from registration in ShowRemind until that window's Closed handler removes
        /// it.
        /// </summary>
        private Dictionary<string, PopupRemind> _remindList;
        #region 事件
        /// <summary>
        /// Replaced only through compare-exchange in the accessors below, and invoked from each
        /// window's Closed handler.
        /// </summary>
        private static ClosePopupRemindHandler _closed;
        /// <summary>
        /// 提醒窗口关闭时触发。
        /// </summary>
        public static event ClosePopupRemindHandler Closed
        {
            add
            {
                ClosePopupRemindHandler comparand, original;
                // Combines with a snapshot and publishes only if _closed still equals that
                // snapshot; if another thread changed it meanwhile, the loop retries with the new
                // value so no subscription is lost.
                do
                {
                    original = _closed;
                    comparand = (ClosePopupRemindHandler)Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _closed, comparand, original) != original);
            }
            remove
            {
                ClosePopupRemindHandler comparand, original;
                // Same retry loop with Delegate.Remove; removing a handler that was never added
                // leaves the list unchanged.
                do
                {
                    original = _closed;
                    comparand = (ClosePopupRemindHandler)Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _closed, comparand, original) != original);
            }
        }
        #endregion
        /// <summary>
        /// 显示消息提醒。
        /// </summary>
        /// <param name="token">将要显示的提醒消息参数。</param>
        private bool ShowRemind(SVMsgInfo token)
        {
            // Checks and registration run on the UI thread, as Remove does, so they never
            // interleave and no thread holds the lock while it waits on the UI thread.
            if (!Application.Current.Dispatcher.CheckAccess())
                return Application.Current.Dispatcher.Invoke(new Func<bool>(() => ShowRemind(token)));
            /*
             * 已有提醒时，处理逻辑如下：
             * 1.同类型的提醒只显示一次，已经存在时忽略这次提醒（不弹窗）；
             * 2.版本升级提醒、申报提醒、扣款公告三者互斥，已有其中一种时，其它两种都弹不了
             */
            if (_remindList.ContainsKey(token.msgId))
            {
                // A repeated id is dropped, e.g. two XTTS1001 messages in a row open only one
                // window.
                return false;
            }
            else if (token.msgId == MsgId.XTSV1001.ToString()
                && (_remindList.ContainsKey(MsgId.XTSV1002.ToString())
                    || _remindList.ContainsKey(MsgId.XTSV1003.ToString())))
            {   //当前正在显示申报提醒或扣款公告，版本升级提醒弹不了
                // XTSV1001, XTSV1002 and XTSV1003 exclude one another; other ids such as XTSV1004
                // pass these checks whenever their own id is not open.
                return false;
            }
            else if (token.msgId == MsgId.XTSV1002.ToString()
                && (_remindList.ContainsKey(MsgId.XTSV1001.ToString())
                    || _remindList.ContainsKey(MsgId.XTSV1003.ToString())))
            {   //当前正在显示版本升级提醒或扣款公告，申报提醒弹不了
                return false;
            }
            else if (token.msgId == MsgId.XTSV1003.ToString()
                && (_remindList.ContainsKey(MsgId.XTSV1001.ToString())
                    || _remindList.ContainsKey(MsgId.XTSV1002.ToString())))
            {   //当前正在显示版本升级提醒或申报提醒，扣款公告弹不了
                // Example: with XTSV1002 open, an XTSV1003 message matches this branch and returns
                // false.
                return false;
            }

            // This runs on the UI thread, so Dispatcher.Invoke runs the delegate inline.
            lock (_syncObj)
            {
                return Application.Current.Dispatcher.Invoke(new Func<bool>(() =>
                {
                    PopupRemind remindWindow = null;
                    // A msgId that does not parse as a MsgId leaves remindWindow null, so nothing
                    // is registered and false is returned.
                    if (Enum.TryParse(token.msgId, out MsgId msgId))
                        switch (msgId)
                        {
                            case MsgId.XTTS1001:
                                remindWindow = new PopupRemind(token.msgTitle)
                                {
                                    ButtonVisibility = Visibility.Visible,
                                    ButtonContent = "查看详细"
                                };
                                break;
                            case MsgId.XTSV1001:   //旧的main窗口消息ID
                            case MsgId.XTSV1002:   //申报提醒
                            case MsgId.XTSV1003:   //扣款公告
                            case MsgId.XTJL1003:
                            case MsgId.XTSV1004:   //版本公告
                            case MsgId.XTJL1004:
                            case MsgId.XTJL1005:
                            case MsgId.XTTS1004:
                            case MsgId.XTJL1006:
                            case MsgId.XTSV2001:
                            case MsgId.XTJL1007:
                            case MsgId.XTJL2001:
                            case MsgId.XTJL2002:
                            case MsgId.XTSV3001:
                            // Every parsed id other than XTTS1001 lands here, and both branches
                            // build identically configured windows.
                            default:
                                remindWindow = new PopupRemind(token.msgTitle)
                                {
                                    ButtonVisibility = Visibility.Visible,
                                    ButtonContent = "查看详细"
                                };
                                break;
                        }

                    if (remindWindow != null)
                    {
                        // Set before registration so the Closed handler reports this window's own
                        // message.
                        remindWindow.Token = token;
                        // Registered before Show so a later call for the same id is rejected by
                        // the ContainsKey check.
                        _remindList.Add(token.msgId, remindWindow);
                        remindWindow.Closed += (sender, e) =>
                        {
                            if (_closed != null)
                            {
                                // Subscribers receive the window as sender and the value of its
                                // Token when it closes.
                                _closed(remindWindow, new CloseRemindEventArgs(remindWindow.Token));
                            }

                            // Freeing the id afterwards lets that reminder, or another of the
                            // exclusive trio, open again.
                            _instance.Remove(token.msgId);
                        };
                        remindWindow.Show();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }));

            }
        }
        /// <summary>
        /// 关闭显示
        /// </summary>
        public void Remove(string e)
        {
            // Remove may be called from any thread; the lock serializes it with the registration
            // block in ShowRemind.
            lock (_syncObj)
            {
                if (_remindList.ContainsKey(e))
                {
                    _remindList.Remove(e);
                }
            }
        }
        /// <summary>
        /// 提醒消息显示窗口。
        /// </summary>
        /// <param name="token">要显示的消息参数。</param>
        public static bool Show(object token)
        {
            // A null or non-SVMsgInfo argument returns false without touching the UI; otherwise
            // the result says whether a window opened.
            return token is SVMsgInfo message  //约束不接受token为null
                && _instance.ShowRemind(message);
        }

        public RemindManager()
        {
            _remindList = new Dictionary<string, PopupRemind>();
        }
    }
}
