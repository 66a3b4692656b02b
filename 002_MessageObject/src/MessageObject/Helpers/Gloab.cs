/*
 * Holds four process-wide strings in static fields behind get/set properties, so every caller
 * reads and writes the same values. The static constructor sets all four to empty strings before
 * first use, so a read returns null only after a caller assigns null. No locking is done, so the
 * last write wins when threads set a property at the same time.
 */
namespace MessageObject.Helpers
{
    public class Gloab
    {
        private static string _checkMode;


        private static string _mobileCertEnc;

        private static string _mobileCertSign;
       
        private static string _evnevexDogNum;

        public static string CheckMode
        {
            get
            {
                return Gloab._checkMode;
            }
            set
            {
                Gloab._checkMode = value;
            }
        }

        public static string MobileCertEnc
        {
            get
            {
                return Gloab._mobileCertEnc;
            }
            set
            {
                Gloab._mobileCertEnc = value;
            }
        }

        public static string MobileCertSign
        {
            get
            {
                return Gloab._mobileCertSign;
            }
            set
            {
                Gloab._mobileCertSign = value;
            }
        }

        public static string EvnevexDogNum
        {
            get
            {
                return Gloab._evnevexDogNum;
            }
            set
            {
                Gloab._evnevexDogNum = value;
            }
        }

        static Gloab()
        {
            Gloab._checkMode = "";
            Gloab._mobileCertEnc = "";
            Gloab._mobileCertSign = "";
            Gloab._evnevexDogNum = "";
        }
    }
}
