using System.Runtime.CompilerServices;

namespace MessageObject.Helpers
{
    /// <summary>
    /// Process-wide shared certificate and mode state; not synchronized, so writes from several
    /// threads can race.
    /// </summary>
    public class Gloab
    {
        private static string _checkMode;


        private static string _mobileCertEnc;

        private static string _mobileCertSign;
       
        private static string _evnevexDogNum;

        public static string CheckMode
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Gloab._checkMode;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Gloab._checkMode = value;
            }
        }

        public static string MobileCertEnc
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Gloab._mobileCertEnc;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Gloab._mobileCertEnc = value;
            }
        }

        public static string MobileCertSign
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Gloab._mobileCertSign;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Gloab._mobileCertSign = value;
            }
        }

        public static string EvnevexDogNum
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Gloab._evnevexDogNum;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Gloab._evnevexDogNum = value;
            }
        }

        /// <summary>
        /// Every value starts as an empty string, so readers never see null unless a setter stores
        /// one.
        /// </summary>
        static Gloab()
        {
            Gloab._checkMode = "";
            Gloab._mobileCertEnc = "";
            Gloab._mobileCertSign = "";
            Gloab._evnevexDogNum = "";
        }
    }
}
