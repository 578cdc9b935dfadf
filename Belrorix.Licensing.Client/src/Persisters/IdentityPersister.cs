using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Persisters
{
    /// <summary>
    /// Leaves the stored token and key as they are.
    /// </summary>
    internal class IdentityPersister : IIdentityPersister
    {
        /// <inheritdoc />
        public void Persist(LicenseFetchResponse response)
        {
        }
    }
}
