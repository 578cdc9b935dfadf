using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Validators;

namespace Belrorix.Licensing.Client.Fetchers
{
    /// <summary>
    /// Base for license sources. Each source supplies the validator to use depending on whether its
    /// response was valid.
    /// </summary>
    internal abstract class LicenseInfoFetcher
    {
        protected abstract ILicenseValidator OnSuccess { get; }
        protected abstract ILicenseValidator OnFailure { get; }

        /// <summary>
        /// Fetches a license response.
        /// </summary>
        /// <param name="request">The Token (client_id, username, password and scopes).</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to allow cancellation.</param>
        /// <returns>A <see cref="Task"/> representing the state of the operation;
        /// the result is a <see cref="LicenseFetchResponse"/> denoting the state of the API and Token outcomes.</returns>
        public abstract Task<LicenseFetchResponse> FetchResultsAsync(AccessTokenRequest request, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Gets a Validator based on whether the response was successful.
        /// </summary>
        /// <param name="resp">The <see cref="LicenseFetchResponse"/> that contains the API data.</param>
        /// <returns>A <see cref="ILicenseValidator"/>, to either validate or invalidate based on the response.</returns>
        public ILicenseValidator GetValidator(LicenseFetchResponse resp)
        {
            // Only IsValid decides; inconclusive and invalid responses both get OnFailure.
            if (!resp.IsValid)
            {
                return this.OnFailure;
            }

            return this.OnSuccess;
        }
    }
}
