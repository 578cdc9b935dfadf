/*
 * Result of checking an access token. The token counts as valid only when the request check passed
 * and the signature status is exactly Valid; otherwise IsValid is false, while the parsed token
 * stays available.
 */
using System.IdentityModel.Tokens.Jwt;

namespace Belrorix.Licensing.Client.Responses
{
  internal class TokenValidatorResponse
  {
    public bool IsValid => RequestIsValid && SignatureValidationStatus == TokenValidationStatus.Valid;

    public bool RequestIsValid { get; }

    public JwtSecurityToken Token { get; }

    public TokenValidationStatus SignatureValidationStatus { get; }

    public TokenValidatorResponse(
      TokenValidationStatus      signatureValidationStatus,
      bool            requestIsValid,
      JwtSecurityToken token)
    {
      SignatureValidationStatus = signatureValidationStatus;
      RequestIsValid = requestIsValid;
      Token = token;
    }
  }
}
