/*
 * Encode and decode share one keystream routine. Encode builds a header plus the UTF-8 text, XORs
 * it, and returns the salt followed by base64 with its padding removed. Decode strips the salt,
 * restores the padding and XORs. It then checks the expiry and the checksum, returning an empty
 * string if either fails.
 */
using System;
using System.Text;

namespace sellario
{
    /// <summary>
    /// 服务器返回数据的 authcode 编码：MD5 派生密钥、4 位随机盐、RC4 式置换盒、base64，
    /// 明文前带 10 位过期时间和 16 位校验。
    /// </summary>
    class DiscuzAuth
    {
        private const int saltLength = 4;

        public static string DiscuzAuthcodeEncode(string source, string key)
        {
            return DiscuzAuthcode(source, key, DiscuzAuthcodeMode.Encode, 0);
        }

        public static string DiscuzAuthcodeDecode(string source, string key)
        {
            return DiscuzAuthcode(source, key, DiscuzAuthcodeMode.Decode, 0);
        }

        public static string DiscuzAuthcode(string source, string key, DiscuzAuthcodeMode operation, int expiry)
        {
            key = Function.md5(key);
            // keya seeds the cipher key and keyb salts the checksum; each is the MD5 hex of one
            // half of the 32-character hashed key.
            string keya = Function.md5(key.Substring(0, 16));
            string keyb = Function.md5(key.Substring(16, 16));
            // On decode the salt is the first four characters of the input. On encode it is the
            // last four hex digits of an MD5 over the current tick count, so the same text encodes
            // differently each time.
            string keyc = operation == DiscuzAuthcodeMode.Decode
                ? source.Substring(0, saltLength)
                : Function.md5(DateTime.Now.Ticks.ToString()).Substring(32 - saltLength);
            // Both sides derive this same 64-byte key, because the salt travels at the front of
            // the ciphertext.
            byte[] cryptkey = Encoding.ASCII.GetBytes(keya + Function.md5(keya + keyc));
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            byte[] data;
            if (operation == DiscuzAuthcodeMode.Decode)
            {
                string base64 = source.Substring(saltLength);
                // Restores the padding stripped on encode. A 10-character body gets (4 - 10 % 4) %
                // 4 = 2 '=' signs, and a 12-character body gets (4 - 0) % 4 = 0.
                data = Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
            }
            else
            {
                byte[] body = Encoding.UTF8.GetBytes(source);
                // Produces 26 ASCII characters: ten expiry digits and then 16 checksum digits. The
                // public wrappers pass expiry 0, so the first part is "0000000000".
                string header = (expiry > 0 ? expiry + now : 0).ToString("D10") + Function.md5(source + keyb).Substring(0, 16);
                data = new byte[header.Length + body.Length];
                Encoding.ASCII.GetBytes(header).CopyTo(data, 0);
                body.CopyTo(data, header.Length);
            }

            byte[] box = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                box[i] = (byte)i;
            }
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + box[i] + cryptkey[i % cryptkey.Length]) % 256;
                byte tmp = box[i];
                box[i] = box[j];
                box[j] = tmp;
            }

            byte[] result = new byte[data.Length];
            // Each byte is XORed with a keystream byte from the evolving box. Running it again
            // with the same key restores the input, which is why one loop serves both directions.
            for (int i = 0, a = 0, j = 0; i < data.Length; i++)
            {
                a = (a + 1) % 256;
                j = (j + box[a]) % 256;
                byte tmp = box[a];
                box[a] = box[j];
                box[j] = tmp;
                result[i] = (byte)(data[i] ^ box[(box[a] + box[j]) % 256]);
            }

            if (operation == DiscuzAuthcodeMode.Encode)
            {
                return keyc + Convert.ToBase64String(result).Replace("=", "");
            }

            // A result shorter than the 26-character header cannot hold a valid message.
            if (result.Length < 26)
            {
                return "";
            }
            long expireTime = 0;
            long.TryParse(Encoding.ASCII.GetString(result, 0, 10), out expireTime);
            string text = Encoding.UTF8.GetString(result, 26, result.Length - 26);
            // Accepts the text only if the expiry is zero or still in the future, and the stored
            // checksum matches one recomputed from the decoded text. A wrong key fails the
            // checksum.
            if ((expireTime == 0 || expireTime - now > 0) && Encoding.ASCII.GetString(result, 10, 16) == Function.md5(text + keyb).Substring(0, 16))
            {
                return text;
            }
            return "";
        }
    }
}
