/*
 * Checks how NetWork.handleEncodeResult turns server replies into JSON text. An encode_str field
 * is decoded with DiscuzAuth, a plain reply passes through, and in both cases "_id" keys become
 * "id". Also checks which Result values count as success.
 */
using Xunit;

namespace sellario.Tests
{
    public class NetWorkTests
    {
        private const string reply = "{\"result\":\"TRUE\",\"data\":{\"_id\":\"t9\",\"content\":\"周会\"}}";

        [Fact]
        public void encodedReplyDecodesWithTheSameKey()
        {
            string encoded = DiscuzAuth.DiscuzAuthcodeEncode(reply, "YOUR_AUTHCODE_KEY");
            string result = NetWork.handleEncodeResult("{\"encode_str\":\"" + encoded + "\"}");
            CreateTaskResultContent content = Function.JsonToObject<CreateTaskResultContent>(result);
            Assert.Equal("t9", content.Data.Id);
            Assert.Equal("周会", content.Data.Content);

            int last = encoded.Length - 2;
            // Changes one char two places from the end, swapping A for B or anything else for A.
            // Decoding the changed string then gives an empty string.
            string tampered = encoded.Substring(0, last) + (encoded[last] == 'A' ? 'B' : 'A') + encoded.Substring(last + 1);
            Assert.Equal("", NetWork.handleEncodeResult("{\"encode_str\":\"" + tampered + "\"}"));
            // Text encoded with a different key also decodes to an empty string.
            Assert.Equal("", DiscuzAuth.DiscuzAuthcodeDecode(DiscuzAuth.DiscuzAuthcodeEncode(reply, "another key"), "YOUR_AUTHCODE_KEY"));
        }

        [Fact]
        public void plainReplyKeepsItsTextWithIdsMapped()
        {
            Assert.Equal(reply.Replace("\"_id\"", "\"id\""), NetWork.handleEncodeResult(reply));
        }

        [Fact]
        public void checkServerResultAcceptsTrueAndOkOnly()
        {
            Assert.True(NetWork.checkServerResult(new BaseContent { Result = "TRUE" }));
            Assert.True(NetWork.checkServerResult(new BaseContent { Result = "OK" }));
            Assert.False(NetWork.checkServerResult(new BaseContent { Result = "FALSE" }));
            // A missing Result and a null reply both count as failure.
            Assert.False(NetWork.checkServerResult(new BaseContent()));
            Assert.False(NetWork.checkServerResult(null));
        }
    }
}
