/*
 * Holds the default and staging authority URIs and derives two URLs from an authority: the
 * discovery document address and the audience that TokenValidator expects in tokens.
 */
using Belrorix.Licensing.Client.Extensions;

namespace Belrorix.Licensing.Client.Constants
{
    internal static class LicensingConstants
    {
        public const string DefaultAuthority = "https://license-server.example";
        public const string StagingAuthority = "https://license-server-staging.example";
        private const string DiscoverPath = ".well-known/openid-configuration";
        private const string IssuerPath = "resources";

        public static string DiscoverUrl(string authority) => authority.WithTrailingSlash() + DiscoverPath;
        /// <summary>
        /// TokenValidator calls this with the issuer, so the accepted audience is always the issuer
        /// followed by the resources path.
        /// </summary>
        public static string AudienceUrl(string authority) => authority.WithTrailingSlash() + IssuerPath;

        public static class StatusCodes
        {
            public const string Valid = "val";
            public const string NotReturnedFromServer = "unav";
        }
    }
}
