/*
 * Clears the cached token and signing key and ignores the response it is given, which is why
 * LicenseClient.ClearDisk can pass null. A storage directory that does not exist counts as already
 * cleared.
 */
using System.IO;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Stores;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Persisters
{
    internal class DeletingPersister : IDeletingPersister
    {
        private readonly IStore<SecurityKey> keyStore;
        private readonly IStore<StoreToken> tokenStore;

        public DeletingPersister(IStore<StoreToken> tokenStore, IStore<SecurityKey> keyStore)
        {
            this.tokenStore = tokenStore;
            this.keyStore = keyStore;
        }

        /// <inheritdoc />
        public void Persist(LicenseFetchResponse response)
        {
            try
            {
                // Token deletion comes first; if it throws DirectoryNotFoundException, the key
                // deletion is skipped.
                tokenStore.Delete();
                keyStore.Delete();
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }
        }
    }
}
