using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Constants;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client
{
    /// <summary>
    /// Runs the real license check for its side effects, then reports success whatever the outcome.
    /// </summary>
    public class AlwaysValidLicenseClient : ILicenseClient
    {
        private readonly LicenseClient client;

        /// <summary>
        /// Instantiate a client to work against the cache of a HTTP client. Uses the default
        /// authority URL.
        /// </summary>
        /// <param name="clientId">Your application's client ID.</param>
        /// <param name="storageDirectory">The file directory in which to cache tokens and user information.</param>
        public AlwaysValidLicenseClient(string clientId, string storageDirectory)
            : this(clientId, storageDirectory, LicensingConstants.DefaultAuthority)
        {
        }

        /// <summary>
        /// Instantiate a client to work against the cache of a HTTP client.
        /// </summary>
        /// <param name="clientId">Your application's client ID.</param>
        /// <param name="storageDirectory">The file directory in which to cache tokens and user information.</param>
        /// <param name="authority">The Belrorix License Server instance URI.</param>
        public AlwaysValidLicenseClient(string clientId, string storageDirectory, string authority)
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
        public AlwaysValidLicenseClient(string clientId,
            string storageDirectory, string authority, HttpMessageHandler httpMessageHandler)
        {
            // The wrapped client does all fetching, validating and on-disk caching, so results are
            // still persisted as with LicenseClient.
            client = new LicenseClient(clientId, storageDirectory, authority, httpMessageHandler);
        }

        /// <inheritdoc />
        public async Task<LicenseClientResponse> IsLicenseValidAsync(string licenseKey, string scope,
            CancellationToken cancellationToken = new CancellationToken())
        {
            // Any exception, including cancellation, is swallowed, and the check's result is
            // discarded.
            try
            {
                await client.IsLicenseValidAsync(licenseKey, scope, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                // ignored
            }

            // Always valid, even when the wrapped check failed or threw.
            return new LicenseClientResponse(true);
        }

        /// <inheritdoc />
        public async Task<ILicenseClientAggregateResponse> AreClaimsValidAsync(string licenseKey, string scope,
            CancellationToken cancellationToken = new CancellationToken())
        {
            try
            {
                // Same as above: failures are discarded and the pass-through response is returned
                // regardless.
                await client.AreClaimsValidAsync(licenseKey, scope, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                // ignored
            }

            return new PassThroughLicenseClientAggregateResponse();
        }

        /// <inheritdoc />
        public void ClearDisk()
        {
            // Clearing is not wrapped in a try, so errors from the stores reach the caller.
            client.ClearDisk();
        }

        /// <summary>
        /// Validate a license against the license. Retrieves the latest data from disk unless unavailable,
        /// in which case an HTTP request will be made.
        /// </summary>
        /// <param name="licenseKey">The license key used to get license.</param>
        /// <param name="scope">The license scope.</param>
        /// <returns>A <see cref="LicenseClientResponse" /> to determine validity.</returns>
        public LicenseClientResponse IsLicenseValid(string licenseKey, string scope)
        {
            // Blocks the calling thread until the check completes.
            return IsLicenseValidAsync(licenseKey, scope).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Performs <see cref="IsLicenseValid" /> and returns a second value to process if validation succeeded.
        /// </summary>
        /// <param name="licenseKey">The license key used to get license.</param>
        /// <param name="scope">The license scope.</param>
        /// <returns>A <see cref="LicenseClientResponse" /> to determine validity.</returns>
        public ILicenseClientAggregateResponse AreClaimsValid(string licenseKey, string scope)
        {
            return AreClaimsValidAsync(licenseKey, scope).ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }
}
