/*
 * Request payload for an analysis call: document content as XML parts or text, the product key,
 * display options for hidden text, field codes and tracked changes, and tile, version and
 * word-category data. Beyond IAnalysisRequest it adds product type, excluded tile ids, result set
 * and analysis language, which the interface does not expose.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request
{
    public class AnalysisRequest : IAnalysisRequest
    {
        public List<DocumentXml> DocumentsXml { get; set; }
        public string DocumentText { get; set; }
        public string ProductKey { get; set; }
        public EProductType Product { get; set; }
        public bool HiddenText { get; set; }
        public bool ShowFieldCodes { get; set; }
        public ETrackChangesView TrackChangesView { get; set; }
        public List<TileIconInfo> Tiles { get; set; }
        public string ApplicationVersion { get; set; }
        public string InternalClientVersion { get; set; }
        public List<string> ExcludedTileIds { get; set; }
        public AnalysisResultSet ResultSet { get; set; }
        public List<WordCategoryInfo> WordCategories { get; set; }
        public string AnalysisLanguage { get; set; }
    }
}
