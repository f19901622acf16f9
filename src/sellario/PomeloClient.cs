/*
 * init must run before request, since it creates the socket. Each request gets a new id, and its
 * callback is stored in the EventManager. An incoming message, either a single object or an array
 * of them, goes to that callback when it has an "id"; otherwise it goes to the handlers registered
 * through On. Connection events are passed to the three delegates given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SimpleJson;
using SocketIOClient;
using SocketIOClient.Messages;

namespace sellario
{
    /*
     * 消息服务器客户端：通过 socket.io 连接发送 Protocol 编码的请求，
     * 按 id 回调请求结果，按 route 分发服务器推送
     */
    public class PomeloClient
    {
        private string url;
        private Client socket = null;
        private EventManager eventManager = new EventManager();
        /// <summary>
        /// The last id issued. Interlocked keeps ids unique across threads, and the first request
        /// gets 1.
        /// </summary>
        private int reqId = 0;

        private Action<PomeloClient, EventArgs> onConnect;
        private Action<PomeloClient, EventArgs> onDisConnect;
        private Action<PomeloClient, ErrorEventArgs> onError;

        public PomeloClient(string url, Action<PomeloClient, EventArgs> onConnect, Action<PomeloClient, EventArgs> onDisConnect, Action<PomeloClient, ErrorEventArgs> onError)
        {
            this.url = url;
            this.onConnect = onConnect;
            this.onDisConnect = onDisConnect;
            this.onError = onError;
        }

        public void init()
        {
            socket = new Client(url);
            socket.Opened += onSocketOpened;
            socket.Message += onSocketMessage;
            socket.SocketConnectionClosed += onSocketClosed;
            socket.Error += onSocketError;
            socket.Connect();
        }

        public void request(string route, JsonObject msg, Action<JsonObject> action)
        {
            // The callback is registered before the send, so even a very fast reply finds it.
            int id = Interlocked.Increment(ref reqId);
            eventManager.AddCallBack(id, action);
            socket.Send(new TextMessage(Protocol.encode(id, route, msg)));
        }

        public void On(string eventName, Action<JsonObject, string> action)
        {
            eventManager.AddOnEvent(eventName, action);
        }

        public bool isConnect()
        {
            // False before init and after disconnect, when the socket is null.
            return socket != null && socket.IsConnected;
        }

        public void disconnect()
        {
            if (socket != null)
            {
                // The handlers are detached before Close, so closing on purpose does not call the
                // disconnect delegate.
                socket.Opened -= onSocketOpened;
                socket.Message -= onSocketMessage;
                socket.SocketConnectionClosed -= onSocketClosed;
                socket.Error -= onSocketError;
                socket.Close();
                socket = null;
            }
            // Runs even if init was never called.
            eventManager.Dispose();
        }

        private void onSocketOpened(object sender, EventArgs e)
        {
            // The delegates are called without null checks, so all three constructor arguments
            // must be non-null.
            onConnect(this, e);
        }

        private void onSocketClosed(object sender, EventArgs e)
        {
            onDisConnect(this, e);
        }

        private void onSocketError(object sender, ErrorEventArgs e)
        {
            onError(this, e);
        }

        private void onSocketMessage(object sender, MessageEventArgs e)
        {
            string text = e.Message.MessageText;
            object data = SimpleJson.SimpleJson.DeserializeObject(text);
            // A JSON array is treated as a batch: each element is handled as its own message, with
            // its ToString as the text.
            List<object> list = data as List<object>;
            if (list == null)
            {
                processMessage((JsonObject)data, text);
                return;
            }
            foreach (object item in list)
            {
                processMessage((JsonObject)item, item.ToString());
            }
        }

        private void processMessage(JsonObject msg, string text)
        {
            object id = null;
            // A message with an "id" is treated as a reply to a request. A message without one is
            // a server push, handed to the handlers registered for its route.
            if (msg.TryGetValue("id", out id))
            {
                eventManager.InvokeCallBack(msg);
            }
            else
            {
                eventManager.InvokeOnEvent(msg, text);
            }
        }
    }
}
