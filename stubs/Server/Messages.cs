// Stand-in for the message gate and entry server: socket.io 0.9 over websocket carrying the app's id/route/JSON requests and onChat pushes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public partial class Server
    {
        private const string SocketPath = "/socket.io/1/";
        private TcpListener tcp;
        private Timer heartbeat;
        private int msgPortBound;
        private readonly HashSet<string> sids = new HashSet<string>();
        private readonly List<Session> sessions = new List<Session>();

        private class Session
        {
            public TcpClient Client;
            public Stream Stream;
            public string Host;
            public string UserId;
            public readonly object WriteLock = new object();
        }

        private void StartMessages(int port)
        {
            tcp = new TcpListener(IPAddress.Any, port);
            tcp.Start();
            msgPortBound = ((IPEndPoint)tcp.LocalEndpoint).Port;
            new Thread(AcceptClients) { IsBackground = true }.Start();
            // Sends heartbeats but never drops a client that stops answering them, unlike
            // socket.io 0.9, which disconnects a client once its heartbeat timeout passes.
            heartbeat = new Timer(_ => Beat(), null, 25000, 25000);
        }

        private void StopMessages()
        {
            heartbeat.Dispose();
            tcp.Stop();
            Session[] open;
            lock (sync)
            {
                open = sessions.ToArray();
            }
            foreach (Session session in open)
            {
                session.Client.Close();
            }
        }

        private void AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcp.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Beat()
        {
            Session[] open;
            lock (sync)
            {
                open = sessions.ToArray();
            }
            foreach (Session session in open)
            {
                Send(session, "2::");
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    string head = ReadHead(stream);
                    if (head == null)
                    {
                        return;
                    }
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] requestLine = lines[0].Split(' ');
                    string path = requestLine.Length > 1 ? requestLine[1].Split('?')[0] : "";
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string line in lines.Skip(1))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                        {
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                        }
                    }
                    string upgrade, key;
                    headers.TryGetValue("Upgrade", out upgrade);
                    headers.TryGetValue("Sec-WebSocket-Key", out key);
                    // Only the RFC 6455 handshake with Sec-WebSocket-Key is accepted, while
                    // socket.io 0.9 also served the older hixie-76 and hybi draft handshakes.
                    if (path.StartsWith(SocketPath + "websocket/", StringComparison.Ordinal) && string.Equals(upgrade, "websocket", StringComparison.OrdinalIgnoreCase) && key != null)
                    {
                        string sid = path.Substring(SocketPath.Length + "websocket/".Length).TrimEnd('/');
                        bool known;
                        lock (sync)
                        {
                            known = sids.Contains(sid);
                        }
                        if (!known)
                        {
                            WritePlain(stream, "400 Bad Request", "unknown sid");
                            return;
                        }
                        string accept;
                        using (SHA1 sha = SHA1.Create())
                        {
                            accept = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                        }
                        byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                        stream.Write(response, 0, response.Length);
                        string host;
                        headers.TryGetValue("Host", out host);
                        RunSession(new Session { Client = client, Stream = stream, Host = HostName(host) });
                    }
                    else if (path == SocketPath || path == SocketPath.TrimEnd('/'))
                    {
                        string sid = Guid.NewGuid().ToString("N");
                        lock (sync)
                        {
                            sids.Add(sid);
                        }
                        // Advertises websocket as the only transport, where socket.io 0.9 by
                        // default also offers htmlfile, xhr-polling and jsonp-polling; requests on
                        // those transport paths fall through to the 404 below.
                        WritePlain(stream, "200 OK", sid + ":60:60:websocket");
                    }
                    else
                    {
                        WritePlain(stream, "404 Not Found", "");
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void RunSession(Session session)
        {
            lock (sync)
            {
                sessions.Add(session);
            }
            try
            {
                Send(session, "1::");
                string text;
                while ((text = ReadMessage(session)) != null && !text.StartsWith("0:", StringComparison.Ordinal))
                {
                    string[] parts = text.Split(new[] { ':' }, 4);
                    // Only plain message packets (type 3) are handled, and their message-id and
                    // endpoint fields are ignored, so socket.io events, JSON packets,
                    // acknowledgements and namespaces get no answer here.
                    if (parts[0] == "3" && parts.Length == 4)
                    {
                        Handle(session, parts[3]);
                    }
                }
            }
            finally
            {
                lock (sync)
                {
                    sessions.Remove(session);
                }
            }
        }

        private void Handle(Session session, string data)
        {
            if (data.Length < 5 || data.Length < 5 + (data[4] & 0xFF))
            {
                return;
            }
            int id = (data[0] & 0xFF) << 24 | (data[1] & 0xFF) << 16 | (data[2] & 0xFF) << 8 | (data[3] & 0xFF);
            string route = data.Substring(5, data[4] & 0xFF);
            string json = data.Substring(5 + route.Length);
            JObject message;
            try
            {
                message = json.Trim() == "" ? new JObject() : Parse(json);
            }
            catch (JsonException)
            {
                message = null;
            }
            List<KeyValuePair<Session, string>> outbox = new List<KeyValuePair<Session, string>>();
            JObject body;
            lock (sync)
            {
                body = message == null ? Code(500) : Dispatch(session, route, message, outbox);
            }
            if (id != 0)
            {
                Send(session, "3:::" + new JObject { ["id"] = id, ["body"] = body }.ToString(Formatting.None));
            }
            foreach (KeyValuePair<Session, string> push in outbox)
            {
                Send(push.Key, push.Value);
            }
        }

        private JObject Dispatch(Session session, string route, JObject message, List<KeyValuePair<Session, string>> outbox)
        {
            string userId = Str(message, "user_id");
            switch (route)
            {
                case "gate.gateHandler.queryEntry":
                    if (userId == "")
                    {
                        return Code(500);
                    }
                    JObject entry = Code(200);
                    entry["host"] = session.Host;
                    entry["port"] = msgPortBound;
                    return entry;
                case "connector.entryHandler.enter":
                    if (UserById(userId) == null)
                    {
                        return Code(500);
                    }
                    session.UserId = userId;
                    return Code(200);
                case "chat.chatHandler.sendByP2P":
                    string target = Str(message, "target");
                    if (session.UserId == null || UserById(target) == null)
                    {
                        return Code(500);
                    }
                    JObject chat = (JObject)message.DeepClone();
                    chat["from"] = session.UserId;
                    chat["mid"] = Guid.NewGuid().ToString("N");
                    chat["time"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();
                    string push = "3:::" + new JObject { ["route"] = "onChat", ["body"] = chat }.ToString(Formatting.None);
                    foreach (Session other in sessions.Where(s => s.UserId == target))
                    {
                        outbox.Add(new KeyValuePair<Session, string>(other, push));
                    }
                    return Code(200);
                default:
                    return Code(500);
            }
        }

        private static JObject Code(int code)
        {
            return new JObject { ["code"] = code };
        }

        private static string HostName(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return "127.0.0.1";
            }
            int colon = host.LastIndexOf(':');
            return colon > host.LastIndexOf(']') ? host.Substring(0, colon) : host;
        }

        private static void WritePlain(Stream stream, string status, string body)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + content.Length
                + "\r\nAccess-Control-Allow-Origin: *\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
        }

        private static string ReadHead(Stream stream)
        {
            List<byte> bytes = new List<byte>();
            while (bytes.Count < 65536)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                bytes.Add((byte)b);
                int n = bytes.Count;
                if (n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n')
                {
                    return Encoding.ASCII.GetString(bytes.ToArray());
                }
            }
            return null;
        }

        private static string ReadMessage(Session session)
        {
            MemoryStream message = new MemoryStream();
            while (true)
            {
                byte[] head = ReadExact(session.Stream, 2);
                if (head == null)
                {
                    return null;
                }
                bool fin = (head[0] & 0x80) != 0;
                int opcode = head[0] & 0x0F;
                long length = head[1] & 0x7F;
                byte[] extended = length == 126 ? ReadExact(session.Stream, 2) : length == 127 ? ReadExact(session.Stream, 8) : new byte[0];
                if (extended == null)
                {
                    return null;
                }
                if (extended.Length > 0)
                {
                    length = extended.Aggregate(0L, (sum, b) => sum << 8 | b);
                }
                byte[] mask = (head[1] & 0x80) != 0 ? ReadExact(session.Stream, 4) : new byte[4];
                byte[] payload = ReadExact(session.Stream, (int)length);
                if (mask == null || payload == null)
                {
                    return null;
                }
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] ^= mask[i % 4];
                }
                if (opcode == 8)
                {
                    WriteFrame(session, 8, new byte[0]);
                    return null;
                }
                if (opcode == 9)
                {
                    WriteFrame(session, 10, payload);
                }
                else if (opcode < 8)
                {
                    message.Write(payload, 0, payload.Length);
                    if (fin)
                    {
                        return Encoding.UTF8.GetString(message.ToArray());
                    }
                }
            }
        }

        private static byte[] ReadExact(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        private static void Send(Session session, string text)
        {
            WriteFrame(session, 1, Encoding.UTF8.GetBytes(text));
        }

        private static void WriteFrame(Session session, int opcode, byte[] payload)
        {
            MemoryStream frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else if (payload.Length <= 0xFFFF)
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(127);
                for (int shift = 56; shift >= 0; shift -= 8)
                {
                    frame.WriteByte((byte)((long)payload.Length >> shift));
                }
            }
            frame.Write(payload, 0, payload.Length);
            try
            {
                lock (session.WriteLock)
                {
                    frame.WriteTo(session.Stream);
                }
            }
            catch (Exception)
            {
                session.Client.Close();
            }
        }
    }
}
