using System;
using System.Text;

namespace MessageObject.Util
{
    public class TokenAuth
    {
        public static string CreateToken(Mac mac, long expires = 300L)
        {
            ulong num = (ulong)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L + expires);
            return mac.SignWithData(Encoding.UTF8.GetBytes(num.ToString()));
        }

        public static bool Check(string Token, string AppSecret)
        {
            string[] array = Token.Split(new char[]
			{
				'@'
			});
            bool result;
            if (array.Length == 3)
            {
                string accessKey = array[0];
                if (string.IsNullOrEmpty(accessKey) || string.IsNullOrEmpty(AppSecret))
                {
                    result = false;
                }
                else
                {
                    string text = array[1];
                    string text2 = array[2];
                    Mac mac = new Mac(accessKey, Encoding.UTF8.GetBytes(AppSecret));
                    string text3 = mac._sign(Encoding.UTF8.GetBytes(text2));
                    if (text != text3)
                    {
                        result = false;
                    }
                    else
                    {
                        ulong num = 0uL;
                        try
                        {
                            string @string = Encoding.UTF8.GetString(Convert.FromBase64String(text2.Replace('-', '+').Replace('_', '/')));
                            num = Convert.ToUInt64(@string);
                        }
                        catch
                        {
                            result = false;
                            return result;
                        }
                        result = ((ulong)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L) <= (num));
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
