/*
 * Chooses how the client authenticates: from the authorization settings it builds either an OAuth
 * login with on-disk token storage or a Windows integrated login, returned behind IUserLogin.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IAuthorizationData _configuration;

        public AuthorizationService(IAuthorizationData configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Null settings give null. Each call builds a new object, and building an OAuthLogin
        /// already tries to renew any stored token with the server.
        /// </summary>
        public IUserLogin CreateUserLoginObject()
        {
            if (_configuration == null)
            {
                return null;
            }

            IUserLogin userLogin;

            if (_configuration.OAuth)
            {
                userLogin = new OAuthLogin(_configuration.OAuthClientId,
                    _configuration.OAuthClientSecret,
                    _configuration.OAuthServerBaseAddress,
                    new LocalTokenManagement(_configuration.StorageDirectory));
            }
            else
            {
                userLogin = new WindowsLogin();
            }

            return userLogin;
        }
    }
}
