/*
 * Checks the frame layout Protocol.encode writes and the dispatch in EventManager. Replies reach
 * callbacks by numeric id, pushes reach handlers by route, and nothing is dispatched after
 * Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJson;
using Xunit;

namespace sellario.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Each char of a frame holds one byte, so the first five chars read as ints give the
        /// header bytes.
        /// </summary>
        private static int[] header(string frame)
        {
            return frame.Take(5).Select(c => (int)c).ToArray();
        }

        [Fact]
        public void encodeWritesIdAndRouteLengthOneCharPerByte()
        {
            JsonObject body = new JsonObject();
            body["user_id"] = "u1";
            string frame = Protocol.encode(258, "chat", body);
            // 258 is 0x000102, so after a leading 0 the id takes three big-endian bytes 0, 1, 2.
            // Then comes 4, the length of "chat", then the route and the JSON body.
            Assert.Equal(new[] { 0, 0, 1, 2, 4 }, header(frame));
            Assert.Equal("chat{\"user_id\":\"u1\"}", frame.Substring(5));

            // 0x80FFC8 shows that bytes of 0x80 and above stay single chars.
            Assert.Equal(new[] { 0, 0x80, 0xFF, 0xC8, 4 }, header(Protocol.encode(0x80FFC8, "chat", body)));
        }

        [Fact]
        public void eventManagerRoutesRepliesByIdAndPushesByRoute()
        {
            EventManager manager = new EventManager();
            List<string> calls = new List<string>();
            manager.AddCallBack(1, body => calls.Add("reply " + body["code"]));
            manager.AddOnEvent("onChat", (msg, text) => calls.Add("push " + text));

            manager.InvokeCallBack((JsonObject)SimpleJson.SimpleJson.DeserializeObject("{\"id\":1,\"body\":{\"code\":200}}"));
            // No callback is registered for id 2, so this reply is dropped.
            manager.InvokeCallBack((JsonObject)SimpleJson.SimpleJson.DeserializeObject("{\"id\":2,\"body\":{\"code\":500}}"));
            string push = "{\"route\":\"onChat\",\"body\":{}}";
            manager.InvokeOnEvent((JsonObject)SimpleJson.SimpleJson.DeserializeObject(push), push);
            // A route with no handler is dropped as well.
            manager.InvokeOnEvent((JsonObject)SimpleJson.SimpleJson.DeserializeObject("{\"route\":\"onAdd\"}"), "");
            Assert.Equal(new[] { "reply 200", "push " + push }, calls);

            manager.Dispose();
            // After Dispose, neither a known id nor a known route adds a call.
            manager.InvokeCallBack((JsonObject)SimpleJson.SimpleJson.DeserializeObject("{\"id\":1,\"body\":{}}"));
            manager.InvokeOnEvent((JsonObject)SimpleJson.SimpleJson.DeserializeObject(push), push);
            Assert.Equal(2, calls.Count);
        }
    }
}
