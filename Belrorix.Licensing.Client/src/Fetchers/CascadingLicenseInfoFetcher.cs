/*
 * Tries each supplied fetcher in order and returns the first response marked final, recording the
 * validator picked by each fetcher that runs. OnSuccess and OnFailure both return that recorded
 * validator, so GetValidator called after FetchResultsAsync gives the validator of the last
 * fetcher that ran. Before any fetch, or with an empty fetcher list, it is the failed-license
 * validator. The recorded validator is instance state, so GetValidator must follow
 * FetchResultsAsync on the same instance.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Validators;

namespace Belrorix.Licensing.Client.Fetchers
{
    internal class CascadingLicenseInfoFetcher : LicenseInfoFetcher
    {
        private readonly IEnumerable<LicenseInfoFetcher> fetchers;
        private ILicenseValidator validator;

        public CascadingLicenseInfoFetcher(IEnumerable<LicenseInfoFetcher> fetchers,
            IFailedLicenseValidator failedLicenseValidator)
        {
            this.fetchers = fetchers;
            this.validator = failedLicenseValidator;
        }

        protected override ILicenseValidator OnSuccess => this.validator;
        protected override ILicenseValidator OnFailure => this.OnSuccess;

        /// <inheritdoc />
        public override async Task<LicenseFetchResponse> FetchResultsAsync(AccessTokenRequest request, CancellationToken cancellationToken = new CancellationToken())
        {
            foreach (var fetcher in fetchers)
            {
                LicenseFetchResponse r = await fetcher.FetchResultsAsync(request, cancellationToken).ConfigureAwait(false);
                // Recorded before the IsFinal check, so a non-final response still leaves its
                // fetcher's validator in place; if no fetcher is final, the last fetcher's
                // validator remains while the returned result is invalid.
                this.validator = fetcher.GetValidator(r);
                if (r.IsFinal)
                {
                    return r;
                }
            }

            // Reached when no fetcher produced a final response, including when the list is empty.
            return LicenseFetchResponse.GetInvalidResult(request);
        }
    }
}
