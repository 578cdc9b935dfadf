/*
 * Defines one contract for handling a fetched license response, plus three empty sub-interfaces
 * that only distinguish implementations by type.
 */
using Belrorix.Licensing.Client.Responses;

namespace Belrorix.Licensing.Client.Persisters
{
    /// <summary>
    /// Saves a fetched license response somewhere.
    /// </summary>
    internal interface IPersister
    {
        /// <summary>
        /// Returns nothing, so callers get no result back from persisting.
        /// </summary>
        void Persist(LicenseFetchResponse response);
    }

    internal interface IStoringPersister : IPersister
    {
    }

    internal interface IDeletingPersister : IPersister
    {
    }

    internal interface IIdentityPersister : IPersister
    {
    }
}
