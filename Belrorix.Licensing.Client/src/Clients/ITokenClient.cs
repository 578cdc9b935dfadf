/*
 * Lets callers set a timeout and post an access token request to a token endpoint they supply.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Clients
{
    internal interface ITokenClient
    {
        TimeSpan Timeout { get; set; }
        Task<TokenClientResponse> GetAsync(AccessTokenRequest request, string tokenEndpoint, CancellationToken cancellationToken);
    }
}
