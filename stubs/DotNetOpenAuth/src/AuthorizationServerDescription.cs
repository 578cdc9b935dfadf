// A stand-in for DotNetOpenAuth's AuthorizationServerDescription: the endpoints of an OAuth2 server.
using System;

namespace DotNetOpenAuth.OAuth2
{
    public class AuthorizationServerDescription
    {
        public Uri AuthorizationEndpoint { get; set; }
        public Uri TokenEndpoint { get; set; }
    }
}
