/*
 * Checks an access token string together with its AccessTokenRequest and returns a
 * TokenValidatorResponse.
 */
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Validators
{
    internal interface ITokenValidator
    {
        TokenValidatorResponse ValidateAccessToken(string accessToken, AccessTokenRequest request);
    }
}
