/*
 * Drives a confirmation popup for one pending server message and its matching JQDataInfo entry.
 * LoadSignInfo runs first, from Loaded. It queries messages, picks the first whose sbYm equals
 * SbYm and whose msgId is XTSV1004 or XTJL1007, sets the buttons, then fetches the JQDataInfo
 * entry with the same sbYm. OK and Cancel each run their server calls on a background STA thread,
 * using the SVMsgInfo, CompactPost and JQDataInfo that LoadSignInfo filled in. OK posts JQDataInfo
 * and then marks the message XTJL1004. Cancel first asks for a reason and marks the message
 * XTJL1005. On success the message is deleted and the dialog closes through args.DialogResult; on
 * failure the data is reloaded.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.PopupWindow
{
    /// <summary>
    /// BraviViaConfirmSignView.xaml 的视图模型类
    /// </summary>
    public class BraviViaConfirmSignViewModel : PopupMsgViewModelBase
    {
        /// <summary>
        /// 返回消息体
        /// </summary>
        private CompactPostRes compactPost;
        /// <summary>
        /// Holds the last NotifyMsgQuery result, and its SVMsgInfo list is also reused as the
        /// outgoing payload. Before each update that list is cleared and refilled with only the
        /// selected message.
        /// </summary>
        public CompactPostRes CompactPost
        {
            get { return this.compactPost; }
            set
            {
                this.compactPost = value;
                this.OnPropertyChanged("CompactPost");
            }
        }

        /// <summary>
        /// 申报月份
        /// </summary>
        private string sbYm;
        /// <summary>
        /// The key that LoadSignInfo matches against both each message's sbYm and each JQDataInfo's
        /// sbYm, so both selections refer to the same period.
        /// </summary>
        public string SbYm
        {
            get { return this.sbYm; }
            set
            {
                this.sbYm = value;
                this.OnPropertyChanged("SbYm");
            }
        }

        /// <summary>
        /// 加签数据信息
        /// </summary>
        private JQDataInfo jqDataInfo;
        /// <summary>
        /// Set by LoadSignInfo to the first entry with a matching sbYm. If nothing matches, it
        /// keeps its previous value, which starts as an empty new instance.
        /// </summary>
        public JQDataInfo JQDataInfo
        {
            get { return this.jqDataInfo; }
            set
            {
                this.jqDataInfo = value;
                this.OnPropertyChanged("JQDataInfo");
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="token"></param>
        public BraviViaConfirmSignViewModel(SVMsgInfo token) : this(null, token)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="token"></param>
        public BraviViaConfirmSignViewModel(Action<string, LogLevel, SolidColorBrush, bool> recordLogAction, SVMsgInfo token)
            : base(recordLogAction, token)
        {
            // 数据初始化
            this.compactPost = new CompactPostRes();
            // The fields are assigned directly so no PropertyChanged fires for these defaults;
            // SbYm is then set through its property so the view is notified.
            this.sbYm = string.Empty;
            this.jqDataInfo = new JQDataInfo();

            // 加签申报月份
            this.SbYm =  token.sbYm;
        }

        /// <summary>
        /// OK按钮事件
        /// </summary>
        /// <param name="args"></param>
        protected override void DoOkCommand(object args)
        {
            // 忙碌锁定
            this.IsBusy = true;

            // This outer try only covers creating and starting the thread; failures inside the
            // work are caught by the lambda's own try.
            try
            {
                // 启动线程处理申报
                Thread threadProc = new Thread(() =>
                {
                    try
                    {
                        // 线程默认是在多线程单元(MTA)
                        // WPF Application对象需要启动单线程单元(STA)
                        // System.Threading.ApartmentState 枚举包含MTA、STA和 Unknown

                        string errMsg;

                        // 清除错误信息
                        this.ErrMsg = string.Empty;
                        this.ErrMsgVisibility = Visibility.Hidden;

                        // 文件校验
                        errMsg = string.Empty;
                        // CheckSKPInfo reports a problem only by filling errMsg, so a non-empty
                        // value means stop before any server call is made.
                        BusinessDataBiz.CheckSKPInfo(ref errMsg);

                        // 返回校验结果
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            // Invoke runs the assignments on the UI thread and blocks this worker
                            // until they finish.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                this.ErrMsg = errMsg;
                                this.ErrMsgVisibility = Visibility.Visible;
                            }), new object[0]);

                            // 忙碌解锁
                            this.IsBusy = false;
                            // Returning here skips the server calls and leaves the dialog open, so
                            // the user can correct the problem and press OK again.
                            return;
                        }

                        // 加签处理
                        this.BraviViaConfirmSign(args);

                        // 忙碌解锁
                        this.IsBusy = false;
                    }
                    catch (Exception exc)
                    {
                        // 忙碌解锁
                        this.IsBusy = false;

                        // Errors are only logged, with no message shown to the user; IsBusy is
                        // cleared first so the buttons become usable again.
                        Logger.Writer.Error(exc.ToString());
                    }
                });
                // 在启动该线程前，通过SetApartmentState将线程模型设置为单线程单元(STA)
                threadProc.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the process alive if the application exits
                // while a call is still pending.
                threadProc.IsBackground = true;
                threadProc.Start();
            }
            catch (Exception exc)
            {
                // 忙碌解锁
                this.IsBusy = false;

                Logger.Writer.Error(exc.ToString());
            }
        }

        /// <summary>
        /// Cancel按钮事件
        /// 
        /// 确认信息提示丢失.
        /// </summary>
        /// <param name="args"></param>
        protected override void DoCancelCommand(object args)
        {
            // 忙碌锁定
            this.IsBusy = true;

            try
            {
                // 提示确认
                var msgbox = new PopupReason();
                // ShowDialog returns a nullable bool, so both false and null are treated as the
                // user backing out.
                var result = msgbox.ShowDialog();
                if (result != true)
                {
                    // 忙碌解锁
                    this.IsBusy = false;
                    return;
                }

                // The reason is read here on the UI thread and captured by the closure before the
                // worker starts.
                var reason = msgbox.Reason;

                // 启动线程处理申报
                Thread threadProc = new Thread(() =>
                {
                    try
                    {
                        // 确认信息提示丢失
                        this.SVMsgInfo.msgId = MsgId.XTJL1005.ToString();
                        this.CompactPost.SVMsgInfo.Clear();
                        this.CompactPost.SVMsgInfo.Add(this.SVMsgInfo);
                        var doRes = BusinessDataBiz.NotifyMsgUpdate(ConfigurationInfo.CfgEntity
                            , this.CompactPost, reason, string.Empty);

                        // 返回结果
                        if (doRes.code == 200)
                        {
                            // The delete runs only after the update returned 200, and its own
                            // result is not checked before the dialog closes.
                            BusinessDataBiz.NotifyMsgDelete(ConfigurationInfo.CfgEntity, this.CompactPost);

                            // args is resolved through dynamic, so it must expose a settable
                            // DialogResult at run time or the binder throws. That exception is
                            // then logged by the catch below.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // 消息显示
                                PopupMSGBox.Show("确认信息已处理。");

                                // 关闭画面
                                ((dynamic)args).DialogResult = true;

                            }), new object[0]);
                        }
                        else
                        {
                            // On failure the data is re-queried so the view shows the server's
                            // current state. LoadSignInfo may close the dialog itself if no
                            // matching message remains.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // 再次刷新查询
                                this.LoadSignInfo(args);

                                // 忙碌解锁
                                this.IsBusy = false;

                                // 消息显示
                                PopupMSGBox.Show(string.Format("确认信息处理失败：{0}", doRes.code.ToString()));

                            }), new object[0]);
                        }

                        // 忙碌解锁
                        this.IsBusy = false;
                    }
                    catch (Exception exc)
                    {
                        // 忙碌解锁
                        this.IsBusy = false;

                        Logger.Writer.Error(exc.ToString());
                    }
                });
                // 在启动该线程前，通过SetApartmentState将线程模型设置为单线程单元(STA)
                threadProc.SetApartmentState(ApartmentState.STA);
                threadProc.IsBackground = true;
                threadProc.Start();
            }
            catch (Exception exc)
            {
                // 忙碌解锁
                this.IsBusy = false;

                Logger.Writer.Error(exc.ToString());
            }

        }

        /// <summary>
        /// 链接事件
        /// </summary>
        /// <param name="args"></param>
        protected override void DoLinkCommand(object args)
        {
            // LinkUri is handed to the shell, which opens it with whatever program is registered
            // for it.
            Process.Start(this.LinkUri);            
        }

        /// <summary>
        /// 用户登录后画面加载处理
        /// </summary>
        /// <param name="args"></param>
        protected override void Loaded(object args)
        {
            // The initial query happens here, so OK and Cancel rely on this having set SVMsgInfo
            // and JQDataInfo.
            this.LoadSignInfo(args);
        }

        /// <summary>
        /// 加签确认信息
        /// </summary>
        /// <param name="args"></param>
        private void BraviViaConfirmSign(object args)
        {
            // 加签数据确认回报主服务器
            CompactPostRes signRes = BusinessDataBiz.Md5SignListUpdate(ConfigurationInfo.CfgEntity, this.JQDataInfo);

            // doRes starts as signRes, so if the first call fails the failure message reports
            // signRes.code. For example, a returncode of 500 skips NotifyMsgUpdate, and the
            // message shows the code from the sign response.
            CompactPostRes doRes = signRes;
            if (signRes.returncode == 200)
            {
                // 确认信息已处理
                this.SVMsgInfo.msgId = MsgId.XTJL1004.ToString();
                this.CompactPost.SVMsgInfo.Clear();
                this.CompactPost.SVMsgInfo.Add(this.SVMsgInfo);
                // The message is marked XTJL1004 only after the sign data was accepted with
                // returncode 200.
                doRes = BusinessDataBiz.NotifyMsgUpdate(ConfigurationInfo.CfgEntity, this.CompactPost, string.Empty, string.Empty);
            }

            // 返回结果
            if (signRes.returncode == 200 && doRes.code == 200)
            {
                // The delete runs only when both the sign update and the message update succeeded.
                BusinessDataBiz.NotifyMsgDelete(ConfigurationInfo.CfgEntity, this.CompactPost);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // 消息显示
                    PopupMSGBox.Show("加签确认已处理。");

                    // 关闭画面
                    ((dynamic)args).DialogResult = true;
                }), new object[0]);
            }
            else
            {
                // This method runs on the worker thread, so the reload and the message box are
                // marshalled to the UI thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // 再次刷新查询
                    this.LoadSignInfo(args);

                    // 消息显示
                    PopupMSGBox.Show(string.Format("加签确认处理失败：{0}", doRes.code.ToString()));
                }), new object[0]);
            }
        }

        /// <summary>
        /// 取得加签确认消息及加签数据
        /// </summary>
        /// <param name="args"></param>
        private void LoadSignInfo(object args)
        {
            // 取得加签确认消息
            this.CompactPost = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, string.Empty, "Md5Sign");

            // 遍历加签列表
            bool hasNotice = false;

            // A non-200 query shows the bare code and closes the dialog at once; neither the
            // message nor the sign data is touched.
            if (this.CompactPost.code != 200)
            {
                PopupMSGBox.Show(string.Format("{0}", this.CompactPost.code.ToString()));

                // 关闭画面
                ((dynamic)args).DialogResult = true;
                return;
            }

            // The scan stops at the first message that passes both filters, so with several
            // matches only the earliest in the list is handled.
            foreach (SVMsgInfo item in this.CompactPost.SVMsgInfo)
            {
                // 月份一致
                if (!item.sbYm.Equals(this.SbYm))
                {
                    continue;
                }

                // 消息种别
                if (!item.msgId.Equals(MsgId.XTSV1004.ToString())
                    && !item.msgId.Equals(MsgId.XTJL1007.ToString()))
                {
                    continue;
                }

                // 经过处理
                hasNotice = true;

                // 申报消息显示
                this.SVMsgInfo = item;

                // XTSV1004 offers both confirm and cancel, while XTJL1007 hides cancel so the user
                // can only confirm.
                if (item.msgId.Equals(MsgId.XTSV1004.ToString()))
                {
                    // 取消按钮显示
                    this.IsCancelButtonVisible = true;

                    // 确认按钮显示
                    this.OkButtonContent = "确 认";

                    this.CancelButtonContent = "取 消";
                }
                else
                {
                    // 取消按钮消失
                    this.IsCancelButtonVisible = false;

                    // 确认按钮显示
                    this.OkButtonContent = "确 认";
                }

                break;
            }

            // 无待确认信息
            if (hasNotice == false)
            {
                // Having no matching message closes the dialog after telling the user; the
                // sign-data query below is skipped.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PopupMSGBox.Show("无待确认信息。");

                    // 关闭画面
                    ((dynamic)args).DialogResult = true;
                }), new object[0]);
                return;
            }

            // This second query runs only once a message was found. The loop takes the first entry
            // with the same sbYm, and if none matches, JQDataInfo keeps its previous value.
            CompactPostRes tokenJQMd5 = BusinessDataBiz.Md5SignListQuery(ConfigurationInfo.CfgEntity);
            foreach (var item in tokenJQMd5.JQDataInfo)
            {
                // 月份一致
                if (item.sbYm.Equals(this.SbYm))
                {
                    this.JQDataInfo = item;
                    return;
                }
            }
        }

    }
}
