using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Persisters
{
    /// <summary>
    /// Saves a fetched license response somewhere.
    /// </summary>
    internal interface IPersister
    {
        void Persist(LicenseFetchResponse response);
    }
}
