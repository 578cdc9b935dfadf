/*
 * Validator that rejects without looking at the fetch result. Every product reads invalid,
 * AccessTokenIsValid is false, and the persister is always the deleting one.
 */
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Validators
{
    internal class FailedLicenseValidator : IFailedLicenseValidator
    {
        private readonly IDeletingPersister deletingPersister;

        public FailedLicenseValidator(IDeletingPersister deletingPersister) { this.deletingPersister = deletingPersister; }

        public Task<LicenseValidatorResponse> IsValidAsync(
            LicenseFetchResponse response,
            CancellationToken              cancellationToken = default(CancellationToken)) =>
            Task.FromResult(
                new LicenseValidatorResponse(
                    false,
                    new FailingLicenseClientAggregateResponse()
                )
            );

        /// <summary>
        /// Returns the deleting persister even when isValid is true.
        /// </summary>
        public IPersister GetPersister(bool isValid) => deletingPersister;
    }
}
