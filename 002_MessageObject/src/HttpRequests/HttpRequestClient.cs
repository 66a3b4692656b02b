/*
 * Wraps HttpWebRequest to send one request built from a stored URL, HTTP method, content type and
 * body, and returns the response body as a string. Every constructor fills all four fields, with
 * GET, an empty body and the same lookup-table content type as defaults, and setters can change
 * them before sending. SendRequest appends a path to the stored URL, writes the body only for POST
 * or PUT, and throws unless the status is 200.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace HttpRequests
{
    internal class HttpRequestClient
    {
        /// <summary>
        /// The URL starts empty, so SetUrl must be called before Send because the request address
        /// is built from it.
        /// </summary>
        public HttpRequestClient()
        {
            this.SetUrl("");
            this.SetMethod(HttpVerbs.HttpMethod.GET);
            this.SetContentType(StringLookup.StringTable.N5b4i3QKVl(4604));
            this.SetBody("");
        }

        public HttpRequestClient(string url)
        {
            this.SetUrl(url);
            this.SetMethod(HttpVerbs.HttpMethod.GET);
            this.SetContentType(StringLookup.StringTable.N5b4i3QKVl(4604));
            this.SetBody("");
        }

        public HttpRequestClient(string url, HttpVerbs.HttpMethod httpMethod)
        {
            this.SetUrl(url);
            this.SetMethod(httpMethod);
            this.SetContentType(StringLookup.StringTable.N5b4i3QKVl(4604));
            this.SetBody("");
        }

        public HttpRequestClient(string url, HttpVerbs.HttpMethod httpMethod, string parms)
        {
            this.SetUrl(url);
            this.SetMethod(httpMethod);
            this.SetContentType(StringLookup.StringTable.N5b4i3QKVl(4604));
            this.SetBody(parms);
        }

        /// <summary>
        /// Sends to the stored URL as is by appending an empty path.
        /// </summary>
        public string Send()
        {
            return this.SendRequest("");
        }

        public string SendRequest(string path)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(this.GetUrl() + path);
            httpWebRequest.Method = this.GetMethod().ToString();
            // Zero is the default, so GET requests and requests with an empty body send nothing;
            // the POST and PUT branches replace it with the encoded byte count.
            httpWebRequest.ContentLength = 0L;
            httpWebRequest.ContentType = this.GetContentType();
            // ContentLength is set before GetRequestStream because it cannot be changed once
            // writing to the request has started.
            if (!string.IsNullOrEmpty(this.GetBody()) && this.GetMethod() == HttpVerbs.HttpMethod.POST)
            {
                byte[] bytes = Encoding.GetEncoding(StringLookup.StringTable.N5b4i3QKVl(5742)).GetBytes(this.GetBody());
                httpWebRequest.ContentLength = bytes.Length;
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }
            // Same as the POST branch. A body set for any other method is never sent.
            if (!string.IsNullOrEmpty(this.GetBody()) && this.GetMethod() == HttpVerbs.HttpMethod.PUT)
            {
                byte[] bytes = Encoding.GetEncoding(StringLookup.StringTable.N5b4i3QKVl(5742)).GetBytes(this.GetBody());
                httpWebRequest.ContentLength = bytes.Length;
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }
            // GetResponse itself throws WebException for 4xx and 5xx replies, so the check below
            // catches other non-200 codes such as 201 or 204.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                string text = string.Empty;
                if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                {
                    string message = string.Format(StringLookup.StringTable.N5b4i3QKVl(5756), httpWebResponse.StatusCode);
                    throw new ApplicationException(message);
                }
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    // A null response stream leaves the result as an empty string.
                    if (responseStream != null)
                    {
                        using (StreamReader streamReader = new StreamReader(responseStream))
                        {
                            text = streamReader.ReadToEnd();
                        }
                    }
                }
                return text;
            }
        }

        public string GetUrl()
        {
            return this._url;
        }

        public void SetUrl(string url)
        {
            this._url = url;
        }

        public HttpVerbs.HttpMethod GetMethod()
        {
            return this._method;
        }

        public void SetMethod(HttpVerbs.HttpMethod method)
        {
            this._method = method;
        }

        public string GetContentType()
        {
            return this._contentType;
        }

        public void SetContentType(string contentType)
        {
            this._contentType = contentType;
        }

        public string GetBody()
        {
            return this._body;
        }

        public void SetBody(string body)
        {
            this._body = body;
        }

        private string _url;

        private HttpVerbs.HttpMethod _method;

        private string _contentType;

        private string _body;
    }
}
