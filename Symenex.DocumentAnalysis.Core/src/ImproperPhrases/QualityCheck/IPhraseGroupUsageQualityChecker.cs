using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.QualityCheck
{
    /// <summary>
    /// Contract for algorithms that check a collection of instances of phrase groups for inconsistency.
    /// </summary>
    internal interface IPhraseGroupUsageQualityChecker
    {
        /// <summary>
        /// Appends inconsistencies found for one phrase group to results.
        /// </summary>
        void Validate(IPhraseGroup group, IDictionary<IPhrase, IPhraseInstanceCollection> instancesByPhrase, ICollection<ITokenResult> results);
    }
}
