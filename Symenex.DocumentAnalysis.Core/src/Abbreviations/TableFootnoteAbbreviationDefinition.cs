/*
 * Sets the token orders for a table-footnote definition. Tokens and the display format put the
 * abbreviation first. The search format puts the description first and passes both default
 * delimiters.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    class TableFootnoteAbbreviationDefinition : AbbreviationDefinition
    {
        public TableFootnoteAbbreviationDefinition(IAbbreviation abbreviation, IAbbreviationDescription description)
            : base(abbreviation, description)
        { }

        public override IEnumerable<IToken> Tokens
        {
            get
            {
                // False is passed explicitly here, whereas the LOA and master-list Tokens rely on
                // the constructor default for this argument.
                return new EnumerableAbbreviationDefinitionTokens(Abbreviation?.Tokens, Description?.Tokens, false);
            } }

        public override IEnumerable<IToken> FindFormat
        {
            get
            {
                return new EnumerableAbbreviationDefinitionTokens(Description?.Tokens, Abbreviation?.Tokens, false,
                    EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterStart(),
                    EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterEnd());
            }
        }
    
        public override IEnumerable<IToken> ResultDisplayFormat
        {
            get
            {
                IToken parenthesisStart = EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterStart();
                IToken parenthesisEnd = EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterEnd();
                // Whitespace after the end delimiter is set only for display; FindFormat leaves
                // its delimiters as created.
                parenthesisEnd.HasWhiteSpaceAfter = true;

                // The abbreviation goes through WhitespaceTrimmedAbbreviation before the
                // description, as in the LOA and master-list forms.
                return new EnumerableAbbreviationDefinitionTokens(new Abbreviation.WhitespaceTrimmedAbbreviation(Abbreviation?.Tokens), Description?.Tokens, true, parenthesisStart, parenthesisEnd);
            }
        }
    }
}
