/*
 * Groups three enums of codes. StatusCode values equal the HTTP status numbers 200, 401, 307 and
 * 503, and CertStatus counts up from 0 in the order declared.
 */
namespace MessageObject
{
   
    public class EnumClass
    {
        public enum ErrorCode
        {
            保存pin码 = 1001
        }

        public enum StatusCode
        {
            成功 = 200,
            未授权 = 401,
            重定向 = 307,
            服务端报错 = 503
        }

        public enum CertStatus
        {
            无记录,
            发起支付请求,
            已支付成功,
            证书下载成功,
            证书写入成功,
            证书更新成功
        }
    }

}
