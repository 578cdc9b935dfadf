/*
 * Checks a JWT access token's signature, issuer, audience and lifetime against one issuer and its
 * keys, then checks that the token's client_id, subject and scope claims match the request. A
 * validation failure is reported as a status rather than thrown. The claim check runs in every
 * case, on whatever token validation produced, and both results are returned together in a
 * TokenValidatorResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrorix.Licensing.Client.Constants;
using Belrorix.Licensing.Client.Extensions;
using Belrorix.Licensing.Client.Responses;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;

namespace Belrorix.Licensing.Client.Validators
{
	internal class TokenValidator : ITokenValidator
	{
		private readonly TokenValidationParameters validationParameters;

		public TokenValidator(string issuer, IEnumerable<SecurityKey> signingKeys)
		{
			this.validationParameters = new TokenValidationParameters
			{
				ValidIssuer = issuer,
				IssuerSigningKeys = signingKeys,
				ValidAudiences = new[]{LicensingConstants.AudienceUrl(issuer)}
			};
		}

		public TokenValidator(string issuer, SecurityKey signingKey)
			: this(issuer, new[] { signingKey })
		{
		}

		public TokenValidatorResponse ValidateAccessToken(string accessToken, AccessTokenRequest request)
		{
			TokenValidationStatus valStatus =
				this.ValidateToken(accessToken, out SecurityToken securityToken);

			// securityToken is only assigned when validation succeeds, so after any failure it is
			// null and the claim check returns false.
			bool claimIsValid = ValidateRequestAgainstToken(request, securityToken as JwtSecurityToken);
			var jst = securityToken as JwtSecurityToken;
			return new TokenValidatorResponse(valStatus, claimIsValid, jst);
		}

		private static bool ValidateRequestAgainstToken(AccessTokenRequest request, JwtSecurityToken token)
		{
			string tokenClientId =
				token?.Claims?.FirstOrDefault(x => x.Type == "client_id")?.Value;

			// Where/Select is lazy, so the claims are enumerated again for each requested scope in
			// the Contains check below.
			IEnumerable<string> tokenScopes =
				token?.Claims?.Where(x => x.Type == "scope")
					.Select(x => x.Value);

			if (tokenScopes == null)
			{
				return false;
			}

			// The request must carry a client id, username and scopes; for license-key requests
			// the username is the license key itself.
			if (request?.ClientId == null)
			{
				return false;
			}

			if (request?.Username == null)
			{
				return false;
			}

			if (request?.Scopes == null)
			{
				return false;
			}

			// Every requested scope must appear among the token's scope claims, and extra token
			// scopes are allowed. For example, request {read} against token {read, write} matches,
			// while request {read, admin} does not.
			bool scopesMatch =
				request.Scopes
					.All(x => tokenScopes.Contains(x));


			// Client id and subject are compared with ordinal string equality, so a difference in
			// case fails the match.
			if (request.ClientId == tokenClientId && request.Username == token?.Subject)
			{
				return scopesMatch;
			}

			return false;
		}

		private TokenValidationStatus ValidateToken(string accessToken, out SecurityToken securityToken)
		{
			var handler = new JwtSecurityTokenHandler();
			securityToken = null;

			try
			{
				handler.ValidateToken(accessToken, this.validationParameters, out securityToken);
				return TokenValidationStatus.Valid;
			}
			catch (SecurityTokenInvalidIssuerException)
			{
				return TokenValidationStatus.InvalidIssuer;
			}
			catch (SecurityTokenInvalidAudienceException)
			{
				return TokenValidationStatus.InvalidAudience;
			}
			catch (SecurityTokenInvalidLifetimeException)
			{
				return TokenValidationStatus.InvalidLifetime;
			}
			catch (SecurityTokenInvalidSignatureException)
			{
				return TokenValidationStatus.InvalidSignature;
			}
			catch (SecurityTokenExpiredException)
			{
				return TokenValidationStatus.InvalidExpired;
			}
			catch (Exception)
			{
				// Any other failure, such as a malformed token string, maps to the generic Invalid
				// status.
				return TokenValidationStatus.Invalid;
			}
		}
	}
}
