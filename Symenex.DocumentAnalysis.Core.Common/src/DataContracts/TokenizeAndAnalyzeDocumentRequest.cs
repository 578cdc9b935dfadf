/*
 * Serializable request to tokenize and analyze documents, carrying the documents as XML or bytes,
 * document type, request source, display options, tiles, analysis preferences, requested language,
 * an ExeMap list, product key and analysis language. Here RequestSource is a typed value and the
 * word categories arrive as a ready-made dictionary.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class TokenizeAndAnalyzeDocumentRequest
    {
        [DataMember]
        public string ClientVersion { get; set; }

        [DataMember]
        public List<DocumentXml> DocumentsXml { get; set; }

        [DataMember]
        public DocumentType DocumentType { get; set; }

        [DataMember]
        public RequestSource RequestSource { get; set; }

        [DataMember]
        public bool HiddenText { get; set; }

        [DataMember]
        public bool ShowFieldCodes { get; set; }

        [DataMember]
        public ETrackChangesView TrackChangesView { get; set; }

        [DataMember]
        public List<MicroEngineTile> Tiles { get; set; }

        [DataMember]
        public RequestSettings AnalysisPreferences { get; set; }

        [DataMember]
        public string LanguageRequested { get; set; }

        [DataMember]
        public List<string> ExeMap { get; set; }

        [DataMember]
        public string ProductKey { get; set; }
        /// <summary>
        /// Same shape as AnalysisRequest.WordCategoryToAuthorityTypeDictionary, but stored and
        /// serialized directly instead of derived.
        /// </summary>
        [DataMember]
        public Dictionary<int, EAuthorityType> WordCategoryToAuthorityType { get; set; }

        [DataMember]
        public string AnalysisLanguage { get; set; }
    }
}
