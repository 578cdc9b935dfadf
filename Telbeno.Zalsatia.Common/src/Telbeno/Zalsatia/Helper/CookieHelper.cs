using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>The cookies the embedded browser (WinINet) holds for the research site.</summary>
    public static class CookieHelper
    {
        /// <summary>
        /// INTERNET_COOKIE_HTTPONLY. Without it WinINet leaves out the HttpOnly cookies, and a
        /// session cookie is often one of those.
        /// </summary>
        private const int InternetCookieHttpOnly = 0x2000;
        /// <summary>
        /// INTERNET_OPTION_END_BROWSER_SESSION. It is sent with a null handle, so it affects every
        /// WinINet session in the process.
        /// </summary>
        private const int InternetOptionEndBrowserSession = 42;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int option, IntPtr buffer, int bufferLength);

        /// <summary>The browser's cookies for <paramref name="uri"/> (HttpOnly ones included).</summary>
        public static CookieContainer GetUriCookieContainer(Uri uri)
        {
            CookieContainer container = new CookieContainer();
            string cookies = ReadCookies(uri);
            if (string.IsNullOrEmpty(cookies))
            {
                return container;
            }
            foreach (string pair in cookies.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                // This skips pieces with no '=' or an empty name, such as "=x", which a Cookie
                // could not hold.
                if (equals <= 0)
                {
                    continue;
                }
                try
                {
                    container.Add(uri, new Cookie(pair.Substring(0, equals).Trim(), pair.Substring(equals + 1).Trim()));
                }
                catch (CookieException ex)
                {
                    AddInTrace.WriteException(ex);
                }
            }
            return container;
        }

        /// <summary>True when the browser holds the research site's remember-me cookie.</summary>
        public static bool IsTelbenoCookieFound()
        {
            Uri uri;
            if (!Uri.TryCreate(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"), UriKind.Absolute, out uri))
            {
                // A missing or relative CookieDomainUrl counts as "no cookie" instead of throwing.
                return false;
            }
            return !string.IsNullOrEmpty(CommonFunctions.GetRMCookieWithName(GetUriCookieContainer(uri)));
        }

        /// <summary>Ends the browser session: its session cookies are dropped.</summary>
        public static void ClearSessionCookies()
        {
            try
            {
                InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
            }
            catch (DllNotFoundException ex)
            {
                AddInTrace.WriteException(ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private static string ReadCookies(Uri uri)
        {
            try
            {
                int size = 0;
                // The first call passes no buffer and only asks for the size needed. A size of 0
                // means there are no cookies or the call failed.
                InternetGetCookieEx(uri.ToString(), null, null, ref size, InternetCookieHttpOnly, IntPtr.Zero);
                if (size <= 0)
                {
                    return null;
                }
                StringBuilder data = new StringBuilder(size);
                // The second call can still fail, for example if a cookie was added between the
                // two calls. That gives null, the same as no cookies.
                return InternetGetCookieEx(uri.ToString(), null, data, ref size, InternetCookieHttpOnly, IntPtr.Zero) ? data.ToString() : null;
            }
            catch (DllNotFoundException ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
            catch (EntryPointNotFoundException ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
