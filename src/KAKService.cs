/*
 * Reads the WinINet cookie string for a URL, HttpOnly cookies included, and returns an empty
 * string when there are none or the call fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXTATIX.Client
{
    /// <summary>
    /// 口岸卡验证后的会话：读取浏览器（WinINet）中该地址的 Cookie
    /// </summary>
    public static class KAKService
    {
        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        public static string getKak(string url)
        {
            int size = 0;
            // The first call passes no buffer to learn the size it needs; a failed call or a zero
            // size returns empty.
            if (!InternetGetCookieEx(url, null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) || size <= 0)
            {
                return string.Empty;
            }
            StringBuilder cookies = new StringBuilder(size);
            // The second call fills a buffer sized from the first call; if the cookies grew in
            // between, the call fails and empty is returned.
            if (!InternetGetCookieEx(url, null, cookies, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                return string.Empty;
            }
            return cookies.ToString();
        }
    }
}
