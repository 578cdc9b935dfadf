using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    /// <summary>
    /// Contract for algorithms that check a collection of instances of abbreviation definitions for inconsistency.
    /// </summary>
    internal interface ISubjectInstanceQualityChecker
    {
        /// <summary>
        /// Appends findings for one instance set to results.
        /// </summary>
        void Validate(IBaseAbbreviationsInstanceCollection abbreviationsSubjectInstanceSet, ICollection<ITokenResult> results);
    }
}
