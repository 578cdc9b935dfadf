/*
 * Describes one dashboard tile as a data contract: its titles, display options, groups, graphics
 * and risk counts per document. Risk counts live in TileRiskByDocument, keyed by document id. The
 * Risk property always reads entry 0 of that dictionary and ignores assignments, so serialized
 * output mirrors entry 0. The constructor seeds entry 0, and the Risk getter rebuilds the
 * dictionary and entry when they are missing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class MicroEngineTile
    {
        /// <summary>
        /// Seeds key 0 so that Risk returns a stored, shared container on a freshly built tile
        /// instead of a throwaway one.
        /// </summary>
        public MicroEngineTile()
        {
            TileRiskByDocument = new Dictionary<int, RiskContainer>
            {
                {0, new RiskContainer() }
            };
        }

        [DataMember(EmitDefaultValue = false)] public string TileSetId { get; set; }

        /// <summary>
        /// this id contains TileSetId
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(EmitDefaultValue = false)] public string Title { get; set; }

        [DataMember(EmitDefaultValue = false)] public string Title2 { get; set; }

        [DataMember(EmitDefaultValue = false)] public string TileAbbreviation { get; set; }

        [DataMember(EmitDefaultValue = false)] public string TileHelpUrl { get; set; }

        [DataMember(EmitDefaultValue = false)] public bool SortWarningsFirst { get; set; }

        [DataMember(EmitDefaultValue = false)] public bool VisibleOnDashboard { get; set; }

        [DataMember(EmitDefaultValue = false)] public bool ShowBackButton { get; set; }

        /// <summary>
        /// Index where app designer want to display tile
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int TileIndex { get; set; }

        /// <summary>
        /// Abc or Risk
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Sort { get; set; }

        /// <summary>
        /// Null until assigned, and omitted from serialized output while null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public List<MicroEngineGroup> Groups { get; set; }

        [DataMember(EmitDefaultValue = false)] public MicroEngineGraphics Graphics { get; set; }

        [DataMember(EmitDefaultValue = false)] public string SortOrder { get; set; }

        [DataMember(EmitDefaultValue = false)] public ETitleType Type { get; set; }

        /// <summary>
        /// Serialized like the other members, but its value is always taken from
        /// TileRiskByDocument.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public RiskContainer Risk
        {
            get
            {
                // DataContractSerializer creates instances without running the constructor, so
                // after deserialization the dictionary can be null if the data lacked it.
                if (TileRiskByDocument == null)
                {
                    TileRiskByDocument = new Dictionary<int, RiskContainer>();
                }

                // An empty dictionary gets entry 0 added and stored, so later reads and updates
                // see the same container.
                if (TileRiskByDocument.Count == 0)
                {
                    TileRiskByDocument.Add(0, new RiskContainer());
                }

                // A non-empty dictionary without key 0, e.g. holding only key 1, is left
                // unchanged; each read then returns a new, unstored zeroed container, and changes
                // to it are lost.
                if (!TileRiskByDocument.TryGetValue(0, out RiskContainer riskContainer))
                {
                    return new RiskContainer();
                }

                return riskContainer;
            }

            // Assignments, including the one made during deserialization, have no effect; the
            // value always comes from entry 0.
            set
            {
                
            }
        }

        /// <summary>
        /// Keyed by document id; key 0 is the entry that Risk reads and seeds.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Dictionary<int, RiskContainer> TileRiskByDocument { get; set; }

        [DataMember(EmitDefaultValue = false)] public string ReportPrefix { get; set; }

        [DataMember(EmitDefaultValue = false)] public string Tooltip { get; set; }

        /// <summary>
        /// EmitDefaultValue true writes this flag even when false, unlike every other member of the
        /// tile.
        /// </summary>
        [DataMember(EmitDefaultValue = true)] public bool IncludesData { get; set; }
    }
}
