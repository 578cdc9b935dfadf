using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    /// <summary>
    /// Contract for a group of phrases found while analyzing a document.
    /// </summary>
    internal interface IPhraseGroup
    {
        IEnumerable<IPhrase> Phrases { get; }

        /// <summary>
        /// Group-level setting that applies to its phrases.
        /// </summary>
        EProperPhraseSetting Settings { get; }
    }
}
