using System;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
namespace Minerex.AbstractDocLibrary
{
    /// <summary>
    /// Opinion about a cite's reference; it is not a DataMember on DocToolsCite, so it is not
    /// serialized.
    /// </summary>
    [DataContract]
    public enum KernelOpinion
    {
        [System.Runtime.Serialization.EnumMember]
        unknown,
        [System.Runtime.Serialization.EnumMember]
        correct,
        [System.Runtime.Serialization.EnumMember]
        correctable,
        [System.Runtime.Serialization.EnumMember]
        ambiguous,
        [System.Runtime.Serialization.EnumMember]
        not_understandable
    }

    [DataContract]
    public enum DTCiteType
    {
        [EnumMember]
        suspected,
        [EnumMember]
        managed,
        [EnumMember]
        unmanaged,
        [EnumMember]
        ignored,
        [EnumMember]
        confirmed
    }

    /// <summary>
    /// Only members marked DataMember are serialized; the links between cites and most analysis
    /// fields are not.
    /// </summary>
    [DataContract(Name = "DocToolsCite")]
    public class DocToolsCite
    {
        [DataMember]
        public string current_string { get; set; }

        [DataMember]
        public string original_string { get; set; }

        [DataMember]
        public string error { get; set; }

        [DataMember]
        public string fullText { get; set; }

        [DataMember]
        public string refers_to_cite { get; set; }

        [DataMember]
        public string shortText { get; set; }

        [DataMember]
        public bool isParallel { get; set; }

        [DataMember]
        public string parallel { get; set; }

        /// <summary>
        /// This is for ParentheticalSubTypes
        /// For example 'case' is there in sentence then
        /// ParentheticalSubTypes would be as 'case':'case'
        /// Similarly for other
        /// </summary>
        public string ParentheticalText { set; get; }

        [DataMember]
        public string FullTextParen { get; set; }

        /// <summary>
        /// A Key-value pair is stored. Key is nothing but the marker and the value is the sub type.
        /// e.g., a) is the key for the first sub-element of a parenthetical
        /// </summary>
        public Dictionary<string, string> ParentheticalSubTypes { set; get; }

        /// <summary>
        /// This is to check if the output of AnchorGenerator.Generate is a statutory one
        /// or not. This is only to be used for set of documents for which
        /// "toplevelXml_" should not to be added.
        /// </summary>
        public bool IsStatutoryCitehasSection { set; get; }

        /// <summary>
        /// For Newyork, ParentheticalType would have some string indicating
        /// whether it is 'case' or 'statute' etc.
        /// For other document it is standard 'parenthetical'
        /// </summary>
        [DataMember]
        public string ParentheticalType { set; get; }

        /// <summary>
        /// This int will indicate the position where ParentheticalText starts in the Full Sentence
        /// </summary>
        public int ParentheticalStartIndex { set; get; }

        /// <summary>
        /// Whether the Id was found in the database with the section matching, e.g., 'token_id'.section_id == '5.2'
        /// </summary>
        public bool IdWithSameSection { get; set; }

        public DocToolsCite Parent
        { get; set; }

        /// <summary>
        /// This property is useful when a citeclick appears in a hyperlink where the actual
        /// link with ##OPENSearch has a different text, e.g., NSDR
        /// </summary>
        public DocToolsCite Child { get; set; }

        //This property is used for CC tagged cites when there is already a tocidlink i.e 'Wis.Stats'
        public string IdorShort { get; set; }

        /// <summary>
        /// A pointer to the master document node
        /// </summary>
        public DocToolsCite MasterDetail { get; set; }

        /// <summary>
        /// To map the new CiteClick with Parent for this variable
        /// An 'intermediate cite' (like 'Id.') has different citation resolution logic overall,
        /// so using the IC tool was a bit hack-y.
        /// </summary>
        [DataMember]
        public bool IntermediateCite { get; set; }

        /// <summary>
        /// The Heading of the TOA table, e.g. Title heading for Prologia
        /// </summary>
        [DataMember]
        public String TOAHeading { get; set; }

        public string CaseName { get; set; }

        public string CaseNameText { get; set; }

        public string CaseNameTextItalics { get; set; }
        public Dictionary<String, String> citeMap { get; set; }

        /// <summary>
        /// The set of citations produced by the citation resolver
        /// Key-value pair is for document name space name citation id
        /// where DocSpace is nothing but the document on which this cite is being processed.
        /// </summary>
        public Dictionary<String, String> citationRes { get; set; }

        #region Line Context; Citation Kernel fields
        /// <summary>
        /// Setting false does nothing; only true changes citeType, and the flags share one field.
        /// </summary>
        public bool isConfirmed { get { return (citeType == DTCiteType.confirmed); } set { if (value) citeType = DTCiteType.confirmed; } }

        public bool isSuspected { get { return (citeType == DTCiteType.suspected); } set { if (value) citeType = DTCiteType.suspected; } }

        public bool isManaged { get { return (citeType == DTCiteType.managed); } set { if (value) citeType = DTCiteType.managed; } }

        public bool isUnmanaged { get { return (citeType == DTCiteType.unmanaged); } set { if (value) citeType = DTCiteType.unmanaged; } }

        public bool isIgnored { get { return (citeType == DTCiteType.ignored); } set { if (value) citeType = DTCiteType.ignored; } }

        /// <summary>
        /// Private but serialized, so the cite type survives a round trip.
        /// </summary>
        [DataMember]
        private DTCiteType citeType { get; set; }


        public bool isUnknown { get { return (opinion == KernelOpinion.unknown); } set { if (value) opinion = KernelOpinion.unknown; } }

        public bool isCorrect { get { return (opinion == KernelOpinion.correct); } set { if (value) opinion = KernelOpinion.correct; } }

        public bool isCorrectable { get { return (opinion == KernelOpinion.correctable); } set { if (value) opinion = KernelOpinion.correctable; } }

        /// <summary>
        /// A (1) citation reference appears to collide with another reference; the citation
        /// reference may need to be corrected.
        /// </summary>
        public bool isAmbiguous { get { return (opinion == KernelOpinion.ambiguous); } set { if (value) opinion = KernelOpinion.ambiguous; } }

        /// <summary>
        /// The citation contents (short cite, id, and other bits) do not make sense,
        /// or have not be defined using a full cite or case name
        /// </summary>
        public bool isNotUnderstandable { get { return (opinion == KernelOpinion.not_understandable); } set { if (value) opinion = KernelOpinion.not_understandable; } }

        /// <summary>
        /// Not serialized; after deserialization the value is unknown, the enum's first member.
        /// </summary>
        private KernelOpinion opinion { get; set; }

        /// <summary>
        /// A pointer to the listed cite that this cite refers to
        /// </summary>
        public DocToolsCite refers_to { get; set; }

        /// <summary>
        /// This attribute applies to the master property below.
        /// </summary>
        [DataMember]
        /// <summary>
        /// An iterated ID for the source where a cite must reload its data after changing
        /// the document. A DT cite cannot refer to another cite unless both cites
        /// have a populated source (even if refers_to is populated and source equals some
        /// previous case).
        /// </summary>
        public string master { get; set; }

        /// <summary>
        /// The actual cite stub, from the parent class
        /// </summary>
        public string markup { get; set; }

        /// <summary>
        /// Limited accessors.
        /// </summary>
        public DTCiteType getCiteType { get { return (citeType); } set { citeType = value; } }

        /// <summary>
        /// A category for grouping similar markup stubs. Requires the Citation Resolver, since
        /// the intended results double-dip as refers_to cursor markers.
        /// </summary>
        public string refers_to_cat { get; set; }

        /// <summary>
        /// Because sometimes EDT missplits markup.
        /// </summary>
        [DataMember]
        public TextSegment ts { get; set; }

        /// <summary>
        /// In the Word 2007 context, the cite should have a pointer to the
        /// Word 365 TextSegment proxy.
        /// </summary>
        public TextSegment ts365 { get; set; }

        public String first_page { get; set; }
        public String page { get; set; }

        /// <summary>
        /// Suggestions for this cite markup
        /// </summary>
        public List<string> suggestions;

        public BRALATRA.ZALSATIA.Shared.Contracts.Data.CitationMetadataReponseRecord response { get; set; }

        public String Volume { get; set; }

        public String Reporter { get; set; }

        /// <summary>
        /// Year of publication of a citation.
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Fore master are things tagged TOAID, but do not have a short cite or full cite
        /// connected with the citation (can't be anchored).
        /// </summary>
        public String foreMaster { get; set; }

        /// <summary>
        /// Line Context Bulk analysis, with externalized searching comparable to how Prologia
        /// is constructed.
        /// </summary>
        [DataMember(Order = 2)]
        public string kernel_data { get; set; }
        /// <summary>
        /// Not serialized.
        /// </summary>
        public bool changed { get; set; }

        public CitationMetadataReponseRecord MetaDataResponse { get; set; }

        public List<DocToolsCite> ListofParentheticalCites { set; get; }

        #endregion

        #region Diadem
        public Dictionary<String, String> Elements { set; get; }
        #endregion

        public DocToolsCite()
        {
        }
        /// <summary>
        /// Sets the cite type directly, with no change to opinion.
        /// </summary>
        public DocToolsCite(DTCiteType ctype)
        {
            citeType = ctype;
        }

        [DataMember]
        public long start { get; set; }
        [DataMember]
        public long end { get; set; }

        /// <summary>
        /// This is the marked up, whitespace-stripped markup that was used to find this cite.
        /// For instance: "AM. JUR. 2D" matches "AM.\rJUR.\rL2D."
        /// </summary>
        [DataMember]
        public string pattern { get; set; }

        /// <summary>
        /// This is the range index of this cite in the set of objects identified on the given page
        /// </summary>
        [DataMember]
        public long readOrderIndex { get; set; }

        [DataMember]
        public int index { get; set; }
        [DataMember]
        public int CiteShepSignal { get; set; }

        [DataMember]
        public string CiteShepSignalLink
        { get; set; }

        [DataMember]
        public String story { get; set; }
        [DataMember]
        public string PinPage
        {
            get;
            set;
        }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public String foundBy { get; set; }

        public int FootnoteIndex { get; set; }

        public bool DoNotIgnoreOverlap { get; set; }
    }
}
