/*
 * Keeps the main window's task list in step with the server's pending messages and acknowledges
 * pushed messages. GetWebSocketService queries the server, drops tasks the server no longer lists
 * and adds the returned ones, while IsTaskRunning combines three busy flags from
 * TOAD_FrameworkInfomation.
 */
using System;
using System.Linq;
using IXTATIX.Client.Entity;
using IXTATIX.Client.WebSocketService;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 任务列表的刷新与 websocket 消息的回复
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// 向服务器查询消息，加入窗口的任务列表
        /// </summary>
        public static void GetWebSocketService(BraviViaMainWindow window)
        {
            CompactPostRes result = BusinessDataBiz.NotifyMsgQuery(ConfigurationInfo.CfgEntity, string.Empty, "BraviViaMainWindow");
            // A non-200 code or a missing message list leaves the current task list untouched.
            if (result.code != 200 || result.SVMsgInfo == null)
            {
                return;
            }
            // 服务器上已没有的消息（已处理、已删除）移出任务列表
            foreach (GTaskEntity task in window.GTaskManager.GTaskCollection.Where(t => !result.SVMsgInfo.Any(m => m.Guid == t.Token.Guid)).ToList())
            {
                // ToList above builds the list of stale tasks first, so Remove here does not
                // change the collection that is being enumerated.
                window.GTaskManager.Remove(task);
            }
            foreach (SVMsgInfo msg in result.SVMsgInfo)
            {
                // Every message in the reply goes to Add with AddTime set to now, whether or not a
                // task with its Guid was already listed.
                window.GTaskManager.Add(new GTaskEntity(msg) { AddTime = DateTime.Now });
            }
        }

        /// <summary>
        /// 回复服务器：推送的消息已收到
        /// </summary>
        public static void WebSocketKeepAliveCallBackMsg(SVMsgInfo msg)
        {
            // Always reports 成功 for msg.MsgId; a null msg throws.
            MessageCenter.GetInstance().CheckStateNotify(msg.MsgId, TOAD_RemoteResult.成功);
        }

        /// <summary>
        /// 正在下载、远程操作或检测口岸卡
        /// </summary>
        public static bool IsTaskRunning()
        {
            return TOAD_FrameworkInfomation.IsRemoteOperate || TOAD_FrameworkInfomation.IsQuerying || TOAD_FrameworkInfomation.IsKakChecking;
        }
    }
}
