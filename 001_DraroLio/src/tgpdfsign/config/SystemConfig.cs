namespace DraroLio.tgpdfsign.config
{
    /// <summary>
    /// Settings of the control: which signing server project it talks to, the signature
    /// algorithm, and the timestamp server.
    /// </summary>
    class SystemConfig
    {
        /// <summary>
        /// The two projects of the signing server: /esign and /tgsign (ServerURLConfig).
        /// </summary>
        public enum ServerType
        {
            SIGN_SERVER_ESIGN,
            SIGN_SERVER_TGSIGN
        }

        public const ServerType SERVER_ORDINARY = ServerType.SIGN_SERVER_TGSIGN;

        public static ServerType SYSTEM_SERVER_TYPE = SERVER_ORDINARY;

        public enum SignatureAlgorithm
        {
            SGD_SHA256_RSA,
            SGD_SM3_SM2
        }

        public static SignatureAlgorithm SYSTEM_SIGN_ALGORITHM = SignatureAlgorithm.SGD_SHA256_RSA;

        /// <summary>
        /// RFC 3161 timestamp server address; empty: signatures carry no timestamp.
        /// </summary>
        public static string TIMESTAMP_SERVER_URL = "";
    }
}
