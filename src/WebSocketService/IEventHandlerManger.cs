/*
 * Describes the set of handlers for one event type, to which a single notification is broadcast.
 */
namespace IXTATIX.Client.WebSocketService
{
    /// <summary>
    /// 同一类型通知的处理方法集合
    /// </summary>
    public interface IEventHandlerManger
    {
        bool AddHandler(WebSocketEventHandler eventHandler);

        bool RemoveHandler(WebSocketEventHandler eventHandler);

        void BroadCastEvent(NotificationMessage message);
    }
}
