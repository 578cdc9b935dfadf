/*
 * Supplies the incomplete-item markers as an IEnumerable.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems;

namespace Symenex.DocumentAnalysis.AddIn.UI.Repositories
{
    public interface IIncompleteItemsRepository
    {
        IEnumerable<IncompleteItemMarker> GetMarkers();
    }
}
