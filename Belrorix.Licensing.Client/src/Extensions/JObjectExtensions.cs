/*
 * Case-insensitive readers for JSON object properties that return null, instead of throwing, when
 * the object or the property is absent.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Belrorix.Licensing.Client.Extensions
{
    internal static class JObjectExtensions
    {
        public static string GetString(this JObject jObject, string key)
        {
            if (key == null) {
                throw new ArgumentNullException(nameof(key));
            }

            // For a string value this yields the text itself; a nested object or array yields its
            // JSON text.
            return jObject.GetToken(key)?.ToString();
        }

        public static int? GetInt(this JObject jObject, string key)
        {
            if (key == null) {
                throw new ArgumentNullException(nameof(key));
            }

            var str = jObject.GetString(key);
            if (str == null)
            {
                return null;
            }

            // Works on the text form, so both 3600 and "3600" give 3600, while 3600.5 or "abc"
            // give null.
            if (int.TryParse(str, out int result))
            {
                return result;
            }

            return null;
        }

        private static JToken GetToken(this JObject jObject, string key)
        {
            if (jObject == null)
            {
                return null;
            }

            // Matching uses the current culture and ignores case, so "Expires_In" also finds
            // expires_in.
            if (jObject.TryGetValue(key, StringComparison.CurrentCultureIgnoreCase, out var token)) {
                return token;
            }

            return null;
        }
    }
}
