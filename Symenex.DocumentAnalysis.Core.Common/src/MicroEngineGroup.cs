using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// One group of results inside a tile, with the rules for how its entries are counted toward
    /// risk.
    /// </summary>
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class MicroEngineGroup
    {
        [DataMember(EmitDefaultValue = false)]
        public string EngineName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string GroupName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Id { get; set; }


        /// <summary>
        /// RiskObjectToCount selects which kind of object is counted, and RiskType gives the
        /// severity those counts are recorded under.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public ERiskObjectType RiskObjectToCount { get; set; }


        [DataMember(EmitDefaultValue = false)] public Severity RiskType { get; set; }


        // Deprecated
        [DataMember(EmitDefaultValue = false)] public int RiskCorrection { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, these flags are left out of the output when false, so
        /// readers must treat a missing flag as false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public bool InTotal { get; set; }

        [DataMember(EmitDefaultValue = false)] public bool ShowSeverity { get; set; }

        [DataMember(EmitDefaultValue = false)] public bool AllowForget { get; set; }

        /// <summary>
        /// use when you want to indicate that 'hide all in category' can be turned off
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool DoubleHighlight { get; set; }

        [DataMember(EmitDefaultValue = false)] public ETitleType TileType { get; set; }

        /// <summary>
        /// this value will be part of tile id when we generate report 
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ReportGroup { get; set; }
    }
}
