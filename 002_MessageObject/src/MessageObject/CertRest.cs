/*
 * Calls a remote certificate service. DoCertUpdate and DoPay encrypt the caller's data with a key
 * read from the INI file, post it as a form together with a short-lived access token, and decrypt
 * the reply. DoCommitData posts a prepared string as the request body and ignores the reply. The
 * key is read once, when the class is first used, and all calls share it.
 */
using System.Text;
using MessageObject.Helpers;
using MessageObject.Util;
using Newtonsoft.Json;
using MessageObject.DateBean;

namespace MessageObject
{
    public class CertRest
    {
        /// <summary>
        /// This is read during type initialization, so if reading it throws, every later use of
        /// CertRest fails with TypeInitializationException.
        /// </summary>
        private static string Key = new Ini().GetValue(CONTAST.OtherInfo, "CertRestKey").ToString(); //秘钥KEY

        //调用证书系统
        private static string certUpdateUrl = "https://www.certservice.example/inf-service_V2.7.1/service/insf_request?functionName=";
        private static string payUrl = "https://www.certservice.example/inf-service_V2.7.1/service/insf_request?functionName=";
        private static string commitDataUrl = "https://upload.certservice.example/commit/collectData";

        /// <summary>
        /// 生成access_token
        /// </summary>
        private static string GetAccessToken()
        {
            Ini ini = new Ini();
            Mac mac = new Mac(ini.GetValue(CONTAST.OtherInfo, "CertRestAccessKey").ToString(), System.Text.Encoding.UTF8.GetBytes(ini.GetValue(CONTAST.OtherInfo, "CertRestAppSecret").ToString()));
            // The access key and secret are read from the INI file on every call, and the token
            // lifetime is 5 * 60 = 300 seconds.
            return TokenAuth.CreateToken(mac, 5 * 60);
        }

        /// <summary>
        /// 证书修改
        /// </summary>
        /// <param name="FunctionName">函数名称</param>
        /// <param name="data">数据信息</param>
        public static string DoCertUpdate(string FunctionName, string data)
        {
            string url = certUpdateUrl + FunctionName;
            string access_token = GetAccessToken();
            data = TripleDES4CA.Encrypt3DES(data, Key);
            string[] keys = new string[] { "access_token", "data" };
            string[] values = new string[] { access_token, data };
            var responseArray = HttpTransport.HttpClientHelper.PostFormValues(url, keys, values);
            // The reply bytes become text through Encoding.Default and are then decrypted with the
            // same Key that encrypted the request. Both arrays above have two items, so
            // PostFormValues does not take its null path here.
            string s = System.Text.Encoding.Default.GetString(responseArray);
            s = TripleDES4CA.Decrypt3DES(s, Key);
            return s;
        }

        /// <summary>
        /// 受理单支付接口调用
        /// </summary>
        public static string DoPay(string FunctionName, string data)
        {
            string url = payUrl + FunctionName;
            string access_token = GetAccessToken();
            data = TripleDES4CA.Encrypt3DES(data, Key);
            string[] keys = new string[] { "access_token", "data" };
            string[] values = new string[] { access_token, data };
            var responseArray = HttpTransport.HttpClientHelper.PostFormValues(url, keys, values);
            // This is the same flow as DoCertUpdate; only the base URL field differs, and it holds
            // the same string.
            string s = System.Text.Encoding.Default.GetString(responseArray);
            s = TripleDES4CA.Decrypt3DES(s, Key);
            return s;
        }


        public static void DoCommitData(string data)
        {
            string url = commitDataUrl;
            HttpTransport.HttpClientHelper.PostBody(url, data);
        }
    }
}
