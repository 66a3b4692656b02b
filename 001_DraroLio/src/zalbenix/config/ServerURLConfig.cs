using DraroLio.tgpdfsign.config;

namespace DraroLio.zalbenix.config
{
    /** 
     * Server的地址配置类
     * 
     * **/
    public class ServerURLConfig
    {
        /**
         * 服务器IP
         */
        public static string SERVER_HOST = "192.168.2.122";
        /**
		 * 服务器端口
		 */
        public static int SERVER_PORT = 81;
        /**
         * 获取用户证书的URI地址
         * @return
         */
        public static string CertOfAccountURI
        {
            get
            {
                string str = "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT;
                // Only SIGN_SERVER_ESIGN selects the esign path; any other server type value takes
                // the tgsign branch.
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.SIGN_SERVER_ESIGN)
                {
                    // The esign server splits endpoints by resource (user, seal, sign), so the
                    // certificate lookup lives under user.
                    str += "/esign/rest/user!SOF_GetCloudCert.xml";
                }
                else
                {
                    str += "/tgsign/rest/sign-rest!SOF_GetCloudCert.xml";
                }
                return str;
            }
        }

        /**
		 * 获取印章的URI地址
		 * @return
		 */
        public static string SealOfCertURI
        {
            get
            {
                // Same prefix rule as CertOfAccountURI; only the resource path differs.
                string str = "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT;
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.SIGN_SERVER_ESIGN)
                {
                    // Seal lookups use the seal resource on esign.
                    str += "/esign/rest/seal!SOF_GetCertSeals.xml";
                }
                else
                {
                    // The tgsign seal endpoints use seal-rest, not sign-rest.
                    str += "/tgsign/rest/seal-rest!SOF_GetCertSeals.xml";
                }
                return str;
            }
        }

        /**
		 * 添加签章记录的URI地址
		 * @return
		 */
        public static string AddSignRecordURI
        {
            get
            {
                // The add and update sign-log endpoints differ only in the final action name.
                string str = "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT;
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.SIGN_SERVER_ESIGN)
                {
                    str += "/esign/rest/sign!SOF_AddSignLog.xml";
                }
                else
                {
                    str += "/tgsign/rest/sign-rest!SOF_AddSignLog.xml";
                }
                return str;
            }
        }

        /**
		 * 签名的URI地址
		 * @return
		 */
        public static string SignOfAccountURI
        {
            get
            {
                string str = "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT;
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.SIGN_SERVER_ESIGN)
                {
                    // Both branches end in the same action, SOF_SignDataByCloud; only the resource
                    // prefix changes.
                    str += "/esign/rest/sign!SOF_SignDataByCloud.xml";
                }
                else
                {
                    str += "/tgsign/rest/sign-rest!SOF_SignDataByCloud.xml";
                }
                return str;
            }
        }

        /**
		 * 更新签章记录的URI地址
		 * @return
		 */
        public static string UpdateSignRecordURI
        {
            get
            {
                string str = "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT;
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.SIGN_SERVER_ESIGN)
                {
                    str += "/esign/rest/sign!SOF_UpdateSignLog.xml";
                }
                else
                {
                    str += "/tgsign/rest/sign-rest!SOF_UpdateSignLog.xml";
                }
                return str;
            }
        }

        /**
		 * 发送短信的URI地址
		 * @return
		 */
        public static string SendPwdMsgURI
        {
            get
            {
                string str = "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT;
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.SIGN_SERVER_ESIGN)
                {
                    // On esign, the SMS password message belongs to the user resource, while
                    // tgsign serves it from sign-rest.
                    str += "/esign/rest/user!SOF_SendPwdMsg.xml";
                }
                else
                {
                    str += "/tgsign/rest/sign-rest!SOF_SendPwdMsg.xml";
                }
                return str;
            }
        }

        /**
		 * 创建用户的URI地址
		 * @return
		 */
        public static string CreateESignUserURI
        {
            get
            {
                // There is no server-type branch here, so the /esign/ path is returned even when
                // the tgsign server type is configured.
                return "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT + "/esign/rest/user!SOF_CreateUser.xml";
            }
        }

        /**
		 * 上传印章图片的URI地址
		 * @return
		 */
        public static string UploadSealURI
        {
            get
            {
                string str = "http://" + ServerURLConfig.SERVER_HOST + ":" + ServerURLConfig.SERVER_PORT;
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.SIGN_SERVER_ESIGN)
                {
                    // Uploading a seal image uses the seal resource on esign and seal-rest on
                    // tgsign, the same pairing as SealOfCertURI.
                    str += "/esign/rest/seal!SOF_UploadCertSeal.xml";
                }
                else
                {
                    str += "/tgsign/rest/seal-rest!SOF_UploadCertSeal.xml";
                }
                return str;
            }
        }
    }
}
