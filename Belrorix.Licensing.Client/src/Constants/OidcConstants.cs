/*
 * Field names and values for token form posts. GrantType is sent with the value License, and the
 * key itself goes under LicenseKey.
 */
namespace Belrorix.Licensing.Client.Constants
{
    internal static class OidcConstants
    {
        public const string ClientId = "client_id";
        public const string GrantType = "grant_type";
        public const string Scope = "scope";
        public const string Username = "username";
        public const string Password = "password";
        public const string RefreshToken = "refresh_token";
        public const string LicenseKey = "license_key";
        public const string License = "license";
        public const string OfflineAccess = "offline_access";
    }
}
