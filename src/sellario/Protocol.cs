/*
 * Builds a request frame as text: a 4-byte big-endian id, one byte holding the route length, the
 * route's characters as single bytes, then the JSON body. Each byte becomes one character of the
 * same code (ISO-8859-1), so bytes from 0x80 up survive. For example, id 258 with route "chat"
 * gives bytes 00 00 01 02 04 followed by the four route bytes.
 */
using SimpleJson;
using System;
using System.Text;

namespace sellario {
    //编码协议
    public class Protocol {
        private const int HEADER = 5;

        public Protocol() {
        }

        public static string encode(int id, string route, JsonObject jsonObject) {
            // The length must fit the single length byte, so the route can hold 0 to 255
            // characters.
            if (route.Length > 255) {
                throw new ArgumentException("route maxlength is overflow");
            }
            Byte[] buffer = new Byte[HEADER + route.Length];

            int index = 0;
            buffer[index++] = Convert.ToByte((id >> 24) & 0xFF);
            buffer[index++] = Convert.ToByte((id >> 16) & 0xFF);
            buffer[index++] = Convert.ToByte((id >> 8) & 0xFF);
            buffer[index++] = Convert.ToByte((id) & 0xFF);
            buffer[index++] = Convert.ToByte((route.Length) & 0xFF);

            foreach (var c in route.ToCharArray()) {
                buffer[index++] = Convert.ToByte(c);
            }

            string str = "";
            try {
                str = Encoding.GetEncoding(28591).GetString(buffer);
            } catch (Exception e) {
                System.Console.WriteLine(string.Format("Error in new Encoding.GetString:{0}", e.Message));                
            }
            return (str + jsonObject.ToString());
        }
    }
}
