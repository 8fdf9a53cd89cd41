/*
 * Keeps one shared WebSocket connection to the server and turns its traffic and state changes into
 * NotificationMessage objects for registered listeners. InitWebSocket builds the connection URL
 * from a signed token, wires up the socket events, prepares a retry timer and connects
 * asynchronously. Every event (open, incoming text, error, close) is wrapped in a
 * NotificationMessage and given to the Notifier, whose callback onNotifier forwards it to the
 * handlers registered for its ActionType. Outgoing replies are flat or nested JSON objects built
 * by FormatParams and sent only while the socket is open. When the connection drops, it reconnects
 * after a short pause and then retries on a timer until it opens again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXTATIX.Client.Common;
using WebSocketSharp;
using Newtonsoft.Json;
using IXTATIX.Client.Entity;
using IXTATIX.Client.Log;
using System.Timers;
using Logger = IXTATIX.Client.Log.Logger;

namespace IXTATIX.Client.WebSocketService
{
    /// <summary>
    /// Process-wide singleton reached through GetInstance. The socket, the timer and the Notifier
    /// are replaced on every InitWebSocket call, so event handlers always refer to the current
    /// ones.
    /// </summary>
    public sealed class MessageCenter : IEventCenter
    {
        private string m_KeyValue;
        /// <summary>
        /// Listener registry: one handler manager per event type, created the first time a listener
        /// is added for that type.
        /// </summary>
        private Dictionary<Enum, IEventHandlerManger> eHandlers;
        /// <summary>
        /// Created in InitWebSocket, so nothing is notified and InvokeAction does nothing until the
        /// socket has been initialised.
        /// </summary>
        private Notifier notify;
        private WebSocket webSocket;
        private static MessageCenter uniqueInstance;
        private static readonly object syncRoot = new Object();
        /// <summary>
        /// Serialises Reconnect, which is entered from timer threads as well as from callers.
        /// </summary>
        private static readonly object reconnectsyncRoot = new Object();
        private static readonly object InvokeActionsyncRoot = new Object();
        /// <summary>
        /// HGDM value as it was at the last InitWebSocket (null stored as empty), compared by
        /// ChangeKeyToConnect.
        /// </summary>
        private string temp_key;         
        /// <summary>
        /// The default of 600 gives a timer interval of 600 * 1000 = 600000 ms, so a retry every
        /// ten minutes.
        /// </summary>
        private int timeOut;//重连间隔时间（秒）
        private System.Timers.Timer timer;

        /// <summary>
        /// 获取报文通知中心的唯一实例
        /// </summary>
        /// <returns></returns>
        public static MessageCenter GetInstance()
        {
            // Double-checked locking: the outer test avoids taking the lock once the instance
            // exists, and the inner test stops two threads that both passed the outer test from
            // creating two instances.
            if (uniqueInstance == null)
            {
                lock (syncRoot)
                {
                    if (uniqueInstance == null)
                    {
                        uniqueInstance = new MessageCenter();
                    }
                }
            }
            return uniqueInstance;
        }

        /// <summary>
        /// MessageCenter的构造函数
        /// </summary>
        private MessageCenter()
        {
            this.eHandlers = new Dictionary<Enum, IEventHandlerManger>();
            this.m_KeyValue = "电子税务局出口退税管理功能";
            this.temp_key = string.Empty;
            timeOut = 600;
        }

        /// <summary>
        /// 初始化websocket
        /// </summary>
        public void InitWebSocket()
        {
            try
            {
                // 再次初始化（如 ChangeKeyToConnect）时先关闭旧连接：去掉其重连与消息处理，释放旧的重连计时器
                if (this.webSocket != null)
                {
                    this.webSocket.OnClose -= WebSocketClose;
                    this.webSocket.OnMessage -= OnMessage;
                    // The old timer is disposed so its Elapsed handler cannot call Reconnect on
                    // the new socket.
                    timer.Dispose();
                    this.webSocket.Close();
                }
                // A fresh Notifier bound to onNotifier. Listeners kept in eHandlers survive
                // re-initialisation, because the registry lives outside the Notifier.
                this.notify = new Notifier(new Action<NotificationMessage>(onNotifier));                

                string url;
                // The whole query string is the Base64 token. The URL is fixed when the WebSocket
                // object is created, so later ConnectAsync retries on this object reuse the token
                // computed here.
                url = TOAD_FrameworkInfomation.WebSocketURL + "?" + CalculateConnectionToken();
                this.webSocket = new WebSocket(url);                
                this.webSocket.OnMessage += OnMessage;
                this.webSocket.OnOpen += new EventHandler(WebSocketOpen);
                this.webSocket.OnError += new EventHandler<ErrorEventArgs>(WebSocketError);              
                this.webSocket.OnClose += new EventHandler<CloseEventArgs>(WebSocketClose);

                // The timer exists before connecting, since WebSocketOpen stops it.
                timer = new System.Timers.Timer();
                timer.Interval = timeOut * 1000;
                timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                // Built stopped. Only WebSocketClose starts it, and WebSocketOpen stops it.
                timer.Stop();
                // Records the HGDM this connection was made for, so ChangeKeyToConnect can tell
                // when it changes.
                this.temp_key = ConfigurationInfo.HGDM ?? string.Empty;
                this.webSocket.ConnectAsync();
            }
            catch (Exception ex)
            {
                // Setup failures are only logged. The caller gets no error, and IsAlive stays
                // false.
                Logger.Writer.Error(ex.ToString());
            }
        }

        private static string CalculateConnectionToken()
        {
            // CPCode comes from QyId, and Time is the local time as 14 digits. Key is the MD5 of
            // CPCode followed by Time, using the helper's mode 0. The object is serialised to JSON
            // and Base64-encoded, so the token changes every second it is computed.
            WebSocketConnectionToken webSocketConnectionToken = new WebSocketConnectionToken();
            webSocketConnectionToken.CPCode = ConfigurationInfo.CfgEntity.QyId;
            webSocketConnectionToken.Time = DateTime.Now.ToString("yyyyMMddHHmmss");            
            webSocketConnectionToken.Key = BizFunction.StringToMD5Hash(webSocketConnectionToken.CPCode + webSocketConnectionToken.Time, 0);
            webSocketConnectionToken.From = "connection";
            return BizFunction.EncodeBase64(JsonConvert.SerializeObject(webSocketConnectionToken));            
        }

        /// <summary>
        /// 当前Key和网络中心Key是否一致，已不同重新连接
        /// </summary>
        public void ChangeKeyToConnect()
        {
            // A null HGDM counts as empty on both sides. The socket is rebuilt only when the value
            // differs from the one captured at the last InitWebSocket.
            if (!this.temp_key.Equals(ConfigurationInfo.HGDM ?? string.Empty))
            {
                InitWebSocket();
            }
        }

        public void WebSocketOpen(object sender, EventArgs e)
        {
            // Ends the periodic retries started by WebSocketClose once a connection succeeds.
            timer.Stop();
            //消息提示用户，已连接到服务器
            NotificationMessage notificationMessage = new NotificationMessage();
            notificationMessage.Summary=("重新连接成功！");            
            notificationMessage.EnumActionType = (ActionType.Open);
            // Reaches listeners registered for ActionType.Open, including on the very first
            // connect.
            this.notify.Notify(notificationMessage);
        }

        /// <summary>
        /// 收到消息时的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMessage(object sender, MessageEventArgs e)
        {
            // Only text frames are handled. Binary frames are ignored.
            if (e.IsText)
            {
                // While IsBlackList is set, incoming messages are dropped before they are parsed.
                if (IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsBlackList)
                    return;
                this.notify.Notify(onMsgHandler(e.Data));
            }
        }

        private void WebSocketError(object sender, ErrorEventArgs e)
        {
            NotificationMessage notificationMessage = new NotificationMessage();
            notificationMessage.Summary=("WebSocketError");
            notificationMessage.Body = e.Message;
            notificationMessage.Icon=("/TOAD_PlugIns_DZSWJ;component/WebSocketService/images/avatar.jpg");
            // The error text goes in both Body and Command, and listeners receive it under
            // ActionType.Error.
            notificationMessage.Command = (e.Message);
            notificationMessage.EnumActionType = (ActionType.Error);
            this.notify.Notify(notificationMessage);
        }

        //定时为检测服务器连接情况

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread every interval until the timer is stopped, because
            // System.Timers.Timer repeats by default.
            Reconnect();
        }

        private void WebSocketClose(object sender, CloseEventArgs e)
        {
            // While IsBlackList is set, the close is neither reported nor followed by a reconnect.
            if (IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsBlackList)
                return;

            NotificationMessage notificationMessage = new NotificationMessage();
            notificationMessage.Summary=("WebSocketClose");
            notificationMessage.Body = e.Reason;
            notificationMessage.Command = ("WebSocketClose");
            notificationMessage.EnumActionType = (ActionType.Close);
            this.notify.Notify(notificationMessage);

            // Blocks the close-event thread for two seconds before the first reconnect attempt.
            System.Threading.Thread.Sleep(2000);

            this.webSocket.ConnectAsync();               
            // If ConnectAsync fails, the timer keeps calling Reconnect every timeOut seconds until
            // WebSocketOpen stops it.
            timer.Start();
        }

        public bool IsAlive
        {
            get
            {
                // False before InitWebSocket has created a socket.
                return this.webSocket != null && this.webSocket.IsAlive;
            }
        }

        /// <summary>
        /// 实时连接
        /// </summary>
        public void Reconnect()
        {
            lock (reconnectsyncRoot)
            {
                if (this.webSocket != null)
                {
                    // An already-live connection is left alone, so overlapping timer ticks cannot
                    // start a second connect.
                    if (this.webSocket.IsAlive)
                    {
                        return;
                    }
                    this.webSocket.ConnectAsync();
                }
            }            
        }        


        /// <summary>
        /// 发送字符串消息
        /// </summary>
        /// <param name="strMsg"></param>
        public bool SendMessage(string strMsg)
        {
            bool flag = false;
            // Returns false without logging when InitWebSocket has never run.
            if (this.webSocket == null)
            {
                return flag;
            }
            try
            {
                // websocket-sharp's Send returns nothing: the message goes out only on an open connection.
                flag = this.webSocket.ReadyState == WebSocketState.Open;
                if (flag)
                {
                    this.webSocket.Send(strMsg);
                }
                if (!flag)
                {
                    Logger.Writer.Error("SendMessage Error");
                }
            }
            catch (System.InvalidOperationException)
            {
                // An InvalidOperationException also starts an asynchronous reconnect. Every other
                // exception is swallowed, and the method returns the flag as it stood.
                this.webSocket.ConnectAsync();
            }
            catch (System.ArgumentNullException)
            {
            }
            catch (System.ArgumentException)
            {
            }
            catch (Exception)
            {
            }
            return flag;
        }

        /// <summary>
        /// 注册指定类型的事件处理
        /// </summary>
        /// <param name="EventType"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public bool AddEventListener(Enum EventType, WebSocketEventHandler handler)
        {
            if (!this.eHandlers.ContainsKey(EventType))
            {
                this.eHandlers[EventType] = new EventHandlerManager();
            }
            // The result is whatever the manager's AddHandler reports, for example when it refuses
            // a handler.
            return this.eHandlers[EventType].AddHandler(handler);
        }

        public bool RemoveEventListener(Enum EventType, WebSocketEventHandler handler)
        {
            if (this.eHandlers.ContainsKey(EventType))
            {
                return this.eHandlers[EventType].RemoveHandler(handler);
            }
            // An event type with no registry entry yields false.
            return false;
        }

        private void onNotifier(NotificationMessage message)
        {
            if (message == null)
            {
                return;
            }
            // The ActionType set by the event wrapper selects the handler list. Messages whose
            // type has no listeners are dropped.
            Enum key = message.EnumActionType;
            if (!this.eHandlers.ContainsKey(key))
            {
                return;
            }
            this.eHandlers[key].BroadCastEvent(message);
        }

        public void ResetHandler()
        {
            // Removes every listener for every type. Later events are dropped until listeners are
            // added again.
            this.eHandlers.Clear();
        }

        private NotificationMessage onMsgHandler(string rawDataString)
        {
            NotificationMessage result = new NotificationMessage();
            try
            {
                // Maps &quot; to a double quote, and maps &lt; and &gt; to curly braces, before
                // the text is parsed as a JSON array of SVMsgInfo.
                rawDataString = rawDataString.Replace("&quot;", "\"").Replace("&lt;", "{").Replace("&gt;", "}");
                result.Messages = JsonConvert.DeserializeObject<List<SVMsgInfo>>(rawDataString);
                result.EnumActionType = (ActionType.Message);
            }
            catch (Exception ex)
            {
                // On a parse failure, EnumActionType keeps whatever value NotificationMessage
                // starts with, and Body carries the decoded text.
                result.Body = rawDataString;
                Logger.Writer.Error("消息转换异常！" + rawDataString + "\n" + ex.ToString());
            }
            return result;
        }
        private string FormatParams(Dictionary<string, string> keyParams)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // A null or empty dictionary yields an empty string, not "{}".
            if (keyParams != null && keyParams.Count > 0)
            {
                stringBuilder.Append("{");
                foreach (KeyValuePair<string, string> keyValuePair in keyParams)
                {
                    stringBuilder.Append("\"");
                    stringBuilder.Append(keyValuePair.Key);
                    stringBuilder.Append("\":");
                    // 以 { 或 [ 开头且是完整JSON的值是已拼好的JSON，原样写入；其余文本加引号，其中的引号、反斜杠等按JSON转义
                    bool nested = (keyValuePair.Value.StartsWith("{") || keyValuePair.Value.StartsWith("[")) && BizFunction.IsJson(keyValuePair.Value);
                    if (!nested)
                    {
                        stringBuilder.Append("\"");
                    }
                    stringBuilder.Append(nested ? keyValuePair.Value : System.Web.HttpUtility.JavaScriptStringEncode(keyValuePair.Value));
                    if (!nested)
                    {
                        stringBuilder.Append("\"");
                    }
                    stringBuilder.Append(",");
                }
                // Drops the comma after the last pair. The loop ran at least once, so a comma is
                // there.
                --stringBuilder.Length;
                stringBuilder.Append("}");
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// 客户端忙，不接受
        /// </summary>
        /// <param name="message"></param>
        public void ClientBusy(NotificationMessage message)
        {
            Dictionary<string, string> keyParams = new Dictionary<string, string>();
            // Replies to the command that was refused, with the busy result code and an empty msg.
            keyParams.Add("value", message.command);
            keyParams.Add("rescode", ConfigurationInfo.HGDM.ToString());
            keyParams.Add("result", ((int)TOAD_RemoteResult.客户端繁忙).ToString());
            keyParams.Add("msg", string.Empty);
            this.SendMessage(this.FormatParams(keyParams));
        }


        public bool JQFinish(NotificationMessage message, TOAD_RemoteResult result)
        {
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("rescode", ConfigurationInfo.HGDM.ToString());
                dictionary.Add("key", message.key);
                // The md5 list becomes a nested JSON object, or "" when empty. That object,
                // together with rescode and key, is formatted again and embedded raw as the outer
                // key value, because it starts with { and is valid JSON.
                dictionary.Add("md5", this.FormatParams(message.md5List));
                Dictionary<string, string> keyParams = new Dictionary<string, string>();
                keyParams.Add("value", message.command);
                keyParams.Add("result", ((int)result).ToString());
                keyParams.Add("msg", message.msg ?? string.Empty);
                keyParams.Add("key", this.FormatParams(dictionary));
                // True only when SendMessage found the socket open. Any exception while building
                // the reply yields false.
                return this.SendMessage(this.FormatParams(keyParams));
            }
            catch
            {
                return false;
            }
        }

        public bool BGDDownloadNotify(NotificationMessage message, TOAD_RemoteResult result)
        {
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("value", message.command);
                dictionary.Add("rescode", ConfigurationInfo.HGDM.ToString());
                dictionary.Add("result", ((int)result).ToString());
                dictionary.Add("msg", message.msg ?? string.Empty);
                // Same shape as ClientBusy, with the caller's result code and the message's msg,
                // where null is sent as empty.
                return this.SendMessage(this.FormatParams(dictionary));
            }
            catch
            {
                return false;
            }
        }

        public bool CheckStateNotify(string command, TOAD_RemoteResult result)
        {
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("value", command);
                dictionary.Add("rescode", ConfigurationInfo.HGDM.ToString());
                dictionary.Add("result", ((int)result).ToString());
                // The reply carries only the command, rescode and result, with no msg field.
                return this.SendMessage(this.FormatParams(dictionary));
            }
            catch
            {
                return false;
            }
        }
        private Dictionary<string, string> GetConnectionParams()
        {
            // The same 14-digit local timestamp feeds both the time field and the hashed key, so
            // the two always agree.
            string str = DateTime.Now.ToString("yyyyMMddHHmmss");
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("rescode", ConfigurationInfo.HGDM.ToString());
            dictionary.Add("time", str);
            // Here the MD5 covers HGDM rather than QyId and is lowercased, unlike the token in
            // CalculateConnectionToken.
            dictionary.Add("key", BizFunction.StringToMD5Hash(ConfigurationInfo.HGDM.ToString() + str, 0).ToLower());
            dictionary.Add("cmd", "connection");
            string macByNetworkInterface = BizFunction.GetMacByNetworkInterface();
            // Falls back to ConfigurationInfo.Guid when no MAC address is returned, either null or
            // empty.
            dictionary.Add("macaddress", macByNetworkInterface == null || macByNetworkInterface == string.Empty ? ConfigurationInfo.Guid : macByNetworkInterface);
            return dictionary;
        }

        public void InvokeAction()
        {
            if (this.notify != null)
            {
                this.notify.InvokeAction();
            }
        }

        public void Close()
        {
            if (this.webSocket == null)
            {
                return;
            }
            // Does nothing unless a socket exists, is alive and is in the Open state. A socket
            // that is still connecting is not closed.
            if (!this.webSocket.IsAlive)
            {
                return;
            }
            if (this.webSocket.ReadyState != WebSocketState.Open)
            {
                return;
            }
            // A requested close does not reconnect: the close handler and the retry timer are taken off first.
            this.webSocket.OnClose -= WebSocketClose;
            // Stopping the timer and removing the handler above keep WebSocketClose from
            // reconnecting. OnMessage stays attached until the next InitWebSocket.
            timer.Stop();
            this.webSocket.Close();
        }
    }
}
