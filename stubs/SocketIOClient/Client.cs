// Stand-in for the socket.io 0.9 client, which NuGet here does not serve: handshake over HTTP, then the websocket transport.
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SocketIOClient.Messages;

namespace SocketIOClient
{
    public class Client : IDisposable
    {
        private readonly Uri uri;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private ClientWebSocket socket;
        private int closeReported;
        private volatile bool closing;

        public Client(string url)
        {
            uri = new Uri(url.Contains("://") ? url : "http://" + url);
        }

        public event EventHandler Opened;

        public event EventHandler<MessageEventArgs> Message;

        public event EventHandler SocketConnectionClosed;

        public event EventHandler<ErrorEventArgs> Error;

        public bool IsConnected
        {
            get { return socket != null && socket.State == WebSocketState.Open; }
        }

        public void Connect()
        {
            string sid;
            try
            {
                string handshake;
                using (WebClient web = new WebClient())
                {
                    handshake = web.DownloadString(new Uri(uri, "/socket.io/1/"));
                }
                string[] parts = handshake.Split(':');
                if (parts.Length < 4 || Array.IndexOf(parts[3].Split(','), "websocket") < 0)
                {
                    OnError(new ErrorEventArgs("Handshake refused or websocket transport not offered: " + handshake));
                    return;
                }
                sid = parts[0];
            }
            catch (Exception ex)
            {
                OnError(new ErrorEventArgs("Handshake failed: " + ex.Message, ex));
                return;
            }

            UriBuilder wsUri = new UriBuilder(uri);
            wsUri.Scheme = uri.Scheme == Uri.UriSchemeHttps ? "wss" : "ws";
            wsUri.Path = "/socket.io/1/websocket/" + sid;
            socket = new ClientWebSocket();
            try
            {
                socket.ConnectAsync(wsUri.Uri, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                OnError(new ErrorEventArgs("Websocket connection failed: " + ex.Message, ex));
                return;
            }
            ClientWebSocket current = socket;
            Task.Run(() => ReceiveLoop(current));
        }

        public void Send(IMessage msg)
        {
            SendText(msg.Encoded);
        }

        public void Close()
        {
            closing = true;
            ClientWebSocket current = socket;
            if (current == null || current.State != WebSocketState.Open)
            {
                return;
            }
            try
            {
                SendText("0::");
                current.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (WebSocketException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void Dispose()
        {
            Close();
            if (socket != null)
            {
                socket.Dispose();
            }
        }

        private void SendText(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            sendLock.Wait();
            try
            {
                socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
            }
            finally
            {
                sendLock.Release();
            }
        }

        private async Task ReceiveLoop(ClientWebSocket current)
        {
            byte[] buffer = new byte[8192];
            while (true)
            {
                string frame;
                try
                {
                    using (MemoryStream received = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await current.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                            received.Write(buffer, 0, result.Count);
                        }
                        while (!result.EndOfMessage);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            if (current.State == WebSocketState.CloseReceived)
                            {
                                await current.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                            }
                            OnClosed();
                            return;
                        }
                        frame = Encoding.UTF8.GetString(received.ToArray());
                    }
                }
                catch (Exception)
                {
                    OnClosed();
                    return;
                }
                HandleFrame(TextMessage.Parse(frame));
            }
        }

        private void HandleFrame(TextMessage msg)
        {
            // ACK and Noop frames match no case and are dropped. The socket.io 0.9 client instead
            // hands an ACK frame to the callback registered for its id.
            switch (msg.MessageType)
            {
                case SocketIOMessageTypes.Disconnect:
                    OnClosed();
                    Close();
                    break;
                case SocketIOMessageTypes.Connect:
                    if (msg.Endpoint == "" && Opened != null)
                    {
                        Opened(this, EventArgs.Empty);
                    }
                    break;
                case SocketIOMessageTypes.Heartbeat:
                    try
                    {
                        SendText("2::");
                    }
                    catch (WebSocketException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    break;
                case SocketIOMessageTypes.Message:
                case SocketIOMessageTypes.JSONMessage:
                case SocketIOMessageTypes.Event:
                    if (Message != null)
                    {
                        Message(this, new MessageEventArgs(msg));
                    }
                    break;
                case SocketIOMessageTypes.Error:
                    OnError(new ErrorEventArgs(msg.MessageText));
                    break;
            }
        }

        private void OnClosed()
        {
            if (closing || Interlocked.Exchange(ref closeReported, 1) != 0)
            {
                return;
            }
            if (SocketConnectionClosed != null)
            {
                SocketConnectionClosed(this, EventArgs.Empty);
            }
        }

        private void OnError(ErrorEventArgs e)
        {
            if (Error != null)
            {
                Error(this, e);
            }
        }
    }
}
