// Stand-in for the socket.io 0.9 client's event payload, which NuGet here does not serve.
using Newtonsoft.Json;

namespace SocketIOClient.Messages
{
    public class JsonEncodedEventMessage
    {
        public JsonEncodedEventMessage()
        {
        }

        public JsonEncodedEventMessage(string name, params object[] args)
        {
            Name = name;
            Args = args;
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("args")]
        public object[] Args { get; set; }
    }
}
