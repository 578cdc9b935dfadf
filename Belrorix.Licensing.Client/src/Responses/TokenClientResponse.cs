/*
 * Parses a JSON token endpoint reply into the standard OAuth 2.0 fields, leaving a field null when
 * its key is absent. A success reply therefore fills AccessToken and its neighbours, while an
 * error reply fills Error and ErrorDescription.
 */
using System;
using Belrorix.Licensing.Client.Extensions;
using Newtonsoft.Json.Linq;

namespace Belrorix.Licensing.Client.Responses
{
    public class TokenClientResponse
    {
        private const string AccessTokenKey = "access_token";
        private const string ExpiresInKey = "expires_in";
        private const string TokenTypeKey = "token_type";
        private const string RefreshTokenKey = "refresh_token";
        private const string ErrorKey = "error";
        private const string ErrorDescriptionKey = "error_description";

        public string AccessToken { get; }

        public int? ExpiresIn { get; }

        public string TokenType { get; }

        public string RefreshToken { get; }

        public string Error { get; }

        public string ErrorDescription { get; }

        public TokenClientResponse(string content)
        {
            // Both null and empty content throw ArgumentNullException. Text that is not a JSON
            // object makes JObject.Parse throw.
            if (content.IsMissing())
            {
                throw new ArgumentNullException(nameof(content));
            }

            var json = JObject.Parse(content);
            this.AccessToken = json.GetString(TokenClientResponse.AccessTokenKey);
            // Null when expires_in is missing or is not a whole number.
            this.ExpiresIn = json.GetInt(TokenClientResponse.ExpiresInKey);
            this.TokenType = json.GetString(TokenClientResponse.TokenTypeKey);
            this.RefreshToken = json.GetString(TokenClientResponse.RefreshTokenKey);
            this.Error = json.GetString(TokenClientResponse.ErrorKey);
            this.ErrorDescription = json.GetString(TokenClientResponse.ErrorDescriptionKey);
        }
    }
}
