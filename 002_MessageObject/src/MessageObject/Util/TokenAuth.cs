/*
 * Creates and checks expiring tokens signed through Mac. CreateToken signs a deadline in Unix
 * seconds. Check splits a token on '@' into access key, signature and encoded deadline, re-signs
 * the encoded part with the app secret, and accepts the token only while the current time has not
 * passed the deadline.
 */
using System;
using System.Text;

namespace MessageObject.Util
{
    public class TokenAuth
    {
        public static string CreateToken(Mac mac, long expires = 300L)
        {
            // 621355968000000000 is the tick count at the Unix epoch, so this is Unix seconds plus
            // expires: at second 1000 with expires 300, the deadline is 1300.
            ulong deadline = (ulong)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond + expires);
            return mac.SignWithData(Encoding.UTF8.GetBytes(deadline.ToString()));
        }

        public static bool Check(string Token, string AppSecret)
        {
            string[] parts = Token.Split('@');
            bool result;
            if (parts.Length == 3)
            {
                string accessKey = parts[0];
                if (string.IsNullOrEmpty(accessKey) || string.IsNullOrEmpty(AppSecret))
                {
                    result = false;
                }
                else
                {
                    string signature = parts[1];
                    string encodedData = parts[2];
                    Mac mac = new Mac(accessKey, Encoding.UTF8.GetBytes(AppSecret));
                    string expectedSignature = mac._sign(Encoding.UTF8.GetBytes(encodedData));
                    if (signature != expectedSignature)
                    {
                        result = false;
                    }
                    else
                    {
                        ulong deadline = 0uL;
                        try
                        {
                            // The deadline part is URL-safe Base64, so '-' and '_' are mapped back
                            // to '+' and '/' before decoding. Any decode or number-parse failure
                            // rejects the token.
                            string deadlineText = Encoding.UTF8.GetString(Convert.FromBase64String(encodedData.Replace('-', '+').Replace('_', '/')));
                            deadline = Convert.ToUInt64(deadlineText);
                        }
                        catch
                        {
                            return false;
                        }
                        // Expiry is inclusive: a deadline of 1300 still passes at second 1300 and
                        // fails at 1301.
                        result = (ulong)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond) <= deadline;
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
