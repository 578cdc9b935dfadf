/*
 * Outcome of fetching a license token, created only through three factories so that the flag pairs
 * stay consistent. Valid is (IsValid true, IsFinal true) and carries a token and key. Invalid is
 * (false, true), and inconclusive is (false, false), meaning the fetch reached no decision. The
 * originating AccessTokenRequest is kept in every case, so later validation can check the token
 * against it.
 */
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Responses
{
    internal sealed class LicenseFetchResponse
    {
        /// <summary>
        /// Private, so only the three combinations produced below can exist.
        /// </summary>
        private LicenseFetchResponse(
            string          token,
            SecurityKey     securityKey,
            AccessTokenRequest request,
            bool            isValid,
            bool            isFinal)
        {
            this.AccessTokenRequest = request;
            this.Token = token;
            this.SecurityKey = securityKey;
            this.IsValid = isValid;
            this.IsFinal = isFinal;
        }

        public string Token { get; }

        public SecurityKey SecurityKey { get; }

        public AccessTokenRequest AccessTokenRequest { get; }

        public bool IsValid { get; }

        public bool IsFinal { get; }

        public static LicenseFetchResponse GetValidResult(
            string          token,
            SecurityKey     securityKey,
            AccessTokenRequest request)
        {
            return new LicenseFetchResponse(
                token,
                securityKey,
                request,
                true,
                true
            );
        }

        /// <summary>
        /// No token or key; IsFinal false marks that no decision was reached.
        /// </summary>
        public static LicenseFetchResponse GetInconclusiveResult(
            AccessTokenRequest request)
        {
            return new LicenseFetchResponse(
                null,
                null,
                request,
                false,
                false
            );
        }

        /// <summary>
        /// Final rejection: still no token or key, but IsFinal is true.
        /// </summary>
        public static LicenseFetchResponse GetInvalidResult(AccessTokenRequest request)
        {
            return new LicenseFetchResponse(
                null,
                null,
                request,
                false,
                true
            );
        }
    }
}
