/*
 * Immutable result holding a token endpoint and the signing keys usable to check token signatures.
 * Both values are stored as given, without checks.
 */
using System.Collections.Generic;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Responses
{
  internal class DiscoveryClientResponse
  {
    public string TokenEndpoint { get; }

    public IEnumerable<SecurityKey> SigningKeys { get; }

    public DiscoveryClientResponse(
      string tokenEndpoint,
      IEnumerable<SecurityKey> signingKeys)
    {
      TokenEndpoint = tokenEndpoint;
      SigningKeys = signingKeys;
    }
  }
}
