using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>Helpers shared by the Telbeno add-ins.</summary>
    public static class CommonFunctions
    {
        /// <summary>The file that keeps the session tokens of the signed-in user.</summary>
        public const string TokensFileName = "Tokens.xml";

        /// <summary>Present when the firm signs in through SAML; its root holds the sign-in URL and title.</summary>
        public const string SamlAuthFileName = "SamlAuth.xml";

        /// <summary>The remember-me cookie of the research site.</summary>
        public const string RememberCookieName = "RM";

        private static readonly ResourceManager Resources = new ResourceManager("Telbeno.Zalsatia.Common.Resources.CommonResources", typeof(CommonFunctions).Assembly);

        /// <summary>The UI string with this key in the current culture, or an empty string.</summary>
        public static string GetFromResource(string key)
        {
            try
            {
                return Resources.GetString(key) ?? string.Empty;
            }
            catch (MissingManifestResourceException)
            {
                AddInTrace.WriteError("Resource string not found: " + key);
                return string.Empty;
            }
        }

        /// <summary>The appSettings value of the host's config file, or null.</summary>
        public static string GetConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>True when the document holds no text other than the end-of-document mark.</summary>
        public static bool IsDocumentEmtpy(object document)
        {
            if (document == null)
            {
                return true;
            }
            dynamic doc = document;
            string text = doc.Content.Text;
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>True when the SAML sign-in file is in the user folder.</summary>
        public static bool IsSamlAuthFileFound
        {
            get { return File.Exists(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoCommonUserFolderPath + SamlAuthFileName); }
        }

        /// <summary>The sign-in URL from the SAML file ("url" attribute of its root).</summary>
        public static Uri GetSamlAuthenticationUrl
        {
            get { Uri url; return Uri.TryCreate(ReadSamlAttribute("url"), UriKind.Absolute, out url) ? url : null; }
        }

        /// <summary>The sign-in page title from the SAML file ("title" attribute of its root).</summary>
        public static string GetSamlSignInPageTitle
        {
            get { return ReadSamlAttribute("title"); }
        }

        /// <summary>
        /// The SAML sign-in URL that returns to <paramref name="targetUrl"/> once signed in
        /// (target url escaped in "returnto"); with <paramref name="returnToGadget"/> the target
        /// is marked to open in the add-in's gadget.
        /// </summary>
        public static string GetSAMLTelbenoAdvanceUrl(Uri targetUrl, bool encodeTarget = true, bool returnToGadget = false)
        {
            string samlUrl = GetSamlAuthenticationUrl == null ? null : GetSamlAuthenticationUrl.AbsoluteUri;
            if (string.IsNullOrWhiteSpace(samlUrl) || targetUrl == null)
            {
                return targetUrl == null ? samlUrl : targetUrl.AbsoluteUri;
            }
            string target = targetUrl.AbsoluteUri;
            if (returnToGadget)
            {
                target += (target.Contains("?") ? "&" : "?") + "gadget=true";
            }
            return samlUrl + (samlUrl.Contains("?") ? "&" : "?") + "returnto=" + (encodeTarget ? Uri.EscapeDataString(target) : target);
        }

        /// <summary>True when Internet Explorer 11 or later is installed (the embedded browser needs it).</summary>
        public static bool IsLatestIEBrowserInstalled()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer"))
                {
                    string version = key == null ? null : (key.GetValue("svcVersion") ?? key.GetValue("Version")) as string;
                    Version parsed;
                    return version != null && Version.TryParse(version, out parsed) && parsed.Major >= 11;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>The value of the remember-me cookie, or an empty string.</summary>
        public static string GetRememberCookie(CookieContainer container)
        {
            Cookie cookie = FindCookie(container, RememberCookieName);
            return cookie == null ? string.Empty : cookie.Value;
        }

        /// <summary>The remember-me cookie as "name=value", or an empty string.</summary>
        public static string GetRMCookieWithName(CookieContainer container)
        {
            string cookieName = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LNRMCookieName");
            Cookie cookie = FindCookie(container, string.IsNullOrEmpty(cookieName) ? RememberCookieName : cookieName);
            return cookie == null ? string.Empty : cookie.Name + "=" + cookie.Value;
        }

        /// <summary>Keeps the session tokens with the cookies they were issued for.</summary>
        public static void SaveTokens(string sessionToken, string applicationToken, string rememberMeCookie, string lna2Cookie)
        {
            XElement tokens = new XElement("Tokens",
                new XElement("SessionToken", sessionToken ?? string.Empty),
                new XElement("ApplicationToken", applicationToken ?? string.Empty),
                new XElement("RememberMe", rememberMeCookie ?? string.Empty),
                new XElement("Lna2", lna2Cookie ?? string.Empty));
            Directory.CreateDirectory(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath);
            tokens.Save(TokensPath);
        }

        /// <summary>
        /// Request id, session token and application token. The saved tokens are returned only
        /// when they were issued for this remember-me cookie, else the two are empty.
        /// </summary>
        public static string[] GetTokens(string rememberMeCookie)
        {
            XElement tokens = LoadTokens();
            string[] result = { Guid.NewGuid().ToString(), string.Empty, string.Empty };
            if (tokens != null && !string.IsNullOrEmpty(rememberMeCookie) && rememberMeCookie == (string)tokens.Element("RememberMe"))
            {
                result[1] = (string)tokens.Element("SessionToken") ?? string.Empty;
                result[2] = (string)tokens.Element("ApplicationToken") ?? string.Empty;
            }
            return result;
        }

        /// <summary>The tokens sent to the practical guidance service (same rules as GetTokens).</summary>
        public static string[] GetLPATokens(string rememberMeCookie)
        {
            return GetTokens(rememberMeCookie);
        }

        /// <summary>The remember-me cookie the saved tokens belong to.</summary>
        public static string GetRmTokenFromTokensXml
        {
            get { XElement tokens = LoadTokens(); return tokens == null ? string.Empty : ((string)tokens.Element("RememberMe") ?? string.Empty); }
        }

        /// <summary>The lna2 cookie the saved tokens belong to.</summary>
        public static string GetLna2TokenFromTokensXml
        {
            get { XElement tokens = LoadTokens(); return tokens == null ? string.Empty : ((string)tokens.Element("Lna2") ?? string.Empty); }
        }

        /// <summary>Forgets the saved tokens; with <paramref name="keepCookies"/> the cookie values stay.</summary>
        public static void RemoveTokensFromTokensXml(bool keepCookies)
        {
            XElement tokens = LoadTokens();
            if (tokens == null)
            {
                return;
            }
            SaveTokens(string.Empty, string.Empty,
                keepCookies ? (string)tokens.Element("RememberMe") : string.Empty,
                keepCookies ? (string)tokens.Element("Lna2") : string.Empty);
        }

        /// <summary>The client ID chosen by the user (ClientId.xml in the user folder), or an empty string.</summary>
        public static string RetrieveClientIdInfo()
        {
            string path = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "ClientId.xml";
            try
            {
                return File.Exists(path) ? ((string)XElement.Load(path).Element("ClientId") ?? string.Empty) : string.Empty;
            }
            catch (XmlException ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }

        /// <summary>The folder for converted PDF files, created when missing (no trailing separator).</summary>
        public static string GetTempPdfLocation()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ZalsaRen", "Pdf");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Waits for the task while the UI thread keeps processing its messages.</summary>
        public static void WaitWithPumping(Task task)
        {
            if (task == null)
            {
                return;
            }
            while (!task.IsCompleted)
            {
                Application.DoEvents();
                task.Wait(50);
            }
        }

        public static string DataContractSerialize(Type type, object data)
        {
            DataContractSerializer serializer = new DataContractSerializer(type);
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, data);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>The object read from the DataContract XML; null for empty input.</summary>
        public static object DataContractDeserializeObject(string xml, Type type)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            DataContractSerializer serializer = new DataContractSerializer(type);
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return serializer.ReadObject(stream);
            }
        }

        /// <summary>Plain spaces for non-breaking ones and the markup's character entities decoded, tags kept.</summary>
        public static string CorrectString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return text.Replace("&nbsp;", " ").Replace('\u00A0', ' ')
                .Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&#39;", "'").Replace("&amp;", "&");
        }

        /// <summary>The marked-up text made parseable as XML content: ampersands and stray angle brackets escaped, &lt;i&gt;, &lt;u&gt; and &lt;b&gt; tags kept.</summary>
        public static string ConvertToXml(string markup)
        {
            if (string.IsNullOrEmpty(markup))
            {
                return markup;
            }
            string text = Regex.Replace(markup, "&(?!(amp|lt|gt|quot|apos|#\\d+);)", "&amp;");
            text = Regex.Replace(text, "<(?!/?(i|u|b)>)", "&lt;");
            return Regex.Replace(text, "(?<!<(/?)(i|u|b))>", "&gt;");
        }

        private static string TokensPath
        {
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + TokensFileName; }
        }

        private static XElement LoadTokens()
        {
            try
            {
                return File.Exists(TokensPath) ? XElement.Load(TokensPath) : null;
            }
            catch (XmlException ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        private static string ReadSamlAttribute(string name)
        {
            string path = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoCommonUserFolderPath + SamlAuthFileName;
            try
            {
                return File.Exists(path) ? ((string)XElement.Load(path).Attribute(name) ?? string.Empty) : string.Empty;
            }
            catch (XmlException ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }

        private static Cookie FindCookie(CookieContainer container, string name)
        {
            if (container == null)
            {
                return null;
            }
            Uri uri;
            string domain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl");
            if (!Uri.TryCreate(domain, UriKind.Absolute, out uri))
            {
                return null;
            }
            return container.GetCookies(uri).Cast<Cookie>().FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
