/*
 * Rewrites the system default locale's time, short-date and long-date formats through Win32 calls,
 * so that times show as HH:mm:ss and both date styles as yyyy-MM-dd.
 */
using System;
using System.Runtime.InteropServices;

namespace MessageObject.Bizlogic
{
    public class TimeHelper
    {
        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLCID();
        public const int LOCALE_SLONGDATE = 0x0020;
        public const int LOCALE_SSHORTDATE = 0x001F;
        public const int LOCALE_STIME = 0x1003;
        [DllImport("kernel32.dll", EntryPoint = "SetLocaleInfoA")]
        public static extern int SetLocaleInfo(Int32 Locale, Int32 LCType, string lpLCData);
        /// <summary>
        /// Returns true in every case, because the return codes of the three SetLocaleInfo calls
        /// are not read.
        /// </summary>
        public static bool SetDateTimeFormat()
        {
            Int32 LCID;
            LCID = GetSystemDefaultLCID();
            SetLocaleInfo(LCID, LOCALE_STIME, "HH:mm:ss");
            SetLocaleInfo(LCID, LOCALE_SSHORTDATE, "yyyy-MM-dd");
            SetLocaleInfo(LCID, LOCALE_SLONGDATE, "yyyy-MM-dd");
            return true;

        }
    }
}
