using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// Contract for collecting abbreviations and performing consistency checks to ensure there are no duplicate values.
    /// </summary>
    internal interface IAbbreviationAggregator
    {
        /// <summary>
        /// Returns a result describing the outcome of the add. The abbreviation is reported through
        /// the out parameter.
        /// </summary>
        ITokenResult TryAddAbbreviation(IEnumerable<IToken> abbreviationTokens, out IAbbreviation abbreviation);

        /// <summary>
        /// Lets callers check for a duplicate abbreviation before adding.
        /// </summary>
        Boolean AbbreviationExists(IAbbreviation abbreviation);
    }
}
