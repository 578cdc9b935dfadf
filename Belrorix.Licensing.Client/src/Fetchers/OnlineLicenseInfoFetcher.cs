/*
 * Obtains a fresh access token from the license server. It reads the discovery document, sends the
 * request to the token endpoint named there, and pairs the returned token with the first signing
 * key advertised. A token gives a valid result, which the JWT validator checks next. No token
 * gives an invalid result, which goes to the failed-license validator. HTTP errors, invalid
 * operations and cancellations become an inconclusive result instead of an exception.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Clients;
using Belrorix.Licensing.Client.Extensions;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Validators;

namespace Belrorix.Licensing.Client.Fetchers
{
    internal class OnlineLicenseInfoFetcher : LicenseInfoFetcher
    {
        private readonly IDiscoveryClient discoClient;
        private readonly IFailedLicenseValidator failedLicenseValidator;
        private readonly IJwtLicenseValidator jwtLicenseValidator;
        private readonly ITokenClient tokenClient;

        public OnlineLicenseInfoFetcher(
            IDiscoveryClient discoClient,
            ITokenClient tokenClient,
            IJwtLicenseValidator jwtLicenseValidator,
            IFailedLicenseValidator failedLicenseValidator)
        {
            this.discoClient = discoClient;
            this.tokenClient = tokenClient;
            this.jwtLicenseValidator = jwtLicenseValidator;
            this.failedLicenseValidator = failedLicenseValidator;
        }

        protected override ILicenseValidator OnSuccess => this.jwtLicenseValidator;
        protected override ILicenseValidator OnFailure => this.failedLicenseValidator;

        /// <inheritdoc />
        public override async Task<LicenseFetchResponse> FetchResultsAsync(AccessTokenRequest request,
            CancellationToken cancellationToken = new CancellationToken())
        {
            try
            {
                DiscoveryClientResponse disco = await this.discoClient
                    .GetDiscoveryAsync(cancellationToken)
                    .ConfigureAwait(false);

                // The token endpoint comes from the discovery response, so discovery must succeed
                // before the token request is made.
                TokenClientResponse tr = await this.tokenClient
                    .GetAsync(request, disco.TokenEndpoint, cancellationToken)
                    .ConfigureAwait(false);

                string token = tr.AccessToken;

                if (!token.IsMissing())
                {
                    // First() throws InvalidOperationException when discovery lists no signing
                    // keys, and the exception filter below turns that into an inconclusive result.
                    return LicenseFetchResponse.GetValidResult(token, disco.SigningKeys.First(), request);
                }

                return LicenseFetchResponse.GetInvalidResult(request);
            }
            catch (Exception ex) when (
                                       ex is HttpRequestException
                                       || ex is InvalidOperationException
                                       || ex is TaskCanceledException
                )
            {
                // TaskCanceledException also covers HttpClient timeouts as well as cancellation
                // through the token; any exception type not listed in the filter propagates to the
                // caller.
                return LicenseFetchResponse.GetInconclusiveResult(request);
            }
        }
    }
}
