/*
 * Runs its validators in order until one reports a valid access token, and remembers the last
 * validator run so that GetPersister delegates to it. Until IsValidAsync runs, the first validator
 * supplies the persister. If no validator succeeds, the result is invalid and the final
 * validator's persister is used. Callers must run IsValidAsync before GetPersister on the same
 * instance, as LicenseClient does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Validators
{
    internal class CascadingValidator : ILicenseValidator
    {
        private readonly IEnumerable<ILicenseValidator> validators;
        private System.Func<bool, IPersister> getPersister;

        public CascadingValidator(params ILicenseValidator[] validators)
        {
            if (validators == null || validators.Length == 0)
            {
                throw new System.ArgumentException("Validators must not be null or empty");
            }

            this.validators = validators;
            getPersister = validators.First().GetPersister;
        }

        /// <inheritdoc />
        public async Task<LicenseValidatorResponse> IsValidAsync(LicenseFetchResponse response,
            CancellationToken cancellationToken)
        {
            foreach (ILicenseValidator validator in this.validators)
            {
                LicenseValidatorResponse result = await validator
                    .IsValidAsync(response, cancellationToken)
                    .ConfigureAwait(false);
                // Set before the validity check so that a failing validator still becomes the
                // persister source. With server then JWT validators, a failed server check
                // followed by a passing JWT check leaves the JWT validator's persister in place.
                getPersister = validator.GetPersister;
                if (result.AccessTokenIsValid)
                {
                    return result;
                }
            }

            return new LicenseValidatorResponse(false);
        }

        /// <inheritdoc />
        public IPersister GetPersister(bool isValid)
        {
            return getPersister(isValid);
        }
    }
}
