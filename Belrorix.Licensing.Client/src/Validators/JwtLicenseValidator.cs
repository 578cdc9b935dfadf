/*
 * Checks a fetched token against the configured authority and the key that came with the fetch,
 * then turns each product claim into a per-product answer. The whole check is synchronous and
 * wrapped in a completed task, so the cancellation token is not consulted. Valid results go to the
 * storing persister and all others to the deleting one.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Configuration;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Validators
{
    internal class JwtLicenseValidator : IJwtLicenseValidator
    {
        private readonly string authority;
        private readonly IDeletingPersister deletingPersister;
        private readonly IStoringPersister storingPersister;

        public JwtLicenseValidator(
            ConfigurationInformation info,
            IStoringPersister storingPersister,
            IDeletingPersister deletingPersister)
        {
            this.storingPersister  = storingPersister;
            this.deletingPersister = deletingPersister;
            this.authority         = info.Authority;
        }

        public Task<LicenseValidatorResponse> IsValidAsync(
            LicenseFetchResponse response,
            CancellationToken              cancellationToken = default(CancellationToken))
        {
            var validator = new TokenValidator(this.authority, response.SecurityKey);

            var tokenValidatorResponse = validator.ValidateAccessToken(
                response.Token,
                response.AccessTokenRequest
            );

            // Null when the validator returns no token, which leads to an empty claim list and
            // every product reading invalid. The query is lazy, so claim parsing, and any format
            // error, happens inside the LicenseValidatorResponse constructor. Claims are read
            // whenever a token is present, even if IsValid is false, so callers must also check
            // AccessTokenIsValid.
            var claims = tokenValidatorResponse
                .Token?.Claims.Where(x => x.Type == "product")
                .Select(
                    x => new ProductClaim(
                        x.Value,
                        tokenValidatorResponse.Token.ValidFrom
                    )
                );

            var validatorResponse =
                new LicenseValidatorResponse(
                    tokenValidatorResponse.IsValid,
                    claims
                );

            return Task.FromResult(validatorResponse);
        }

        public IPersister GetPersister(bool isValid) =>
            isValid ? (IPersister)this.storingPersister : this.deletingPersister;
    }
}
