/*
 * Lets callers set a request timeout and then fetch, asynchronously, the token endpoint and
 * signing keys.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Responses;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Clients
{
    internal interface IDiscoveryClient
    {
        TimeSpan Timeout { get; set; }

        Task<DiscoveryClientResponse> GetDiscoveryAsync(CancellationToken cancellationToken);
    }
}
