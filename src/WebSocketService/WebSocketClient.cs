using System;

namespace IXTATIX.Client.WebSocketService
{
    /// <summary>
    /// 窗口使用的 websocket 客户端：启动与注册处理方法都交给报文通知中心 MessageCenter
    /// </summary>
    public sealed class WebSocketClient
    {
        public static readonly WebSocketClient Instance = new WebSocketClient();

        private WebSocketClient()
        {
        }

        /// <summary>
        /// 连接服务器（MessageCenter.InitWebSocket）
        /// </summary>
        public void Start()
        {
            MessageCenter.GetInstance().InitWebSocket();
        }

        /// <summary>
        /// 注册指定类型的通知处理（MessageCenter.AddEventListener）
        /// </summary>
        public bool AddHandler(Enum eventType, WebSocketEventHandler handler)
        {
            return MessageCenter.GetInstance().AddEventListener(eventType, handler);
        }
    }
}
