using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AemCompanionCommon
{
    /// <summary>
    /// The embedded browser's session.
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// Ends the embedded browser's session, dropping its session cookies (Windows only).
        /// </summary>
        public static void ClearCookies()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                NativeMethods.InternetSetOption(IntPtr.Zero, NativeMethods.INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
            }
        }
    }

    /// <summary>
    /// The Windows internet API that the embedded browser keeps its cookies in.
    /// </summary>
    internal static class NativeMethods
    {
        public const int INTERNET_COOKIE_HTTPONLY = 0x2000;
        public const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetSetOption(IntPtr hInternet, int option, IntPtr buffer, int bufferLength);
    }
}
