/*
 * Common surface of the login variants: current user, logged-in state, an HTTP handler carrying
 * credentials, and log-in and log-out.
 */
using System.Net.Http;

namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    public interface IUserLogin
    {
        string UserName { get; }
        bool IsLoggedIn { get; }

        HttpMessageHandler GetAuthorization();

        void LogIn(string user, string password, bool rememberMe = false);

        void LogOut();
    }
}
