/*
 * Contract for the common request fields: document XML parts and text, product key, hidden-text,
 * field-code and tracked-change display settings, tiles, application and client versions, and word
 * categories. DocumentsXml uses the concrete DocumentXml list type.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request
{
    public interface IAnalysisRequest
    {
        List<DocumentXml> DocumentsXml { get; set; }
        string DocumentText { get; set; }
        string ProductKey { get; set; }
        bool HiddenText { get; set; }
        bool ShowFieldCodes { get; set; }
        ETrackChangesView TrackChangesView { get; set; }

        List<TileIconInfo> Tiles { get; set; }

        string ApplicationVersion { get; set; }

        string InternalClientVersion { get; set; }

        List<WordCategoryInfo> WordCategories { get; set; }
    }
}
