/*
 * Sets the token orders for an inline definition. The search format and Tokens put the description
 * before the abbreviation. The display format puts the abbreviation, with its delimiters stripped,
 * before the description.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    class InlineAbbreviationDefinition : AbbreviationDefinition
    {
        public InlineAbbreviationDefinition(IAbbreviation abbreviation, IAbbreviationDescription description)
            : base(abbreviation, description)
        { }

        /// <summary>
        /// Returns the format used to search for this abbreviation (in IToken form).
        /// </summary>
        public override IEnumerable<IToken> FindFormat
        {
            get
            {
                // No start or end delimiter tokens are passed here, unlike the LOA, master-list
                // and table-footnote find formats.
                return new EnumerableAbbreviationDefinitionTokens(Description?.Tokens, Abbreviation?.Tokens, false);
            }
        }

        /// <summary>
        /// Returns the format to display results in LOAs (in IToken form).
        /// </summary>
        public override IEnumerable<IToken> ResultDisplayFormat
        {
            get
            {
                IToken parenthesisStart = EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterStart();
                IToken parenthesisEnd = EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterEnd();
                // Only this display pair gets whitespace after its end delimiter; the delimiters
                // are requested anew on each read.
                parenthesisEnd.HasWhiteSpaceAfter = true;
                return new EnumerableAbbreviationDefinitionTokens(new Abbreviation.EnumerableDelimiterlessAbbreviation(Abbreviation?.Tokens), Description?.Tokens, true, parenthesisStart, parenthesisEnd);
            }
        }

        public override IEnumerable<IToken> Tokens
        {
            get
            {
                // The remaining constructor arguments are left at their defaults.
                return new EnumerableAbbreviationDefinitionTokens(Description?.Tokens, Abbreviation?.Tokens);
            }
        }
    }
}
