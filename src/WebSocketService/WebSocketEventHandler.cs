namespace IXTATIX.Client.WebSocketService
{
    /// <summary>
    /// 处理 websocket 通知消息的方法
    /// </summary>
    public delegate void WebSocketEventHandler(NotificationMessage message);
}
