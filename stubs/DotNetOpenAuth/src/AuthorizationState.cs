// A stand-in for DotNetOpenAuth's IAuthorizationState / AuthorizationState: the tokens a token endpoint granted.
using System;

namespace DotNetOpenAuth.OAuth2
{
    public interface IAuthorizationState
    {
        string AccessToken { get; }
        string RefreshToken { get; }
        DateTime? AccessTokenExpirationUtc { get; }
    }

    public class AuthorizationState : IAuthorizationState
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenExpirationUtc { get; set; }
    }
}
