namespace DraroLio.tgpdfsign.config
{
    /// <summary>
    /// Error codes that the control returns. The template's own codes are 5000 to 5019, and
    /// CloudServer returns 5114 and 5115 as literals, so these keep clear of them.
    /// </summary>
    class ErrorConfig
    {
        public const int NETWORK_SERVER_ERROR = 5101;
        public const int NETWORK_SERVER_FAIL = 5102;
        public const int NETWORK_SERVER_NULL_USER = 5103;
        public const int NETWORK_SERVER_PASSWORD_ERROR = 5104;
        public const int NETWORK_SERVER_NULL_BALANCE = 5105;
        public const int NETWORK_SERVER_INVALID_CERT = 5106;
        public const int NETWORK_SERVER_DISABLE_CERT = 5107;
        public const int NETWORK_SERVER_NO_CERT = 5108;
        public const int NETWORK_SERVER_NULL_REAL_AUTH = 5109;
        public const int NETWORK_SERVER_CERT_EXPIRE = 5110;
        public const int NETWORK_SERVER_CERT_SERIAL_ERROR = 5111;
        public const int NETWORK_SERVER_CERT_CA_NOT_MATCH = 5112;
        public const int NETWORK_SERVER_NO_SEAL = 5113;
        public const int NETWORK_SERVER_ERROR_SEAL = 5116;
        public const int NETWORK_SERVER_APP_NULL = 5117;
        public const int NETWORK_SERVER_SEND_MSG_FAIL = 5118;
        public const int NETWORK_SERVER_MOBILE_ERROR = 5119;
        public const int NETWORK_SERVER_DUMP_USER = 5120;
        public const int SERVER_NULL_REQUEST = 5121;

        /// <summary>
        /// A parameter is missing or malformed.
        /// </summary>
        public const int PARAM_ERROR = 5201;
        /// <summary>
        /// A file that the call names does not exist.
        /// </summary>
        public const int FILE_NOT_EXIST = 5202;
        /// <summary>
        /// LibreOffice did not turn the document into a PDF.
        /// </summary>
        public const int CONVERT_ERROR = 5203;
        /// <summary>
        /// A PDF could not be read, signed or written.
        /// </summary>
        public const int PDF_ERROR = 5204;
    }
}
