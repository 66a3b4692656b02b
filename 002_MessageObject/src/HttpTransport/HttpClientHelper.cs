/*
 * Sends HTTP POST requests and returns the reply, either as raw bytes for a form-encoded key/value
 * post or as text for a JSON body post. Both methods are static and share no state, and any
 * network or HTTP error reaches the caller as an exception.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Collections.Specialized;

namespace HttpTransport
{
    class HttpClientHelper
    {
        public static byte[] PostFormValues(String url, String[] keys, String[] values)
        {
            byte[] responseArray = null;
            var data = new NameValueCollection();
            // Keys and values pair by index, so unequal lengths return null without sending
            // anything, and callers that decode the result must handle that null.
            if (keys.Length != values.Length)
            {
                return null;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                data.Add(keys[i], values[i]);
            }
            try
            {
                var webClient = new WebClient();
                responseArray = webClient.UploadValues(url, "POST", data);
            }
            catch (Exception e)
            {
                throw e;
            }
            return responseArray;
        }

        public static String PostBody(String URI, String Parameters)
        {
            HttpWebRequest req = System.Net.WebRequest.Create(URI) as HttpWebRequest;
            req.Method = "POST";
            req.ContentType = "application/json;charset=UTF-8";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Parameters);
            // ContentLength counts encoded bytes, not characters: a body of "é" is one character
            // but two UTF-8 bytes.
            req.ContentLength = bytes.Length;
            try
            {
                using (System.IO.Stream os = req.GetRequestStream())
                {
                    os.Write(bytes, 0, bytes.Length); //Push it out there
                }
                var resp = (HttpWebResponse)req.GetResponse();
                using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    return sr.ReadToEnd();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
