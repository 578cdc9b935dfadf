using System.Collections.Generic;
using System.Collections.ObjectModel;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>A citation found in the document, as the analysis service answered it, with where it stands.</summary>
    public interface ICitation
    {
        string Id { get; set; }
        string CaseName { get; set; }
        string CaseNameForDelivery { get; set; }
        string CiteUrl { get; set; }
        string ContentComponentId { get; set; }
        string CustomFilter { get; set; }
        string Display { get; set; }
        string DocumentId { get; set; }
        string GetCitedDocsFullText { get; set; }
        string HrefMulti { get; set; }
        bool IsSingleDoc { get; set; }
        string Link { get; set; }
        List<SignalListData> MultiSignalList { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Read-only through the interface; the implementation sets it through its own InitOffsets.
        /// </summary>
        Collection<Offset> Offsets { get; }
        int PageNumber { get; set; }
        string PinPointId { get; set; }
        string ShepardId { get; set; }
        string ShepardReportUrl { get; set; }
        string Shepardlink { get; set; }
        int Signal { get; set; }
        int Start { get; set; }
        /// <summary>
        /// Lower-case names as they stand; renaming changes any serialized name bound to them.
        /// </summary>
        string pinPageId { get; set; }
        string reportId { get; set; }
    }

    /// <summary>The citation the add-in keeps for each one the service found.</summary>
    public class CitationBE : ICitation
    {
        public string Id { get; set; }
        /// <summary>
        /// Not part of ICitation, so it can be reached only through CitationBE.
        /// </summary>
        public string Reporter { get; set; }
        public string CaseName { get; set; }
        public string CaseNameForDelivery { get; set; }
        public string CiteUrl { get; set; }
        public string ContentComponentId { get; set; }
        public string CustomFilter { get; set; }
        public string Display { get; set; }
        public string DocumentId { get; set; }
        public string GetCitedDocsFullText { get; set; }
        public string HrefMulti { get; set; }
        public bool IsSingleDoc { get; set; }
        public string Link { get; set; }
        public List<SignalListData> MultiSignalList { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Null until InitOffsets is called.
        /// </summary>
        public Collection<Offset> Offsets { get; private set; }
        public int PageNumber { get; set; }
        public string PinPointId { get; set; }
        public string ShepardId { get; set; }
        public string ShepardReportUrl { get; set; }
        public string Shepardlink { get; set; }
        public int Signal { get; set; }
        public int Start { get; set; }
        public string pinPageId { get; set; }
        public string reportId { get; set; }

        /// <summary>Starts an empty list of places.</summary>
        public void InitOffsets()
        {
            // Calling again replaces the collection and drops any offsets already added.
            Offsets = new Collection<Offset>();
        }
    }
}
