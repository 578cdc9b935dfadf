using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// Contract for collecting definitions and performing consistency checks to ensure there are no duplicate values.
    /// </summary>
    internal interface IAbbreviationDefinitionAggregator
    {
        /// <summary>
        /// Takes the abbreviation and description as separate token collections; the built
        /// definition comes back through the out parameter.
        /// </summary>
        ITokenResult TryAddAbbreviationDefinition(IReadOnlyCollection<IToken> abbreviationTokens, IReadOnlyCollection<IToken> descriptionTokens, out IAbbreviationDefinition definition);

        /// <summary>
        /// Looks definitions up by abbreviation alone, not by description.
        /// </summary>
        Boolean AbbreviationDefinitionExists(IAbbreviation abbreviation);
    }
}
