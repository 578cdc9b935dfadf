/*
 * Immutable bundle of client id, username, password and scopes that the fetchers send for a token
 * and that TokenValidator compares against the token's claims. The license-key constructors pass
 * the key as both username and password. The string-based constructors wrap their scopes in a
 * Scopes instance, which throws ArgumentException when no scope is given or a scope is empty or
 * contains whitespace.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Belrorix.Licensing.Client
{
    internal class AccessTokenRequest
    {
        public AccessTokenRequest([NotNull] string clientId, [NotNull] string username, string password, [NotNull] Scopes scopes)
        {
            ClientId = clientId;
            Username = username;
            Password = password;
            Scopes = scopes;
        }

        public AccessTokenRequest([NotNull] string clientId, string username, string password, [NotNull] string scope)
            : this(clientId, username, password, new Scopes(scope))
        {
        }

        public AccessTokenRequest([NotNull] string clientId, [NotNull] string licenseKey, [NotNull] string scope)
            : this(clientId, licenseKey, licenseKey, scope)
        {
        }

        /// <summary>
        /// ToArray turns the sequence into the params array that Scopes expects, so an empty
        /// sequence reaches Scopes and throws there.
        /// </summary>
        public AccessTokenRequest([NotNull] string clientId, [NotNull] string licenseKey, [ItemNotNull] [NotNull] IEnumerable<string> scopes)
            : this(clientId, licenseKey, licenseKey, new Scopes(scopes.ToArray()))
        {
        }

        [NotNull]
        public string ClientId { get; }
        [NotNull]
        public string Username { get; }
        public string Password { get; }
        [NotNull]
        public Scopes Scopes { get; }
    }
}
