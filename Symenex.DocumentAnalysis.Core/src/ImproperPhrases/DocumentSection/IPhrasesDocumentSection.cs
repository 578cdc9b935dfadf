using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    /// <summary>
    /// A document section that holds phrase instances and reports phrase group usage results for
    /// them.
    /// </summary>
    internal interface IPhrasesDocumentSection : ISubjectInstanceAggregator<IPhrase>
    {
        ISubjectInstanceCollection<IPhrase> this[IPhrase index] { get; }

        /// <summary>
        /// Adds phrase usage quality check results for all the phrase and phrase group instances within this document section to the specified collection of results.
        /// </summary>
        /// <param name="results">Running collection of phrase and phrase group usage quality check results for phrase instances within this document section.</param>
        void GetQualityCheckTileUsageResults(ICollection<ITokenResult> results, IDictionary<IPhraseGroup, IDictionary<IPhrase, IPhraseInstanceCollection>> phraseGroupUsageInstancesMap);
    }
}
