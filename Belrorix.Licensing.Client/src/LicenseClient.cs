using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Configuration;
using Belrorix.Licensing.Client.Constants;
using Belrorix.Licensing.Client.Fetchers;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Validators;

namespace Belrorix.Licensing.Client
{
    /// <summary>
    /// Entry point. Validates a license key through the cascading fetchers and validators, and
    /// caches results under the storage directory.
    /// </summary>
    public class LicenseClient : ILicenseClient
    {
        private readonly string clientId;
        private readonly TypeContainer container;

        /// <summary>
        /// Instantiate a client to work against the cache of a HTTP client. Uses the default
        /// authority URL.
        /// </summary>
        /// <param name="clientId">Your application's client ID.</param>
        /// <param name="storageDirectory">The file directory in which to cache tokens and user information.</param>
        public LicenseClient(string clientId, string storageDirectory)
            : this(clientId, storageDirectory, LicensingConstants.DefaultAuthority)
        {
        }

        /// <summary>
        /// Instantiate a client to work against the cache of a HTTP client.
        /// </summary>
        /// <param name="clientId">Your application's client ID.</param>
        /// <param name="storageDirectory">The file directory in which to cache tokens and user information.</param>
        /// <param name="authority">The Belrorix License Server instance URI.</param>
        public LicenseClient(string clientId, string storageDirectory, string authority)
            : this(clientId, storageDirectory, authority, new HttpClientHandler())
        {
        }

        /// <summary>
        /// Instantiate a client to work against the cache of a HTTP client.
        /// </summary>
        /// <param name="clientId">Your application's client ID.</param>
        /// <param name="storageDirectory">The file directory in which to cache tokens and user information.</param>
        /// <param name="authority">The Belrorix License Server instance URI.</param>
        /// <param name="httpMessageHandler">The HTTP message handler.</param>
        public LicenseClient(string clientId, string storageDirectory, string authority,
            HttpMessageHandler httpMessageHandler)
        {
            this.clientId = clientId;
            container = new TypeContainer();
            // A null handler is replaced with a default one, so the container always holds a
            // usable handler.
            container.Configure(storageDirectory, authority, httpMessageHandler ?? new HttpClientHandler());
        }

        /// <inheritdoc />
        public async Task<LicenseClientResponse> IsLicenseValidAsync(string licenseKey, string scope,
            CancellationToken cancellationToken = new CancellationToken())
        {
            // Only the validity flag is passed on; the claim details are available through
            // AreClaimsValidAsync.
            return new LicenseClientResponse((await GetResponseAsync(licenseKey, cancellationToken, scope)
                .ConfigureAwait(false)).AccessTokenIsValid);
        }

        /// <inheritdoc />
        public async Task<ILicenseClientAggregateResponse> AreClaimsValidAsync(string licenseKey, string scope,
            CancellationToken cancellationToken = new CancellationToken())
        {
            return (await GetResponseAsync(licenseKey, cancellationToken, scope)
                .ConfigureAwait(false)).ClaimResponse;
        }

        /// <inheritdoc />
        public void ClearDisk()
        {
            // DeletingPersister ignores its argument, so null is fine here.
            var persister = container.Resolve<IDeletingPersister>();
            persister.Persist(null);
        }

        /// <summary>
        /// The order matters. The validator depends on the fetch response, and the persister
        /// depends on the validator's verdict, so each step needs the one before it.
        /// </summary>
        private async Task<LicenseValidatorResponse> GetResponseAsync(string licenseKey,
            CancellationToken cancellationToken,
            params string[] scopes)
        {
            // The single scope arrives through params, so Scopes gets exactly one entry. A null or
            // whitespace scope throws ArgumentException here.
            var request = new AccessTokenRequest(clientId, licenseKey, scopes);
            // Resolved by concrete type because the cascading fetcher holds per-call state in its
            // chosen validator.
            CascadingLicenseInfoFetcher fetcher = container.Resolve<CascadingLicenseInfoFetcher>();
            LicenseFetchResponse fetcherResponse = await fetcher
                .FetchResultsAsync(request, cancellationToken)
                .ConfigureAwait(false);
            // The cascading fetcher returns the validator chosen by the last fetcher it consulted.
            ILicenseValidator validator = fetcher.GetValidator(fetcherResponse);
            LicenseValidatorResponse validatorResponse = await validator
                .IsValidAsync(fetcherResponse, cancellationToken)
                .ConfigureAwait(false);

            // Valid results are stored and invalid ones may clear the cache, depending on the
            // persister the validator returns. This runs even if cancellation was requested during
            // validation.
            validator
                .GetPersister(validatorResponse.AccessTokenIsValid)
                .Persist(fetcherResponse);

            // Cancellation is reported only after persistence, so a cancelled call can still have
            // updated the cache.
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }

            return validatorResponse;
        }

        /// <summary>
        /// Validate a license against the license.
        /// Retrieves the latest data from disk unless unavailable,
        /// in which case an HTTP request will be made.
        /// <para>This method will break if you derive from the client and use a custom validator.</para>
        /// </summary>
        /// <param name="licenseKey">The license key used to get license.</param>
        /// <param name="scope">The license scope.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="onCompletion">Action to perform on completion.</param>
        /// <returns>void</returns>
        public async Task IsLicenseValidAsync(string licenseKey, string scope, Action<LicenseClientResponse> onCompletion,
            CancellationToken cancellationToken = new CancellationToken())
        {
            var response = await IsLicenseValidAsync(licenseKey, scope, cancellationToken)
                .ConfigureAwait(false);
            // Not called if validation throws.
            onCompletion(response);
        }

        /// <summary>
        /// Validate a license against the license.
        /// Retrieves the latest data from disk unless unavailable,
        /// in which case an HTTP request will be made.
        /// <para>This method will break if you derive from the client and use a custom validator.</para>
        /// </summary>
        /// <param name="licenseKey">The license key used to get license.</param>
        /// <param name="scope">The license scope.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="onCompletion">Function to perform on completion.</param>
        /// <returns><typeparamref name="T" />; the return value of the completion function.</returns>
        public async Task<T> IsLicenseValidAsync<T>(string licenseKey, string scope, Func<LicenseClientResponse, T> onCompletion,
            CancellationToken cancellationToken = new CancellationToken())
        {
            var response = await IsLicenseValidAsync(licenseKey, scope, cancellationToken)
                .ConfigureAwait(false);
            return onCompletion(response);
        }

        /// <summary>
        /// Validate a license against the license. Retrieves the latest data from disk unless unavailable,
        /// in which case an HTTP request will be made.
        /// </summary>
        /// <param name="licenseKey">The license key used to get license.</param>
        /// <param name="scope">The license scope.</param>
        /// <returns>A <see cref="LicenseClientResponse"/> to determine validity.</returns>
        public LicenseClientResponse IsLicenseValid(string licenseKey, string scope)
        {
            // Blocks until done. ConfigureAwait(false) inside the async path lets the continuation
            // run without the caller's synchronization context.
            return IsLicenseValidAsync(licenseKey, scope).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Performs <see cref="IsLicenseValid"/> and returns a second value to process if validation succeeded.
        /// </summary>
        /// <param name="licenseKey">The license key used to get license.</param>
        /// <param name="scope">The license scope.</param>
        /// <returns>A <see cref="LicenseClientResponse"/> to determine validity.</returns>
        public ILicenseClientAggregateResponse AreClaimsValid(string licenseKey, string scope)
        {
            return AreClaimsValidAsync(licenseKey, scope).ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }
}
