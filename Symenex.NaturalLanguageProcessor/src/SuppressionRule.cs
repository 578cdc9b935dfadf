/*
 * Carries one suppression rule as text, a factor, length bounds and flags, serialized as a data
 * contract with no logic of its own.
 */
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    [DataContract]
    public class SuppressionRule
    {
        [DataMember]
        public string Targets { get; set; }

        [DataMember]
        public string Suppressors { get; set; }

        /// <summary>
        /// When the data leaves it out, it stays at 0, like the int bounds; nothing here checks
        /// ranges or that a minimum stays below its maximum.
        /// </summary>
        [DataMember]
        public double SuppressionFactor { get; set; }

        [DataMember]
        public int MinimumSuppressorLength { get; set; }

        [DataMember]
        public int MaximumSuppressorLength { get; set; }

        [DataMember]
        public int MinimumTargetLength { get; set; }

        [DataMember]
        public int MaximumTargetLength { get; set; }

        [DataMember]
        public string WinStrategy { get; set; }

        [DataMember]
        public string RuleCategory { get; set; }

        [DataMember]
        public bool NotForTheFirstRun { get; set; }
    }
}
