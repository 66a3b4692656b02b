/*
 * Talks to a signing server over HTTP POST. Each public call builds an XML <inDatas> body, posts
 * it to a URI from ServerURLConfig, parses the XML reply and returns 0 or a positive ErrorConfig
 * code. All calls read from and write to one shared Signature, so their order matters:
 * GetCertFromServer stores the certificate, GetSealFromServer or UploadSealToServer send it and
 * load seal data, SignFromServer sends the hash and stores the signed result, and AddSignToServer
 * or UpdateSignToServer send the ids and keep the returned signID. SystemConfig decides whether
 * payment credentials and an algorithm tag are added.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using DraroLio.tgpdfsign.config;
using DraroLio.tgpdfsign.param;
using DraroLio.zalbenix.config;
using DraroLio.zalbenix.signature;
using DraroLio.zalbenix.util;

namespace DraroLio.zalbenix
{
    class CloudServer
    {
        /// <summary>
        /// Caller's signing parameters, supplying the certificate mobile, password and identify
        /// mode, the file name and the wanted seal type. The certificate, signing and cloud-signing
        /// request builders dereference it, so it must be set before they run.
        /// </summary>
        private ParamSign paramSign = null;
        /// <summary>
        /// Working state shared across calls: each Parse method writes what the server returned
        /// into it, and later Create methods read it back.
        /// </summary>
        private Signature signature;
        /// <summary>
        /// Optional payment credentials. When either one is null or empty, the ordinary-server
        /// requests send the certificate mobile and password as both payment elements instead.
        /// </summary>
        private string esignAccount;
        private string esignPwd;

        public Signature SignInfo
        {
            get
            {
                return this.signature;
            }
        }

        /// <summary>
        /// Leaves paramSign and signature null, so only SendSignPwd and CreateESignAccount can run
        /// without a NullReferenceException, since their requests and parsers touch neither field.
        /// </summary>
        public CloudServer()
        {

        }

        public CloudServer(ParamSign param,string esignAccount, string esignPwd)
        {
            this.paramSign = param;
            this.esignAccount = esignAccount;
            this.esignPwd = esignPwd;
            // Builds the Signature from the sign type and the page and X/Y placement of
            // param.File, so param and param.File must not be null.
            this.signature = new Signature(param.SignType, param.File.PosPage, param.File.PosX, param.File.PosY);
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with entities, so a&amp;b
        /// becomes a&amp;amp;b. A null value stays null, and appending a null string adds nothing,
        /// so the element is written empty.
        /// </summary>
        private static string EscapeXml(object value)
        {
            return value == null ? null : SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// Builds the certificate lookup request from the certificate mobile, password and identify
        /// mode. Only for the ordinary server type does it add payment credentials and an SM2 or
        /// RSA signType.
        /// </summary>
        private string CreateCertRequest()
        {
            StringBuilder request = new StringBuilder();

            request.Append("<inDatas>");
            //添加身份验证输入
            request.Append("<account>").Append(EscapeXml(this.paramSign.Cert.Mobile)).Append("</account>");
            request.Append("<password>").Append(EscapeXml(this.paramSign.Cert.UserPwd)).Append("</password>");
            request.Append("<identifyMode>").Append(EscapeXml(this.paramSign.Cert.AuthType)).Append("</identifyMode>");
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.SERVER_ORDINARY)
            {
                //添加支付验证输入
                if (!string.IsNullOrEmpty(esignAccount) && !string.IsNullOrEmpty(esignPwd))
                {
                    request.Append("<payAccount>").Append(EscapeXml(esignAccount)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(esignPwd)).Append("</payPwd>");
                }
                else
                {
                    request.Append("<payAccount>").Append(EscapeXml(this.paramSign.Cert.Mobile)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(this.paramSign.Cert.UserPwd)).Append("</payPwd>");
                }
                //签名算法选择
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<signType>").Append("SM2").Append("</signType>");
                }
                else
                {
                    request.Append("<signType>").Append("RSA").Append("</signType>");
                }
            }
             
            request.Append("</inDatas>");

            return request.ToString();
        }

        /// <summary>
        /// Asks for the seals of the certificate that GetCertFromServer stored in CertB64, so that
        /// call must have succeeded first.
        /// </summary>
        private string CreateSealRequest()
        {
            //构建请求XML报文
            StringBuilder request = new StringBuilder();

            request.Append("<inDatas>");
            request.Append("<userCert>").Append(this.signature.CertB64).Append("</userCert>");
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.SERVER_ORDINARY)
            {
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<signType>").Append("SM2").Append("</signType>");
                }
                else
                {
                    request.Append("<signType>").Append("RSA").Append("</signType>");
                }
            }

            request.Append("</inDatas>");

            return request.ToString();
        }

        /// <summary>
        /// Shared by AddSignToServer and UpdateSignToServer. signID, signDate, signature and
        /// fileDigist are written only when set, so the same builder serves both before and after
        /// the server assigns an id. certID and sesealId are always written.
        /// </summary>
        private string CreateSignRequest()
        {
            //构建请求XML报文
            StringBuilder request = new StringBuilder();

            request.Append("<inDatas>");
            // Sid is filled by ParseSignResponse after an earlier add, which lets an update refer
            // to that record.
            if (!string.IsNullOrEmpty(this.signature.Sid))
            {
                request.Append("<signID>").Append(this.signature.Sid).Append("</signID>");
            }
            request.Append("<certID>").Append(this.signature.CertId).Append("</certID>");
            request.Append("<sesealId>").Append(this.signature.SealId).Append("</sesealId>");
            if (!string.IsNullOrEmpty(this.signature.SignDate))
            {
                request.Append("<signDate>").Append(this.signature.SignDate).Append("</signDate>");
            }
            if (!string.IsNullOrEmpty(this.signature.SignResult))
            {
                request.Append("<signature>").Append(this.signature.SignResult).Append("</signature>");
            }
            request.Append("<fileName>").Append(EscapeXml(this.paramSign.File.FileName)).Append("</fileName>");
            if (!string.IsNullOrEmpty(this.signature.HashB64))
            {
                request.Append("<fileDigist>").Append(this.signature.HashB64).Append("</fileDigist>");
            }
            // Ordinary servers also get payment credentials, the account pair and an algorithm
            // tag. Here that tag is named serverType, not signType as in the certificate and seal
            // requests.
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.SERVER_ORDINARY)
            {
                //添加支付验证输入
                if (!string.IsNullOrEmpty(esignAccount) && !string.IsNullOrEmpty(esignPwd))
                {
                    request.Append("<payAccount>").Append(EscapeXml(esignAccount)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(esignPwd)).Append("</payPwd>");
                }
                else
                {
                    request.Append("<payAccount>").Append(EscapeXml(this.paramSign.Cert.Mobile)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(this.paramSign.Cert.UserPwd)).Append("</payPwd>");
                }

                request.Append("<account>").Append(EscapeXml(this.paramSign.Cert.Mobile)).Append("</account>");
                request.Append("<password>").Append(EscapeXml(this.paramSign.Cert.UserPwd)).Append("</password>");
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }

            request.Append("</inDatas>");

            return request.ToString();
        }

        /// <summary>
        /// Asks the server to sign the file hash. It sends the identity fields as in
        /// CreateCertRequest, a fixed pkcs7 signType, and HashB64 as inData, so HashB64 must be set
        /// on the signature before SignFromServer is called.
        /// </summary>
        private string CreateSignCloudRequest()
        {
            //构建请求XML报文
            StringBuilder request = new StringBuilder();

            request.Append("<inDatas>");
            //添加身份验证输入
            request.Append("<account>").Append(EscapeXml(this.paramSign.Cert.Mobile)).Append("</account>");
            request.Append("<password>").Append(EscapeXml(this.paramSign.Cert.UserPwd)).Append("</password>");
            request.Append("<identifyMode>").Append(EscapeXml(this.paramSign.Cert.AuthType)).Append("</identifyMode>");
            request.Append("<signType>pkcs7</signType>");
            request.Append("<inData>").Append(this.signature.HashB64).Append("</inData>");
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.SERVER_ORDINARY)
            {
                //添加支付验证输入
                if (!string.IsNullOrEmpty(esignAccount) && !string.IsNullOrEmpty(esignPwd))
                {
                    request.Append("<payAccount>").Append(EscapeXml(esignAccount)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(esignPwd)).Append("</payPwd>");
                }
                else
                {
                    request.Append("<payAccount>").Append(EscapeXml(this.paramSign.Cert.Mobile)).Append("</payAccount>");
                    request.Append("<payPwd>").Append(EscapeXml(this.paramSign.Cert.UserPwd)).Append("</payPwd>");
                }
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }

            request.Append("</inDatas>");

            return request.ToString();
        }

        /// <summary>
        /// Builds the request that has the server send a signing code to a phone number. It uses
        /// only the given mobile and SystemConfig, with no paramSign or signature state.
        /// </summary>
        private string CreateMobilePwdRequest(string mobile)
        {
            //构建请求XML报文
            StringBuilder request = new StringBuilder();

            request.Append("<inDatas>");
            request.Append("<telephone>").Append(EscapeXml(mobile)).Append("</telephone>");
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.SERVER_ORDINARY)
            {
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }
            request.Append("</inDatas>");

            return request.ToString();
        }

        /// <summary>
        /// Sends a base64 image as a seal for the stored certificate, with isSave fixed at 0.
        /// SignInfo returns the same signature object the other builders use.
        /// </summary>
        private string CreateUploadSealRequest(string imgB64)
        {
            //构建请求XML报文
            StringBuilder request = new StringBuilder();

            request.Append("<inDatas>");
            request.Append("<userCert>").Append(this.SignInfo.CertB64).Append("</userCert>");
            request.Append("<seal>");
            request.Append("<image>").Append(imgB64).Append("</image>");
            request.Append("<isSave>").Append(0).Append("</isSave>");
            request.Append("</seal>");
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.SERVER_ORDINARY)
            {
                if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
                {
                    request.Append("<serverType>").Append("SM2").Append("</serverType>");
                }
                else
                {
                    request.Append("<serverType>").Append("RSA").Append("</serverType>");
                }
            }
            request.Append("</inDatas>");

            return request.ToString();
        }


        /// <summary>
        /// Reads retcode from the reply root. Missing or empty means a server error and 0 means
        /// continue; 1, 2 and 4 map to unknown user, wrong password and no balance, and any other
        /// value to a general failure. On success the Cert text, trimmed, becomes CertB64.
        /// </summary>
        private int ParseCertResponse(string response)
        {
            XmlElement root = null;
            XmlDocument doc = new XmlDocument();
            // Turns off resolution of external resources while the reply is loaded.
            doc.XmlResolver = null;
            string text = null;
            // Malformed XML here, or a non-numeric retcode below, throws. The public caller
            // catches it and returns NETWORK_SERVER_ERROR.
            doc.LoadXml(response);
            root = doc.DocumentElement;

            //解析返回码
            text = XmlUtil.GetElementText(root, "retcode");
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            int retcode = Convert.ToInt32(text);
            if (retcode != 0)
            {
                switch (retcode)
                {
                    case 1:
                        return ErrorConfig.NETWORK_SERVER_NULL_USER;
                    case 2:
                        return ErrorConfig.NETWORK_SERVER_PASSWORD_ERROR;
                    case 4:
                        return ErrorConfig.NETWORK_SERVER_NULL_BALANCE;
                    default:
                        return ErrorConfig.NETWORK_SERVER_FAIL;
                }
            }

            //解析Cert返回              
            text = XmlUtil.GetElementText(root, "Cert");
            // A success reply without a certificate is reported as an unknown user rather than as
            // a server error.
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_NULL_USER;
            }
            this.signature.CertB64 = text.Trim();

            return 0;
        }

        /// <summary>
        /// Maps retcode 1 to 7 to certificate states: invalid, disabled, missing, no real-name
        /// authentication, expired, serial error and CA mismatch. It then picks one seal from
        /// seallist and lets Signature.LoadByXML read it. Upload replies are parsed here too, so
        /// they must have the same shape.
        /// </summary>
        private int ParseSealResponse(string response)
        {
            XmlElement root = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string text = null;
            doc.LoadXml(response);
            root = doc.DocumentElement;

            //解析返回码
            text = XmlUtil.GetElementText(root, "retcode");
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            int retcode = Convert.ToInt32(text);
            if (retcode != 0)
            {
                switch (retcode)
                {
                    case 1:
                        return ErrorConfig.NETWORK_SERVER_INVALID_CERT;
                    case 2:
                        return ErrorConfig.NETWORK_SERVER_DISABLE_CERT;
                    case 3:
                        return ErrorConfig.NETWORK_SERVER_NO_CERT;
                    case 4:
                        return ErrorConfig.NETWORK_SERVER_NULL_REAL_AUTH;
                    case 5:
                        return ErrorConfig.NETWORK_SERVER_CERT_EXPIRE;
                    case 6:
                        return ErrorConfig.NETWORK_SERVER_CERT_SERIAL_ERROR;
                    case 7:
                        return ErrorConfig.NETWORK_SERVER_CERT_CA_NOT_MATCH;
                    default:
                        return ErrorConfig.NETWORK_SERVER_FAIL;
                }
            }

            //查找电子印章
            XmlElement sealList = XmlUtil.GetElement(root, "seallist");
            if (sealList == null)
            {
                return ErrorConfig.NETWORK_SERVER_NO_SEAL;
            }
            // GetElementsByTagName matches seal elements at any depth below seallist, not only
            // direct children.
            XmlNodeList sealArray = sealList.GetElementsByTagName("seal");
            if (sealArray == null || sealArray.Count <= 0)
            {
                return ErrorConfig.NETWORK_SERVER_NO_SEAL;
            }

            // With a requested SealType above 0, the first seal whose type equals it wins; for
            // example, types 1, 2, 2 with SealType 2 pick the second entry. Otherwise the first
            // seal is taken, whatever its type.
            if (this.paramSign.Seal != null && this.paramSign.Seal.SealType > 0)
            {
                for (int i = 0; i < sealArray.Count; i++)
                {
                    sealList = (XmlElement)sealArray.Item(i);
                    text = XmlUtil.GetElementText(sealList, "type");
                    // An empty type is skipped, and a non-numeric type throws out to the caller's
                    // catch.
                    if (!string.IsNullOrEmpty(text) && Convert.ToInt32(text) == this.paramSign.Seal.SealType)
                    {
                        break;
                    }
                    // Cleared after each miss, so that when nothing matches, sealList ends null
                    // and the no-seal code below is returned.
                    sealList = null;
                }
            }
            else
            {
                sealList = (XmlElement)sealArray.Item(0);
            }
            if (sealList == null)
            {
                return ErrorConfig.NETWORK_SERVER_NO_SEAL;
            }

            // A positive code from LoadByXML is reported as a seal error, and zero or below counts
            // as success.
            int errorCode = this.signature.LoadByXML(sealList);
            if (errorCode > 0)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR_SEAL;
            }

            return 0;
        }

        /// <summary>
        /// Parses the reply for both adding and updating a sign record; retcode 1 means no balance
        /// and 3 a wrong password. A returned signID replaces Sid, and when it is absent the
        /// previous Sid is kept.
        /// </summary>
        private int ParseSignResponse(string response)
        {
            XmlElement root = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string text = null;

            doc.LoadXml(response);
            root = doc.DocumentElement;
            //解析返回码
            text = XmlUtil.GetElementText(root, "retcode");
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            int retcode = Convert.ToInt32(text);
            if (retcode != 0)
            {
                switch (retcode)
                {
                    case 1:
                        return ErrorConfig.NETWORK_SERVER_NULL_BALANCE;
                    case 3:
                        return ErrorConfig.NETWORK_SERVER_PASSWORD_ERROR;
                    default:
                        return ErrorConfig.NETWORK_SERVER_FAIL;
                }
            }

            text = XmlUtil.GetElementText(root, "signID");
            if (!string.IsNullOrEmpty(text))
            {
                this.signature.Sid = text;
            }

            return 0;
        }

        /// <summary>
        /// Maps retcode the same way as the certificate reply, then stores the SignedData text as
        /// SignResult. CreateSignRequest later sends it in its signature element. A success reply
        /// without SignedData counts as a server error.
        /// </summary>
        private int ParseSignCloudResponse(string response)
        {
            XmlElement root = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string text = null;

            doc.LoadXml(response);
            root = doc.DocumentElement;
            //解析返回码
            text = XmlUtil.GetElementText(root, "retcode");
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            int retcode = Convert.ToInt32(text);
            if (retcode != 0)
            {
                switch (retcode)
                {
                    case 1:
                        return ErrorConfig.NETWORK_SERVER_NULL_USER;
                    case 2:
                        return ErrorConfig.NETWORK_SERVER_PASSWORD_ERROR;
                    case 4:
                        return ErrorConfig.NETWORK_SERVER_NULL_BALANCE;
                    default:
                        return ErrorConfig.NETWORK_SERVER_FAIL;
                }
            }
            //解析SignedData返回
            text = XmlUtil.GetElementText(root, "SignedData");
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            this.signature.SignResult = text;

            return 0;
        }

        /// <summary>
        /// Only the status matters here: retcode 1, 2 and 3 map to NETWORK_SERVER_APP_NULL,
        /// NETWORK_SERVER_SEND_MSG_FAIL and NETWORK_SERVER_NULL_BALANCE, and nothing is stored.
        /// </summary>
        private int ParseMobilePwdResponse(string response)
        {
            XmlElement root = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string text = null;

            doc.LoadXml(response);
            root = doc.DocumentElement;
            //解析返回码
            text = XmlUtil.GetElementText(root, "retcode");
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            int retcode = Convert.ToInt32(text);
            if (retcode != 0)
            {
                switch (retcode)
                {
                    case 1:
                        return ErrorConfig.NETWORK_SERVER_APP_NULL;
                    case 2:
                        return ErrorConfig.NETWORK_SERVER_SEND_MSG_FAIL;
                    case 3:
                        return ErrorConfig.NETWORK_SERVER_NULL_BALANCE;
                    default:
                        return ErrorConfig.NETWORK_SERVER_FAIL;
                }
            }

            return 0;
        }

        /// <summary>
        /// Only the status is read: retcode 1 is a bad mobile number, 2 a duplicate user and 3 no
        /// balance.
        /// </summary>
        private int ParseCreateUserResponse(string response)
        {
            XmlElement root = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string text = null;

            doc.LoadXml(response);
            root = doc.DocumentElement;
            //解析返回码
            text = XmlUtil.GetElementText(root, "retcode");
            if (string.IsNullOrEmpty(text))
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            int retcode = Convert.ToInt32(text);
            if (retcode != 0)
            {
                switch (retcode)
                {
                    case 1:
                        return ErrorConfig.NETWORK_SERVER_MOBILE_ERROR;
                    case 2:
                        return ErrorConfig.NETWORK_SERVER_DUMP_USER;
                    case 3:
                        return ErrorConfig.NETWORK_SERVER_NULL_BALANCE;
                    default:
                        return ErrorConfig.NETWORK_SERVER_FAIL;
                }
            }

            return 0;
        }


        /// <summary>
        /// 获取证书
        /// </summary>
        public int GetCertFromServer()
        {
            // Request building stays outside the try, so a NullReferenceException from a missing
            // paramSign or signature reaches the caller. Inside the try, any exception from
            // posting or parsing becomes NETWORK_SERVER_ERROR.
            string request = CreateCertRequest();
            if (string.IsNullOrEmpty(request))
            {
                return 5114;
            }
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.CertOfAccountURI, request);
                // A null or empty reply is treated the same as a failed post.
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseCertResponse(response);
                // 0 from the parser means success, and a positive code is passed on unchanged.
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }

        /// <summary>
        /// 获取印章
        /// </summary>
        public int GetSealFromServer()
        {
            // Needs CertB64 from GetCertFromServer. On success, the signature holds the chosen
            // seal's data.
            string request = CreateSealRequest();
            if (string.IsNullOrEmpty(request))
            {
                return 5115;
            }
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.SealOfCertURI, request);
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseSealResponse(response);
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }

        /// <summary>
        /// 添加签名记录
        /// </summary>
        public int AddSignToServer()
        {
            // Posts the current signature state to the add-record URI. On success, Sid holds the
            // server's signID for a later UpdateSignToServer.
            string request = CreateSignRequest();
            if (string.IsNullOrEmpty(request))
            {
                return ErrorConfig.SERVER_NULL_REQUEST;
            }
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.AddSignRecordURI, request);
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseSignResponse(response);
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }
        /// <summary>
        /// 云端签名
        /// </summary>
        public int SignFromServer()
        {
            // HashB64 must be set before this call. On success, SignResult holds the server's
            // SignedData for the following record request.
            string request = CreateSignCloudRequest();
            if (string.IsNullOrEmpty(request))
            {
                return ErrorConfig.SERVER_NULL_REQUEST;
            }
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.SignOfAccountURI, request);
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseSignCloudResponse(response);
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }

        /// <summary>
        /// 更新签名记录
        /// </summary>
        public int UpdateSignToServer()
        {
            // Sends the same body as AddSignToServer to the update URI, with signID included once
            // Sid is set.
            string request = CreateSignRequest();
            if (string.IsNullOrEmpty(request))
            {
                return ErrorConfig.SERVER_NULL_REQUEST;
            }
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.UpdateSignRecordURI, request);
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseSignResponse(response);
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }

        /// <summary>
        /// 发送签署验证码到服务器
        /// </summary>
        public int SendSignPwd(string mobile)
        {
            // Works with either constructor, since the request and its parser use only the mobile
            // and SystemConfig.
            string request = CreateMobilePwdRequest(mobile);
            if (string.IsNullOrEmpty(request))
            {
                return ErrorConfig.SERVER_NULL_REQUEST;
            }
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.SendPwdMsgURI, request);
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseMobilePwdResponse(response);
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }

        /// <summary>
        /// Posts the caller's ready-made request as is, without an empty check, and the reply
        /// yields only a status code.
        /// </summary>
        public int CreateESignAccount(string request)
        {
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.CreateESignUserURI, request);
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseCreateUserResponse(response);
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }
        /// <summary>
        /// 上传印章图像到服务器
        /// </summary>
        public int UploadSealToServer(string imgB64)
        {
            // The upload reply is parsed as a seal list, so on success the signature is loaded
            // with the returned seal just as in GetSealFromServer.
            string request = CreateUploadSealRequest(imgB64);
            if (string.IsNullOrEmpty(request))
            {
                return ErrorConfig.SERVER_NULL_REQUEST;
            }
            try
            {
                string response = HttpUtil.PostResponse(ServerURLConfig.UploadSealURI, request);
                if (string.IsNullOrEmpty(response))
                {
                    return ErrorConfig.NETWORK_SERVER_ERROR;
                }
                int errorCode = ParseSealResponse(response);
                if (errorCode > 0)
                {
                    return errorCode;
                }
            }
            catch (Exception e)
            {
                return ErrorConfig.NETWORK_SERVER_ERROR;
            }
            return 0;
        }

    }
}
