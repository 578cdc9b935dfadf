/*
 * Builds a fetch response from the cached access token and signing key instead of contacting the
 * server. When both stores return a value the response is valid, and a missing token, missing key
 * or missing storage directory gives an invalid result. A valid cached response is checked by a
 * CascadingValidator that tries the server validator first and then the JWT validator. An invalid
 * one goes to the server validator alone.
 */
using System.IO;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Stores;
using Belrorix.Licensing.Client.Validators;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Fetchers
{
	internal class OfflineLicenseInfoFetcher : LicenseInfoFetcher
	{
		private readonly IStore<SecurityKey> keyStore;
		private readonly IJwtLicenseValidator jwtLicenseValidator;
		private readonly IServerLicenseValidator serverLicenseValidator;
		private readonly IStore<StoreToken> tokenStore;

		public OfflineLicenseInfoFetcher(
			IStore<StoreToken> tokenStore,
			IStore<SecurityKey> keyStore,
			IJwtLicenseValidator jwtLicenseValidator,
			IServerLicenseValidator serverLicenseValidator)
		{
			this.tokenStore = tokenStore;
			this.keyStore = keyStore;
			this.jwtLicenseValidator = jwtLicenseValidator;
			this.serverLicenseValidator = serverLicenseValidator;
		}

		/// <summary>
		/// A new CascadingValidator is built on every read, so its persister choice starts from the
		/// server validator each time GetValidator is called.
		/// </summary>
		protected override ILicenseValidator OnSuccess =>
			new CascadingValidator(this.serverLicenseValidator, this.jwtLicenseValidator);
		
		protected override ILicenseValidator OnFailure => this.serverLicenseValidator;

		/// <inheritdoc />
		public override Task<LicenseFetchResponse> FetchResultsAsync(AccessTokenRequest request, CancellationToken cancellationToken = new CancellationToken())
		{
			try
			{
				// The null-conditional covers a store that has no token; only the AccessToken
				// field of the stored value is used.
				string accessToken = this.tokenStore.Get()?.AccessToken;
				SecurityKey key = this.keyStore.Get();
				if (accessToken != null && key != null)
				{
					return Task.FromResult(LicenseFetchResponse.GetValidResult(accessToken, key, request));
				}
			}
			catch (DirectoryNotFoundException)
			{
				// A storage directory that does not exist is treated like an empty cache; other
				// exceptions from the stores propagate to the caller.
				return Task.FromResult(LicenseFetchResponse.GetInvalidResult(request));
			}

			return Task.FromResult(LicenseFetchResponse.GetInvalidResult(request));
		}
	}
}
