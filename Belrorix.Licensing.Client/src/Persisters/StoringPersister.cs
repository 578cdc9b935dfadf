/*
 * Writes a fetch response's token and signing key to their stores so that
 * OfflineLicenseInfoFetcher can return them later. A missing storage directory silently skips
 * saving. If the token write fails that way, the key is not written either.
 */
using System.IO;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Stores;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Persisters
{
    internal class StoringPersister : IStoringPersister
    {
        private readonly IStore<SecurityKey> keyStore;
        private readonly IStore<StoreToken> tokenStore;

        public StoringPersister(IStore<StoreToken> tokenStore, IStore<SecurityKey> keyStore)
        {
            this.tokenStore = tokenStore;
            this.keyStore = keyStore;
        }

        /// <inheritdoc />
        public void Persist(LicenseFetchResponse response)
        {
            try
            {
                // Only the access token is kept; the second StoreToken field is stored as an empty
                // string. The response must not be null here, unlike with DeletingPersister.
                tokenStore.Put(new StoreToken(response.Token, string.Empty));
                keyStore.Put(response.SecurityKey);
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }
        }
    }
}
