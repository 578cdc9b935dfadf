/*
 * Serializable request for a document analysis. It carries the documents as XML or bytes or the
 * plain text, the product and its key, display options for hidden text, field codes and tracked
 * changes, client version details, tile ids to exclude, a result set, word categories and the
 * analysis language. Only members marked DataMember are serialized, so the derived dictionary is
 * computed on each read and not transferred.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class AnalysisRequest
    {
        [DataMember]
        public List<DocumentXml> DocumentsXml { get; set; }

        [DataMember]
        public string DocumentText { get; set; }

        [DataMember]
        public string ProductKey { get; set; }

        [DataMember]
        public EProductType Product { get; set; }

        [DataMember]
        public bool HiddenText { get; set; }

        [DataMember]
        public bool ShowFieldCodes { get; set; }

        [DataMember]
        public ETrackChangesView TrackChangesView { get; set; }

        [DataMember]
        public string RequestSource { get; set; }

        [DataMember]
        public string ApplicationVersion { get; set; }

        [DataMember]
        public string InternalClientVersion { get; set; }

        [DataMember]
        public List<string> ExcludedTileIds { get; set; }

        [DataMember]
        public AnalysisResultSet ResultSet { get; set; }

        [DataMember]
        public List<WordCategoryInfo> WordCategories { get; set; }

        [DataMember]
        public string AnalysisLanguage { get; set; }


        /// <summary>
        /// Built anew on every read from WordCategories and keyed by WordCategoryIndex; it is null
        /// when WordCategories is null, and ToDictionary throws if two entries share an index.
        /// </summary>
        public Dictionary<int, EAuthorityType> WordCategoryToAuthorityTypeDictionary
        {
            get { return WordCategories?.ToDictionary(x => x.WordCategoryIndex, x => x.AuthorityType); }
        }

    }
}
