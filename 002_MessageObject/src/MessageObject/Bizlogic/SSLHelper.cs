/*
 * Clears the SSL session cache through native calls. clearSslCatch loads a library whose name
 * comes from the string table and hands its module handle to SslEmptyCacheW and then
 * SslEmptyCacheA. Each of those looks up an export by name, wraps it in SslCacheClearDelegate and
 * calls it.
 */
using System;
using System.Text;

namespace MessageObject.Bizlogic
{
    public class SSLHelper
    {
        private static SSLHelper helper;

        // 通过API清除SSL缓存
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        internal static extern IntPtr LoadLibrary(String lpFileName);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, String lpProcName);

        public static SSLHelper Instance
        {
            // Each read builds a new SSLHelper and overwrites the static field, so callers never
            // share an instance.
            get { helper = new SSLHelper(); return helper; }
        }

        /// <summary>
        /// 清除SSL验证SSL缓存
        /// </summary>
        /// <returns></returns>
        public virtual bool clearSslCatch()
        {
            // The module handle is not checked. A zero handle yields a zero export address, the
            // delegate conversion then throws, and the catch below turns that into false.
            try
            {
                // 加载SChannel
                IntPtr pFocus = LoadLibrary(StringLookup.StringTable.GetString(10000));

                // 清除UNICODE版的SSL缓存
                if (false == SslEmptyCacheW(pFocus)) return false;

                // 清除ANSI版的SSL缓存
                if (false == SslEmptyCacheA(pFocus)) return false;

                // Reached only when both calls returned true; a false from the Unicode call
                // returns before the ANSI call is tried.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 清除Unicode版本的SSL缓存
        /// </summary>
        /// <param name="schannel">SChannel通道句柄</param>
        /// <returns></returns>
        public bool SslEmptyCacheW(IntPtr schannel)
        {
            //  找到API地址
            IntPtr ptr = GetProcAddress(schannel, StringLookup.StringTable.GetString(10028));
            //  执行API
            var d = (SslCacheClearDelegate)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(SslCacheClearDelegate));
            // The export is called with a zero pointer and zero flags. Unlike clearSslCatch, this
            // method has no catch, so a failed lookup throws to its caller.
            return d(IntPtr.Zero, 0);
        }

        /// <summary>
        /// 清除ANSI版本的SSL缓存
        /// </summary>
        /// <param name="schannel">SChannel通道句柄</param>
        /// <returns></returns>
        public bool SslEmptyCacheA(IntPtr schannel)
        {
            //  找到API地址
            IntPtr ptr = GetProcAddress(schannel, StringLookup.StringTable.GetString(10060));
            //  执行API
            var d = (SslCacheClearDelegate)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(SslCacheClearDelegate));
            return d(IntPtr.Zero, 0);
        }

        internal delegate bool SslCacheClearDelegate(IntPtr targetName, int flags);
    }
}
