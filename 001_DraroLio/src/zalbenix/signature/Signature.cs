/*
 * Holds one electronic seal placement and serializes it into a <Signature> XML fragment. LoadByXML
 * fills sealId, certId and sealData from a server reply element. The caller sets sid, certB64,
 * page, position and sign type through the setters or the four-argument constructor.
 * ToSignXMLString then writes signType, an algorithm code, sid, position, certB64 and sealData.
 * Fields that are never set are written as empty elements.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using DraroLio.tgpdfsign.config;
using DraroLio.zalbenix.util;

namespace DraroLio.zalbenix.signature
{
    /**
	* 电子签章类
	**/
    class Signature
    {
        //签章类型
        private int signType = 1;
        /// <summary>
        /// This is set only by the caller through Sid. It is separate from sealId, which LoadByXML
        /// reads from the XML "sid" element, and it is the value ToSignXMLString writes as
        /// &lt;sid&gt;.
        /// </summary>
        private string sid;
        private string sealId;
        /// <summary>
        /// Only LoadByXML fills this. It has a getter and is not written by ToSignXMLString.
        /// </summary>
        private string certId;
        /// <summary>
        /// Kept as a string and written out verbatim as &lt;posPage&gt;.
        /// </summary>
        private string posPage;
        private float posX;
        private float posY;
        /// <summary>
        /// Written as &lt;certB64&gt;; nothing in this class sets it except the CertB64 setter.
        /// </summary>
        private string certB64;
        private string sealData;
        /// <summary>
        /// signDate, signResult and hashB64 only pass through their properties; neither parsing nor
        /// serialization here touches them.
        /// </summary>
        private string signDate;
        private string signResult;
        private string hashB64;

        public string Sid
        {
            set
            {
                this.sid = value;
            }

            get
            {
                return this.sid;
            }
        }

        public string SealId
        {
            get
            {
                return this.sealId;
            }
        }

        public string CertId
        {
            get
            {
                return this.certId;
            }
        }

        public string SealData
        {
            get
            {
                return this.sealData;
            }
        }

        public string CertB64
        {
            set
            {
                this.certB64 = value;
            }

            get
            {
                return this.certB64;
            }
        }

        public string SignDate
        {
            set
            {
                this.signDate = value;
            }

            get
            {
                return this.signDate;
            }
        }

        public string SignResult
        {
            set
            {
                this.signResult = value;
            }

            get
            {
                return this.signResult;
            }
        }

        public string HashB64
        {
            set
            {
                this.hashB64 = value;
            }

            get
            {
                return this.hashB64;
            }
        }

        public string PosPage
        {
            set
            {
                this.posPage = value;
            }
        }

        public float PosX
        {
            set
            {
                this.posX = value;
            }
        }

        public float PosY
        {
            set
            {
                this.posY = value;
            }
        }

        public int SignType
        {
            set
            {
                this.signType = value;
            }
        }

        /// <summary>
        /// signType is 1 both from the field initializer and here; sid, certB64 and the position
        /// stay unset.
        /// </summary>
        public Signature()
        {
            this.signType = 1;
        }

        /// <summary>
        /// sid and certB64 are still null after this constructor and must be set before
        /// serializing, or their elements come out empty.
        /// </summary>
        public Signature(int signType, string posPage, float posX, float posY)
        {
            this.signType = signType;
            this.posPage = posPage;
            this.posX = posX;
            this.posY = posY;
        }

        /**
		 * 解析印章XML
		 * @param parent XML根路径
		 * @return
		 */
        public int LoadByXML(XmlElement parent)
        {
            string text = null;
            try
            {
                // GetElementText searches all descendants and takes the first "sid" match. An
                // empty or missing sid is not an error, and sealId keeps its previous value.
                text = XmlUtil.GetElementText(parent, "sid");
                if (!string.IsNullOrEmpty(text))
                {
                    this.sealId = text;
                }
                text = XmlUtil.GetElementText(parent, "certId");
                if (string.IsNullOrEmpty(text))
                {
                    // Return codes are 0 = loaded, 2 = no certId, 3 = no data, 9 = exception.
                    // Fields set before a failing check stay set: a reply with sid and certId but
                    // empty data returns 3 with sealId and certId already updated.
                    return 2;
                }
                this.certId = text;
                text = XmlUtil.GetElementText(parent, "data");
                if (string.IsNullOrEmpty(text))
                {
                    return 3;
                }
                this.sealData = text;
            }
            catch (Exception)
            {
                // For example, a null parent throws inside GetElementText; the exception is caught
                // here and reported as 9 instead of being propagated.
                return 9;
            }
            return 0;
        }

        /**
		 * 生成签章XML
		 * @return
		 */
        public string ToSignXMLString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<Signature>");
            stringBuilder.Append("<signType>").Append(this.signType).Append("</signType>");
            // The algorithm code is 2 when the configured algorithm is SGD_SM3_SM2 and 1 for any
            // other value.
            if (SystemConfig.SYSTEM_SIGN_ALGORITHM == SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
            {
                stringBuilder.Append("<algType>").Append(2).Append("</algType>");
            }
            else
            {
                stringBuilder.Append("<algType>").Append(1).Append("</algType>");
            }
            stringBuilder.Append("<sid>").Append(this.sid).Append("</sid>");
            stringBuilder.Append("<posPage>").Append(this.posPage).Append("</posPage>");
            // StringBuilder.Append(float) formats with the current culture, so the decimal
            // separator follows the thread's culture settings.
            stringBuilder.Append("<posX>").Append(this.posX).Append("</posX>");
            stringBuilder.Append("<posY>").Append(this.posY).Append("</posY>");
            stringBuilder.Append("<certB64>").Append(this.certB64).Append("</certB64>");
            // Appending a null string adds nothing, so sealData before a successful LoadByXML
            // yields "<sealData></sealData>".
            stringBuilder.Append("<sealData>").Append(this.sealData).Append("</sealData>");
            stringBuilder.Append("</Signature>");
            return stringBuilder.ToString();
        }
    }
}
