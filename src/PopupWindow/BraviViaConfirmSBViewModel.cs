/*
 * A popup view model that confirms or rejects one pending message, picked by its SbYm value.
 * Loading the popup queries the pending messages and selects the entry whose sbYm matches. OK
 * sends a confirm update on a worker thread. Cancel first asks for a reason in a modal dialog,
 * then sends a reject update that carries that reason. After a successful update the message is
 * deleted and the popup closes; a failed update re-runs the query and shows the returned code.
 * IsBusy is set while this work runs.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IXTATIX.Client.Profile;

namespace IXTATIX.Client.PopupWindow
{
    public class BraviViaConfirmSBViewModel : PopupMsgViewModelBase
    {
        /// <summary>
        /// Holds the latest query response. ConfirmSubmit and RejectSubmit reuse it as the update
        /// request after replacing its message list.
        /// </summary>
        private CompactPostRes _compactPost;
        /// <summary>
        /// The key that QueryDataWork uses to choose which returned entry becomes SVMsgInfo.
        /// </summary>
        private string _sbYm;
        private JQDataInfo _jQDataInfo;

        public CompactPostRes CompactPost
        {
            get { return _compactPost; }
            set
            {
                _compactPost = value;
                OnPropertyChanged("CompactPost");
            }
        }

        public string SbYm
        {
            get { return _sbYm; }
            set
            {
                _sbYm = value;
                OnPropertyChanged("SbYm");
            }
        }

        public JQDataInfo JQDataInfo
        {
            get { return _jQDataInfo; }
            set { _jQDataInfo = value;
            OnPropertyChanged("JQDataInfo");
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public BraviViaConfirmSBViewModel(SVMsgInfo token)
            : this(null,token)
        {

        }


        /// <summary>
        /// 显示记录日志的构造函数
        /// </summary>
        /// <param name="recordLogAction"></param>
        public BraviViaConfirmSBViewModel(Action<string, LogLevel, System.Windows.Media.SolidColorBrush, bool> recordLogAction, SVMsgInfo token)
            : base(recordLogAction,token)
        {
            // The fields start non-null so bindings can read them before Loaded runs the query.
            // Assigning fields directly raises no change notification.
            _compactPost = new CompactPostRes();
            _sbYm = String.Empty;
            _jQDataInfo = new JQDataInfo();
            this.IsCancelButtonVisible = true;
            // Button captions come from Config by numeric id.
            this.OkButtonContent = Config.GetString(2896);
            this.CancelButtonContent = Config.GetString(2897);
            // Set through the property, so it raises a change notification. token must be non-null
            // here because its sbYm is read.
            this.SbYm = token.sbYm;
        }

        protected override void DoOkCommand(object args)
        {
            //设置弹出框的状态为繁忙状态
            this.IsBusy = true;

            try
            {
                // The worker clears IsBusy once ConfirmSubmit returns. ConfirmSubmit catches its
                // own exceptions, so the reset still runs after a failed update.
                System.Threading.Thread t = new System.Threading.Thread(() =>
                {
                    ConfirmSubmit(args);
                    //设置弹出框的状态为非繁忙状态
                    this.IsBusy = false;
                });

                // The worker is STA and a background thread, so it does not keep the process alive
                // on exit. The catch below covers only creating and starting it.
                t.SetApartmentState(System.Threading.ApartmentState.STA);
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception ex)
            {
                this.IsBusy = false;
                Logger.Writer.Error(ex.ToString());
            }
        }



        protected override void DoCancelCommand(object args)
        {
            this.IsBusy = true;
            
            try
            {
                PopupReason reason = new PopupReason();
                // ShowDialog returns a nullable bool. Only true starts the rejection; false or
                // null just clears IsBusy.
                bool? flag = reason.ShowDialog();
                if (flag == true)
                {
                    // The reason is read on the UI thread before the worker starts, so the worker
                    // never touches the dialog.
                    string reasonText = reason.Reason;
                    System.Threading.Thread t = new System.Threading.Thread(() =>
                    {
                        try
                        {
                            RejectSubmit(reasonText, args);
                        }
                        catch (Exception ex)
                        {
                            this.IsBusy = false;
                            Logger.Writer.Error(ex.ToString());
                        }
                    });

                    t.SetApartmentState(System.Threading.ApartmentState.STA);
                    t.IsBackground = true;
                    t.Start();
                }
                else
                {
                    this.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                this.IsBusy = false;
                Logger.Writer.Error(ex.ToString());
            }
        }

        protected override void DoLinkCommand(object args)
        {
            // Opens LinkUri through the shell.
            System.Diagnostics.Process.Start(this.LinkUri);
        }

        protected override void Loaded(object args)
        {
            QueryDataWork(args);
        }

        /// <summary>
        /// 　查询待确认的消息数据
        /// </summary>
        /// <param name="a"></param>
        private void QueryDataWork(object a)
        {
            // Queries with message id XTSV2001 and an empty third argument. The result replaces
            // CompactPost and raises its change notification.
            CompactPost = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, MsgId.XTSV2001.ToString(), "");

            // Code 100 shows a wait message and closes the popup. DialogResult is set through
            // dynamic binding on whatever object the command passed.
            if (CompactPost.code == 100)
            {
                PopupMSGBox.Show("数据正在处理中，请稍后！");
                ((dynamic) a).DialogResult = true;
            }
            else if (CompactPost.code == 200)
            {
                // Takes the first entry whose sbYm equals SbYm. If no entry matches, SVMsgInfo
                // keeps its previous value.
                foreach (SVMsgInfo info in CompactPost.SVMsgInfo)
                {
                    if (info.sbYm.Equals(SbYm))
                    {
                        SVMsgInfo = info;
                        break;
                    }
                }
            }
            else
            {
                // Any code other than 100 or 200 shows that code and closes the popup.
                PopupMSGBox.Show(string.Format("查询失败，返回码：{0}", CompactPost.code.ToString()));
                ((dynamic) a).DialogResult = true;
            }
        }


        /// <summary>
        /// 点击确定　确认处理
        /// </summary>
        /// <param name="a"></param>
        private void ConfirmSubmit(object a)
        {
            try
            {
                // Marks the selected entry with XTJL2001, then sends only that entry. For example,
                // a query that returned three entries produces an update carrying one.
                SVMsgInfo.msgId = MsgId.XTJL2001.ToString();
                CompactPost.SVMsgInfo.Clear();
                CompactPost.SVMsgInfo.Add(SVMsgInfo);
                CompactPostRes result = BusinessDataBiz.NotifyMsgUpdate(ConfigurationInfo.CfgEntity, CompactPost, "",
                                                                        "");

                // On 200 the message is deleted. The popup is then closed on the UI thread, since
                // DialogResult and the message box need it. Dispatcher.Invoke waits for this to
                // finish.
                if (result.code == 200)
                {
                    BusinessDataBiz.NotifyMsgDelete(ConfigurationInfo.CfgEntity, CompactPost);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        PopupMSGBox.Show("确认处理完成！");
                        ((dynamic) a).DialogResult = true;
                    }), new object[0]);
                }
                else
                {
                    // On failure the popup stays open. QueryDataWork runs again to refresh
                    // CompactPost and SVMsgInfo before the code is shown.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        QueryDataWork(a);
                        PopupMSGBox.Show(string.Format("确认处理失败，返回码：{0}", result.code.ToString()));
                    }), new object[0]);
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 点击取消　拒绝处理
        /// </summary>
        /// <param name="a"></param>
        /// <param name="args"></param>
        private void RejectSubmit(string a, object args)
        {
            // Same flow as ConfirmSubmit, but it uses XTJL2002 and passes the user's reason as the
            // third argument of the update.
            SVMsgInfo.msgId = MsgId.XTJL2002.ToString();
            CompactPost.SVMsgInfo.Clear();
            CompactPost.SVMsgInfo.Add(SVMsgInfo);
            CompactPostRes result = BusinessDataBiz.NotifyMsgUpdate(ConfigurationInfo.CfgEntity, CompactPost, a,
                                                                    "");

            if (result.code == 200)
            {
                BusinessDataBiz.NotifyMsgDelete(ConfigurationInfo.CfgEntity, CompactPost);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PopupMSGBox.Show("拒绝处理完成！");
                    ((dynamic) args).DialogResult = true;
                }), new object[0]);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    QueryDataWork(args);
                    PopupMSGBox.Show(string.Format("拒绝处理失败，返回码：{0}", result.code.ToString()));
                }), new object[0]);
            }

            // If the update throws, this line is skipped; the thread in DoCancelCommand logs the
            // exception and clears IsBusy.
            this.IsBusy = false;
        }



    }
}
