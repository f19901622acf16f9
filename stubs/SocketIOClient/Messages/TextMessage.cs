// Stand-in for the socket.io 0.9 client's message class, which NuGet here does not serve: one frame, built from text to send or parsed from a received frame.
using System;
using Newtonsoft.Json;

namespace SocketIOClient.Messages
{
    public class TextMessage : IMessage
    {
        private readonly string id;

        public TextMessage(string textMessage)
        {
            MessageType = SocketIOMessageTypes.Message;
            id = "";
            Endpoint = "";
            MessageText = textMessage;
            RawMessage = Encoded;
        }

        private TextMessage(string rawMessage, SocketIOMessageTypes messageType, string id, string endpoint, string data)
        {
            RawMessage = rawMessage;
            MessageType = messageType;
            this.id = id;
            Endpoint = endpoint;
            MessageText = data;
        }

        /// <summary>
        /// Every frame type parses to a TextMessage here, where the socket.io 0.9 client builds a
        /// separate message class for each frame type.
        /// </summary>
        public static TextMessage Parse(string rawMessage)
        {
            string[] parts = rawMessage.Split(new[] { ':' }, 4);
            SocketIOMessageTypes messageType = (SocketIOMessageTypes)int.Parse(parts[0]);
            string id = parts.Length > 1 ? parts[1] : "";
            string endpoint = parts.Length > 2 ? parts[2] : "";
            string data = parts.Length > 3 ? parts[3] : "";
            return new TextMessage(rawMessage, messageType, id, endpoint, data);
        }

        public SocketIOMessageTypes MessageType { get; private set; }

        public string RawMessage { get; private set; }

        public string Endpoint { get; set; }

        public string MessageText { get; private set; }

        public string Event
        {
            get
            {
                JsonEncodedEventMessage json = Json;
                return json == null ? null : json.Name;
            }
        }

        public int? AckId
        {
            get
            {
                int value;
                if (int.TryParse(id.TrimEnd('+'), out value))
                {
                    return value;
                }
                return null;
            }
        }

        public JsonEncodedEventMessage Json
        {
            get
            {
                if (MessageType != SocketIOMessageTypes.Event)
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<JsonEncodedEventMessage>(MessageText);
            }
        }

        [Obsolete(".JsonEncodedMessage has been deprecated. Please use .Json instead.")]
        public JsonEncodedEventMessage JsonEncodedMessage
        {
            get { return Json; }
        }

        public string Encoded
        {
            get { return string.Format("{0}:{1}:{2}:{3}", (int)MessageType, id, Endpoint, MessageText); }
        }
    }
}
