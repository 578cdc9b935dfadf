/*
 * Sets the token orders for a master-list definition and also assigns InstanceForm and
 * LoaInclusion when built. Its formats match the LOA ones: the description then the delimited
 * abbreviation for searching, the trimmed abbreviation then the description for display, and the
 * abbreviation then the description for Tokens.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    class MasterListAbbreviationDefinition : AbbreviationDefinition
    {
        /// <summary>
        /// When the last two arguments are omitted, the values are Variable and
        /// InstanceCountDependent. They are assigned after the base constructor has run, so any
        /// value it set for these properties is replaced.
        /// </summary>
        public MasterListAbbreviationDefinition(IAbbreviation abbreviation, IAbbreviationDescription description, AbbreviationInstanceForm instanceForm = AbbreviationInstanceForm.Variable, AbbreviationLoaInclusion loaTableInclusion = AbbreviationLoaInclusion.InstanceCountDependent)
            : base(abbreviation, description)
        {
            InstanceForm = instanceForm;
            LoaInclusion = loaTableInclusion;
        }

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
                // Only the display format sets whitespace after its end delimiter; the find format
                // leaves its delimiters as created.
                parenthesisEnd.HasWhiteSpaceAfter = true;
                return new EnumerableAbbreviationDefinitionTokens(new Abbreviation.WhitespaceTrimmedAbbreviation(Abbreviation?.Tokens), Description?.Tokens, true, parenthesisStart, parenthesisEnd);
            }
        }

        public override IEnumerable<IToken> Tokens
        {
            get
            {
                // Abbreviation first, description second, with the remaining constructor arguments
                // at their defaults.
                return new EnumerableAbbreviationDefinitionTokens(Abbreviation?.Tokens, Description?.Tokens);
            }
        }
    }
}
