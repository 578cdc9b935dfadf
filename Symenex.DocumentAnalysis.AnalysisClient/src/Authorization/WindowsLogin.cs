/*
 * Login variant for Windows integrated authentication: it holds no state, reports itself as always
 * logged in, and hands out handlers that send the current Windows user's default credentials.
 */
using System.Net;
using System.Net.Http;

namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    internal class WindowsLogin : IUserLogin
    {
        public string UserName => System.Environment.UserDomainName + "\\" + System.Environment.UserName;
        public bool IsLoggedIn => true;

        public HttpMessageHandler GetAuthorization()
        {
            var handler = new HttpClientHandler
            {
                UseDefaultCredentials = true,
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };

            return handler;
        }

        public void LogIn(string user, string password, bool rememberMe = false)
        {
        }

        public void LogOut()
        {
        }
    }
}
