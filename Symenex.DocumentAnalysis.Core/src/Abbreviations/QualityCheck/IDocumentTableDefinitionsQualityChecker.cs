using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    /// <summary>
    /// Contract for algorithms that check a collection of instances of abbreviation definitions for inconsistency.
    /// </summary>
    internal interface IDocumentTableDefinitionsQualityChecker
    {
        /// <summary>
        /// Appends any findings to results.
        /// </summary>
        void Validate(ICollection<ITokenResult> results);
    }
}
