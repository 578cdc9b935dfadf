/*
 * Extends the micro engine response with tiles, groups and an execution map, and gives it a
 * plain-text summary. The file also defines an equality comparer that treats two token results as
 * the same when the first token of their first text source matches. Only members marked DataMember
 * travel through the data contract. The version and localization dictionaries, risk, request
 * source and lazy population sets stay on the in-process object.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// KnownType lets the serializer accept MicroEngineResultPlus and SoftResponse instances
    /// wherever their base types are declared.
    /// </summary>
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    [KnownType(typeof(MicroEngineResultPlus))]
    [KnownType(typeof(SoftResponse))]
    public class SoftResponse : MicroEngineResponse<SequentialTokenPlus>
    {
        /// <summary>
        /// This is getter-only and created with the object, so it is never null and callers add to
        /// it instead of replacing it. It has no DataMember, so it is not serialized.
        /// </summary>
        public List<LazyPopulationSet> LazyPopulationSets { get; } = new List<LazyPopulationSet>();

        [DataMember]
        public List<string> ExeMap { get; set; }

        [DataMember]
        public List<MicroEngineTile> Tiles { get; set; }

        [DataMember]
        public List<MicroEngineGroupName> Groups { get; set; }

        public Dictionary<string, Dictionary<string, string>> TileNameVersions { get; set; }
        public Dictionary<string, Dictionary<string, string>> TileName2Versions { get; set; }
        public Dictionary<string, Dictionary<string, string>> TooltipVersions { get; set; }

        public string LanguageRequested { get; set; }

        public Dictionary<string, string> LocalizedGroupNames { get; set; }
        public Dictionary<string, List<MicroEngineGroupName>> GroupsByLocalizedGroupName { get; set; }
        public ResponseRisk ResponseRisk { get; set; }
        public RequestSource RequestSource { get; set; }

        public override string ToString()
        {
            var str = new StringBuilder();

            // The timestamp is taken when ToString runs, not when the response was built, so two
            // calls on the same response print different times.
            str.Append($"*** Timestamp: {System.DateTime.Now}{System.Environment.NewLine}");

            // Each section, including those for the inherited Messages, Lists, Documents and
            // ProcessingTimeInMilliseconds, is skipped when its collection is null.
            if (Messages != null)
            {
                foreach (var message in Messages)
                {
                    str.Append($"  Engine[{message.EngineName}] {message.Message}{System.Environment.NewLine}");
                }
            }

            str.Append("------------------");

            if (Tiles != null)
            {
                str.Append($"    Tiles Count ({Tiles.Count}){System.Environment.NewLine}");
            }

            if (Groups != null)
            {
                str.Append($"    Groups Count ({Groups.Count}){System.Environment.NewLine}");
            }
            if (Lists != null)
            {
                str.Append($"    Lists Count ({Lists.Count}){System.Environment.NewLine}");
            }

            if (Documents != null)
            {
                str.Append($"    Documents Count ({Documents.Count}){System.Environment.NewLine}");
            }

            str.Append("------------------");

            if (ProcessingTimeInMilliseconds != null)
            {
                foreach (var ptm in ProcessingTimeInMilliseconds)
                {
                    str.Append($"  Engine[{ptm.Key}] {ptm.Value}{System.Environment.NewLine}");	
                }
            }

            return str.ToString();
        }
    }

    /// <summary>
    /// Lets HashSet, Distinct and similar hashed operations treat token results as duplicates when
    /// their first tokens share DocumentId and Id.
    /// </summary>
    public class TokenResultFirstTokenEqualityComparer : EqualityComparer<ITokenResult>
    {
        public override bool Equals(ITokenResult x, ITokenResult y)
        {
            if (x == null)
            {
                return y == null;
            }

            if (x.Equals(y))
            {
                return true;
            }

            // If either result lacks a first text source or a first token, the pair never matches
            // here. Such a pair can only be equal through the null or Equals checks above.
            if (x != y)
            {
                if (y == null)
                {
                    return false;
                }

                var ss1 = x.TextSources;
                var ss2 = y.TextSources;

                if (ss1 == null || ss2 == null) return false;
                if (ss1.Count == 0 || ss2.Count == 0) return false;
                if (ss1[0].Tokens == null || ss2[0].Tokens == null) return false;
                if (ss1[0].Tokens.Count == 0 || ss2[0].Tokens.Count == 0) return false;

                var t1 = ss1[0].Tokens[0];
                var t2 = ss2[0].Tokens[0];

                if (t1.DocumentId != t2.DocumentId)
                {
                    return false;
                }

                if (t1.Id != t2.Id)
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode(ITokenResult obj)
        {
            var ss1 = obj?.TextSources;

            // A null result, or one without a first token, hashes to 0; otherwise the hash comes
            // from that first token alone.
            if (ss1 == null) return 0;
            if (ss1.Count == 0) return 0;
            if (ss1[0].Tokens == null) return 0;
            if (ss1[0].Tokens.Count == 0) return 0;

            return TokenId.GetHashCode(ss1[0].Tokens[0]);
        }
    }
}
