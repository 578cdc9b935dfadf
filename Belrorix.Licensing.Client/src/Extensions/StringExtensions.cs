/*
 * String helpers for trailing URL slashes and for null-or-empty checks.
 */
namespace Belrorix.Licensing.Client.Extensions
{
    internal static class StringExtensions
    {
        public static string WithTrailingSlash(this string url)
        {
            // Adds a slash only when one is absent; url must not be null.
            if (!url.EndsWith("/"))
            {
                url += "/";
            }

            return url;
        }

        public static string SansTrailingSlash(this string url)
        {
            // Removes just one trailing slash, so "a//" becomes "a/".
            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }

            return url;
        }

        /// <summary>
        /// Whitespace-only strings are not treated as missing.
        /// </summary>
        public static bool IsMissing(this string value) => string.IsNullOrEmpty(value);
    }
}
