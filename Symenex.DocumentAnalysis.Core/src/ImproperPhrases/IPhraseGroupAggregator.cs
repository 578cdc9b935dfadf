using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    /// <summary>
    /// Contract for collecting phrase groups and performing consistency checks to ensure there are no duplicate values.
    /// </summary>
    internal interface IPhraseGroupAggregator
    {
        /// <summary>
        /// Returns the outcome of the add; the built group comes back through the out parameter.
        /// </summary>
        ITokenResult TryAddPhraseGroup(IReadOnlyCollection<IPhrase> phrases, EProperPhraseSetting settings, out IPhraseGroup phraseGroup);

        Boolean PhraseGroupExists(IPhraseGroup phraseGroup);
    }
}
