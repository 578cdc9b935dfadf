/*
 * Describes a legislation title record whose serialized root is named
 * CitationMetadataRequestRecord rather than after the class. Setting NormalizedTitle also rebuilds
 * NormalizedTitleArray, the title as character codes, so the two stay in step whether set in code
 * or during deserialization. Properties from Schedule onward carry no DataMember, so they are not
 * serialized and come back null or false after a round trip.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;


namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "CitationMetadataRequestRecord", Namespace = "")]
    public class LegislationTitleMetadataResponse
    {
        private string _normalizedTitle;
        [DataMember(Name = "UniqueLegislationID", Order = 1)]
        public string UniqueLegislationID { get; set; }
        [DataMember(Name = "Anchor", Order = 2)]
        public string Anchor { get; set; }
        [DataMember(Name = "Jurisdiction", Order = 3)]
        public string Jurisdiction { get; set; }
        [DataMember(Name = "Title", Order = 4)]
        public string Title { get; set; }
        [DataMember(Name = "NormalizedTitle", Order = 5)]
        public string NormalizedTitle
        {
            get
            {
                return _normalizedTitle;
            }
            // Recomputes the array on every set; assigning NormalizedTitleArray directly does not
            // update this string.
            set
            {
                _normalizedTitle = value;
                NormalizedTitleArray = ToIntArray(value);
            }
        }
        [DataMember(Name = "PGuid", Order = 6)]
        public string PGuid { get; set; }
        [DataMember(Name = "DocumentId", Order = 7)]
        public string DocumentId { get; set; }
        [DataMember(Name = "LBUSourceName", Order = 8)]
        public string LBUSourceName { get; set; }
        public int[] NormalizedTitleArray { get; set; }


        /// <summary>
        /// Maps each UTF-16 char to its code and treats null as empty: "Act" gives [65, 99, 116],
        /// null gives an empty array, and a surrogate pair yields two entries.
        /// </summary>
        private static int[] ToIntArray(string input)
        {
            return (input ?? String.Empty).ToCharArray().Select(x => (int)x).ToArray();
        }
        public string Schedule { get; set; }
        public string Part { get; set; }
        public string Section { get; set; }
        public bool FirstDocument { get; set; }
        public string AbbreviatedTitle { get; set; }
        public string SecondTitle { get; set; }
        public string FullFirstTitle { get; set; }
        public string Rule { get; set; }
        public string Regulation { get; set; }
        public string LegActCitation { get; set; }
    }
}
