/*
 * Describes the WebSocket notification hub: open the connection, register or remove handlers per
 * event type, send text, close.
 */
using System;

namespace IXTATIX.Client.WebSocketService
{
    /// <summary>
    /// 报文通知中心：连接、注册/注销各类通知的处理方法、发送消息、关闭
    /// </summary>
    public interface IEventCenter
    {
        void InitWebSocket();

        /// <summary>
        /// Handlers are keyed by an enum value, so any enum type can serve as the event category;
        /// the bool reports whether the change was made.
        /// </summary>
        bool AddEventListener(Enum EventType, WebSocketEventHandler handler);

        bool RemoveEventListener(Enum EventType, WebSocketEventHandler handler);

        bool SendMessage(string strMsg);

        void Close();
    }
}
