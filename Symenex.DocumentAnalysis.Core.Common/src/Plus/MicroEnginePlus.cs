/*
 * Adds data-contract extensions to the shared engine types. One is a result carrying a confidence,
 * a hex value and a tooltip; the other is a sequential token that only forwards its constructors
 * to the base.
 */
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    /// <summary>
    /// It shares SoftResponse's contract namespace, and SoftResponse lists it as a known type, so
    /// it can be serialized where a base result is declared.
    /// </summary>
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class MicroEngineResultPlus : MicroEngineResult
    {
        [DataMember]
        public double Confidence { get; set; }
        /// <summary>
        /// The Hex.
        /// </summary>
        [DataMember]
        public string Hex { get; set; }
        /// <summary>
        /// The Tooltip with replaceables.
        /// </summary>
        [DataMember]
        public string TooltipWithReplaceables;

    }

    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class SequentialTokenPlus : SequentialToken
    {
        public SequentialTokenPlus(Token token, ICollection<IAugment> augments, int sequence, string prefix, string suffix)
            : base(token, augments, sequence, prefix, suffix)
        {
        }
        public SequentialTokenPlus() : base()
        {
        }
    }
}
