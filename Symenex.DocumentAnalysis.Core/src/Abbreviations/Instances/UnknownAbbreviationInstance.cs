/*
 * Adds no behavior to abbreviation instance; the finder creates this type when the match's
 * definition is an unknown abbreviation definition.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using NaturalLanguageProcessor;
    using System.Collections.Generic;

    internal class UnknownAbbreviationInstance : AbbreviationInstance
    {
        /// <summary>
        /// Passes the tokens unchanged to the base constructor.
        /// </summary>
        internal UnknownAbbreviationInstance(
            IEnumerable<IToken> abbreviationTokens)
            : base(abbreviationTokens)
        {
            
        }
    }
}
