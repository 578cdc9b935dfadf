/*
 * Public license checks for a key and scope, offered in both async and blocking forms, plus
 * ClearDisk.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client
{
    public interface ILicenseClient
    {
        Task<LicenseClientResponse> IsLicenseValidAsync(string licenseKey, string scope, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns a combined result, from which ResponseForProduct reads one product's outcome.
        /// </summary>
        Task<ILicenseClientAggregateResponse> AreClaimsValidAsync(string licenseKey, string scope, CancellationToken cancellationToken = default(CancellationToken));
        void ClearDisk();
        LicenseClientResponse IsLicenseValid(string licenseKey, string scope);
        ILicenseClientAggregateResponse AreClaimsValid(string licenseKey, string scope);
    }
}
