using System;
using System.Security.Cryptography;
using System.Text;

namespace MessageObject.Util
{
    /// <summary>
    /// Signs token data with HMAC-SHA1 under a secret key, in URL-safe base64.
    /// </summary>
    public class Mac
    {
        private readonly string accessKey;
        private readonly byte[] secretKey;

        public Mac(string accessKey, byte[] secretKey)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
        }

        private static string UrlSafeBase64(byte[] data)
        {
            return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
        }

        public string _sign(byte[] data)
        {
            using (HMACSHA1 hmac = new HMACSHA1(this.secretKey))
            {
                return UrlSafeBase64(hmac.ComputeHash(data));
            }
        }

        /// <summary>
        /// accessKey@sign@data, where data is URL-safe base64 and sign is taken over its UTF-8 text.
        /// </summary>
        public string SignWithData(byte[] data)
        {
            string encoded = UrlSafeBase64(data);
            return this.accessKey + "@" + this._sign(Encoding.UTF8.GetBytes(encoded)) + "@" + encoded;
        }
    }
}
