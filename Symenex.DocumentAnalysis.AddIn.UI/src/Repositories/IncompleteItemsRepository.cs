/*
 * Loads the incomplete-item markers by deserializing an XML list of IncompleteItemMarker from a
 * file resolved through PathHelper, reading it again on each call.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems;

namespace Symenex.DocumentAnalysis.AddIn.UI.Repositories
{
    public class IncompleteItemsRepository : IIncompleteItemsRepository
    {
        public IEnumerable<IncompleteItemMarker> GetMarkers()
        {
            var serializer = new XmlSerializer(typeof(List<IncompleteItemMarker>));
            using (var sr = new StreamReader(PathHelper.ResolveFilePath(@"IncompleteItemMarkersXml.txt")))
            {
                // A missing file or malformed XML throws to the caller.
                return (List<IncompleteItemMarker>)serializer.Deserialize(sr);
            }
        }
    }
}
