using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using AnalysisResponse = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.AnalysisResponse;
using Response = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Response;
using Result = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Result;
using Token = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Token;
using RevisionType = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.RevisionType;
using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient
{
    /// <summary>
    /// Client side representation of a analysis context. Contains protected item AnalysisClient's data structures.
    /// </summary>
    public class AnalysisContext : IAnalysisContext
    {
        #region Fields
        private List<Result> _referencesHierarchy;
        private Dictionary<EGroupName, string> _eGroupNameToGroupNameId;
        private Dictionary<string, EGroupName> _groupNameIdToEGroupName;
        private Dictionary<EGroupName, string> _groupNameLookup;
        private Dictionary<int, Token> _allDocumentTokens;
        #endregion
        /// <summary>
        /// Response from server on performing analysis request.
        /// </summary>
        /// <param name="analysisResponse"></param>
        public AnalysisContext(AnalysisResponse analysisResponse) {
            AnalysisResponse = analysisResponse;
        }
        /// <summary>
        /// Response from server on performing analysis request.
        /// </summary>
        public AnalysisResponse AnalysisResponse { get; }

        /// <summary>
        /// Built once from the response groups; if two groups share an EGroupName, the last one
        /// wins.
        /// </summary>
        public Dictionary<EGroupName, string> EGroupNameToGroupNameId {
            get {
                if (_eGroupNameToGroupNameId != null) {
                    return _eGroupNameToGroupNameId;
                }

                _eGroupNameToGroupNameId = new Dictionary<EGroupName, string>();

                foreach (var group in AnalysisResponse.Response.Groups) {
                    _eGroupNameToGroupNameId[group.Group] = group.GroupNameId;
                }
                return _eGroupNameToGroupNameId;
            }
        }

        /// <summary>
        /// Reverse map of group name id to EGroupName; a duplicate id keeps the last group.
        /// </summary>
        public Dictionary<string, EGroupName> GroupNameIdToEGroupName {
            get {
                if (_groupNameIdToEGroupName != null) {
                    return _groupNameIdToEGroupName;
                }

                _groupNameIdToEGroupName = new Dictionary<string, EGroupName>();

                foreach (var group in AnalysisResponse.Response.Groups) {
                    _groupNameIdToEGroupName[group.GroupNameId] = group.Group;
                }
                return _groupNameIdToEGroupName;
            }
        }

        public Dictionary<EGroupName, string> EGroupNameToGroupName {
            get {
                if (_groupNameLookup != null) {
                    return _groupNameLookup;
                }

                _groupNameLookup = new Dictionary<EGroupName, string>();

                foreach (var group in AnalysisResponse.Response.Groups) {
                    _groupNameLookup[group.Group] = group.GroupName;
                }
                return _groupNameLookup;
            }
        }

        /// <summary>
        /// Tokens from all documents are merged into one map keyed by id; ToDictionary throws if
        /// two documents share a token id.
        /// </summary>
        public Dictionary<int, Token> AllDocumentTokens => _allDocumentTokens ?? (_allDocumentTokens = AnalysisResponse.Response.Documents.SelectMany(x => x.Tokens).ToDictionary(x => x.Id));
        public bool IsSuccess => AnalysisResponse.IsSuccess;

        public List<MicroEngineMessage> Messages => AnalysisResponse.Messages;

        public string ServerVersion => AnalysisResponse.Version;

        public Response Response => AnalysisResponse.Response;

        /// <summary>
        /// Cached on first access; references-hierarchy results are picked out by engine name, and
        /// later changes to Response.Lists are not seen.
        /// </summary>
        public List<Result> DocumentReferencesHierarchy => _referencesHierarchy ?? (_referencesHierarchy = Response.Lists.Where(x => x.EngineName == "MicroEngineReferencesHierarchy").ToList());

        /// <summary>
        /// Requested groups that the response does not contain are dropped silently rather than
        /// raising an error. Risk results are left out unless includeRisks is set.
        /// </summary>
        public List<AnalysisDataResult> Retrieve(HashSet<EGroupName> dataGroup, bool includeRisks = false) {
            var retrieved = new List<AnalysisDataResult>();

            //Validate list and convert set to string
            HashSet<string> dataGroupIds =
                new HashSet<string>(
                    dataGroup
                    .ToList()
                    .Where(id => EGroupNameToGroupNameId.ContainsKey(id))
                    .Select(id => EGroupNameToGroupNameId[id]));

            foreach (var list in AnalysisResponse.Response.Lists) {
                if (dataGroupIds.Contains(list.GroupNameId)) {
                    if (includeRisks || !IsRisk(list)) {
                        retrieved.Add(new AnalysisDataResult(list, this));
                    }
                }
            }

            return retrieved;
        }

        private bool IsRisk(Result result) {
            // The engine name is compared without regard to case, unlike the exact match used for
            // the references hierarchy.
            return string.Equals(result.EngineName, "MicroEngineRisk", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Tokens missing from the token map are skipped. Any one token with a change-type revision
        /// bit makes the whole source count as revised.
        /// </summary>
        public bool IsAnyTokenInARevision(Data.Analysis.Response.Source source) {
            bool hasRevision = false;
            foreach (var id in source.TokenIds) {
                if (AllDocumentTokens.TryGetValue(id.Id, out var token)) {
                    if ((token.RevisionType & RevisionType.ChangeType) != RevisionType.None) {
                        hasRevision = true;
                    }
                }
            }
            return hasRevision;
        }
    }

    /// <summary>
    /// AnalysisDataResult contains client-side representation of type of result, group, and list of instances.
    /// </summary>
    public class AnalysisDataResult
    {
        private readonly Result _result;
        private readonly IAnalysisContext _analysisContext;


        public AnalysisDataResult(Result result, AnalysisContext analysisContext) {
            _result = result;
            _analysisContext = analysisContext;

            var instances = InstancesFromResult(result, analysisContext);

            Instances = instances;
        }

        private List<AnalysisDataResultInstance> InstancesFromResult(Result result, IAnalysisContext analysisContext) {
            List<AnalysisDataResultInstance> analysisDataResultInstances = new List<AnalysisDataResultInstance>();

            foreach (var source in result.Sources) {
                // Anchor sources mark a location but are not reported as instances.
                if (!source.Anchor) {
                    analysisDataResultInstances.Add(new AnalysisDataResultInstance(source, analysisContext));
                }
            }

            return analysisDataResultInstances;
        }

        /// <summary>
        /// Title for result data.
        /// </summary>
        public string Text => _result.Title;
        /// <summary>
        /// Tile this result came from.
        /// </summary>
        public EGroupName GroupName => _analysisContext.GroupNameIdToEGroupName[_result.GroupNameId];
        /// <summary>
        /// The category name of this data result (the tile name, instead of the unique ID of a tile).
        /// </summary>
        public string Category => _analysisContext.EGroupNameToGroupName[GroupName];
        /// <summary>
        /// List of instances.
        /// </summary>
        public List<AnalysisDataResultInstance> Instances { get; }


        public override string ToString() {
            return GroupName + " - " + Text;
        }
    }
    /// <summary>
    /// Contains client-side representation of character range and document point.
    /// </summary>
    public class AnalysisDataResultInstance
    {
        private readonly Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Source _source;
        private readonly Dictionary<int, Token> _allDocumentTokens;

        public AnalysisDataResultInstance(Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Source source, IAnalysisContext analysisContext) {
            _source = source;
            _allDocumentTokens = analysisContext.AllDocumentTokens;
        }

        public DocumentPoint StartDocumentPoint {
            get {
                // Throws if the source has no token ids; the start point is taken from the first
                // token and the end point from the last, so token ids are expected in document
                // order.
                var token = _source.TokenIds.First();
                return _allDocumentTokens[token.Id].GetStartPoint();
            }
        }

        public DocumentPoint EndDocumentPoint {
            get {
                var token = _source.TokenIds.Last();
                return _allDocumentTokens[token.Id].GetEndPoint();
            }
        }
    }
    /// <summary>
    /// Stores api configuration in the form of an Object.
    /// For example, serializing or to xml.
    /// </summary>
    public class ApiConfiguration : IApiConfiguration, IServerData, IAuthorizationData, IStorable
    {
        /// <summary>
        /// A Customer identifier.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// A Product key for the specific product (or tile set + client UI) to use from a particular customer account.
        /// </summary>
        public string ProductKey { get; set; }
        /// <summary>
        /// A URL for the analysis server.
        /// </summary>
        public string ServerBaseAddress { get; set; }
        /// <summary>
        /// Whether analysis requests should be compressed (gzipped) or not.
        /// </summary>
        public bool UseCompression { get; set; }
        /// <summary>
        /// A flag that informs the client if Oauth is to be used for this Customer/Product configuration.
        /// </summary>
        public bool OAuth { get; set; }
        /// <summary>
        /// A URL for the Oauth server.
        /// </summary>
        public string OAuthServerBaseAddress { get; set; }
        /// <summary>
        /// The client id used for authenticating the customer (with respect to the Oauth server).
        /// </summary>
        public string OAuthClientId { get; set; }
        /// <summary>
        /// The client secret used for Oauth integration.
        /// </summary>
        public string OAuthClientSecret { get; set; }

        /// <summary>
        /// A value for where to read/write settings as files (xml).
        /// </summary>
        public string StorageDirectory { get; set; }

        public ApiConfiguration() {
        }
    }
    /// <summary>
    /// The document point structure is the client's representation of a point in a document:
    /// a section, a paragraph with its story and a character offset within the paragraph.
    /// Points are ordered by section, then paragraph, then character offset.
    /// </summary>
    public class DocumentPoint : IComparable<DocumentPoint>, IComparable
    {
        public DocumentPoint(int paragraphIndex, EStoryType paragraphStory, int characterOffset, int sectionIndex) {
            ParagraphIndex = paragraphIndex;
            ParagraphStory = paragraphStory;
            CharacterOffset = characterOffset;
            SectionIndex = sectionIndex;
        }

        public int ParagraphIndex { get; }
        public EStoryType ParagraphStory { get; }
        public int CharacterOffset { get; }

        public int SectionIndex { get; }

        public int CompareTo(Object obj) {
            return CompareTo((DocumentPoint)obj);
        }

        /// <summary>
        /// Story is ignored when ordering, so points in different stories at the same indices
        /// compare equal yet Equals returns false. The subtraction could overflow for extreme index
        /// values.
        /// </summary>
        public int CompareTo(DocumentPoint other) {
            if (SectionIndex != other.SectionIndex) {
                return SectionIndex - other.SectionIndex;
            }

            // Character offsets decide the order only within the same paragraph; for example
            // p2-c50 sorts before p3-c0.
            return other.ParagraphIndex == ParagraphIndex ?
                CharacterOffset - other.CharacterOffset :
                ParagraphIndex - other.ParagraphIndex;
        }

        #region Equality Overloads
        protected bool Equals(DocumentPoint other) {
            return
                ParagraphIndex == other.ParagraphIndex
                && ParagraphStory == other.ParagraphStory
                && CharacterOffset == other.CharacterOffset
                && SectionIndex == other.SectionIndex;
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (obj.GetType() != GetType()) {
                return false;
            }
            return Equals((DocumentPoint)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Each field is mixed in with the prime 397; the unchecked block allows overflow
                // to wrap around instead of throwing.
                var hashCode = ParagraphIndex;
                hashCode = (hashCode * 397) ^ (int)ParagraphStory;
                hashCode = (hashCode * 397) ^ CharacterOffset;
                hashCode = (hashCode * 397) ^ SectionIndex;
                return hashCode;
            }
        }

        public override String ToString() {
            return $"(s{SectionIndex}-{ParagraphStory}-p{ParagraphIndex}-c{CharacterOffset})";
        }
        #endregion
    }
}
