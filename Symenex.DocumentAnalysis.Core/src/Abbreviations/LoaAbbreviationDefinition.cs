/*
 * Sets the token orders for an LOA definition. Searching uses the description followed by the
 * abbreviation, passing the default start and end delimiters. Tokens and the display format put
 * the abbreviation first.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    class LoaAbbreviationDefinition : AbbreviationDefinition
    {
        public LoaAbbreviationDefinition(IAbbreviation abbreviation, IAbbreviationDescription description)
            : base(abbreviation, description)
        { }

        /// <summary>
        /// Returns the format used to search for this abbreviation (in IToken form).
        /// </summary>
        public override IEnumerable<IToken> FindFormat
        {
            get
            {
                // Both default delimiters are passed, unlike the inline find format, which passes
                // none.
                return new EnumerableAbbreviationDefinitionTokens(Description?.Tokens, Abbreviation?.Tokens, false,
                    EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterStart(),
                    EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterEnd());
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
                // Whitespace after the end delimiter is set only on this display pair, which is
                // requested anew on each read of the property.
                parenthesisEnd.HasWhiteSpaceAfter = true;
                // The abbreviation goes through WhitespaceTrimmedAbbreviation, whereas the inline
                // form strips delimiters with EnumerableDelimiterlessAbbreviation.
                return new EnumerableAbbreviationDefinitionTokens(new Abbreviation.WhitespaceTrimmedAbbreviation(Abbreviation?.Tokens), Description?.Tokens, true, parenthesisStart, parenthesisEnd);
            }
        }

        public override IEnumerable<IToken> Tokens
        {
            get
            {
                // Abbreviation tokens come before description tokens, the reverse of FindFormat,
                // with the remaining constructor arguments at their defaults.
                return new EnumerableAbbreviationDefinitionTokens(Abbreviation?.Tokens, Description?.Tokens);
            }
        }
    }
}
