/*
 * Validators check a fetched license response asynchronously and choose a persister based on the
 * validity result. The server, JWT and failed variants add no members, except that the server
 * variant exposes a Timeout.
 */
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Validators
{
    internal interface ILicenseValidator
    {
        Task<LicenseValidatorResponse> IsValidAsync(LicenseFetchResponse response, CancellationToken cancellationToken);

        IPersister GetPersister(bool isValid);
    }

    internal interface IServerLicenseValidator : ILicenseValidator
    {
        System.TimeSpan Timeout { get; set; }
    }

    internal interface IJwtLicenseValidator : ILicenseValidator
    {
    }

    internal interface IFailedLicenseValidator : ILicenseValidator
    {
    }
}
