/*
 * Posts a UTF-8 text/xml body and returns the response body as a string, and percent-encodes or
 * decodes strings byte by byte in a caller-chosen encoding.
 */
using System;
using System.Linq;
using System.Text;

namespace DraroLio.zalbenix.util
{
    class HttpUtil
    {
        public static string PostResponse(string url, string param)
        {
            string result = null;
            // An empty URL or body returns null without sending any request.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(param))
            {
                return null;
            }
            System.Net.HttpWebRequest httpWebRequest = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "text/xml";
            httpWebRequest.Timeout = 30000;
            // The body is sent at once rather than waiting for a "100 Continue" reply first.
            httpWebRequest.ServicePoint.Expect100Continue = false;
            using (System.IO.Stream requestStream = httpWebRequest.GetRequestStream())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(param);
                requestStream.Write(bytes, 0, bytes.Length);
            }
            // GetResponse throws WebException for error statuses such as 404 or 500. This check
            // therefore only turns non-throwing, non-200 responses, such as 204, into null.
            System.Net.HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as System.Net.HttpWebResponse;
            if (httpWebResponse.StatusCode != System.Net.HttpStatusCode.OK)
            {
                httpWebResponse.Close();
                return null;
            }
            System.IO.Stream responseStream = httpWebResponse.GetResponseStream();
            // Disposing the reader also closes the response stream.
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream, Encoding.UTF8))
            {
                result = streamReader.ReadToEnd();
            }
            return result;
        }

        public static string UrlDecode(string str, Encoding e)
        {
            byte[] bytes = e.GetBytes(str);
            int count = bytes.Length;
            int i = 0;
            int decoded = 0;
            while (i < count)
            {
                // 37 is '%'. Output is written in place over the same array, which works because
                // decoded never passes i.
                if (bytes[i] != 37)
                {
                    bytes[decoded] = bytes[i];
                }
                else
                {
                    // The two bytes after '%' must exist, or indexing throws. For "%4A":
                    // StrToInt('4')=4 and StrToInt('A')=10, so (4<<4)|10 = 74. '+' is copied
                    // unchanged, not turned into a space.
                    bytes[decoded] = (byte)(HttpUtil.StrToInt(bytes[i + 1]) << 4 | HttpUtil.StrToInt(bytes[i + 2]));
                    i += 2;
                }
                decoded++;
                i++;
            }
            if (decoded != count)
            {
                // Only the first decoded bytes are converted below, so this zero does not appear
                // in the result.
                bytes[decoded] = 0;
            }
            return e.GetString(bytes, 0, decoded);
        }

        private static int StrToInt(byte t)
        {
            // Digits map by t-48 ('7'→7). Bytes 59–90 take t-55 ('F'→15), and anything above takes
            // t-87 ('f'→15).
            if (t <= 58)
            {
                return t - 48;
            }
            if (t <= 90)
            {
                return t - 65 + 10;
            }
            return t - 97 + 10;
        }

        public static string UrlEncode(string str, Encoding e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            byte[] bytes = e.GetBytes(str);
            // Each byte is tested alone, so only ASCII letters and digits pass; every other byte,
            // including space, '-' and '.', is escaped.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[A-Za-z0-9]+$");
            for (int i = 0; i < bytes.Length; i++)
            {
                // Convert.ToChar(byte) keeps the byte value as the code point, so bytes of 0x80
                // and above never match the pattern.
                string text = Convert.ToChar(bytes[i]).ToString();
                if (regex.IsMatch(text))
                {
                    stringBuilder.Append(text);
                }
                else
                {
                    // Hex comes out lowercase and padded to two digits, e.g. space → "%20", 0x0A →
                    // "%0a".
                    stringBuilder.Append("%" + Convert.ToString((int)bytes[i], 16).PadLeft(2, '0'));
                }
            }
            return stringBuilder.ToString();
        }
    }
}
