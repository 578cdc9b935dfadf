/*
 * Wraps another abbreviation definition and passes every member through to it except FindFormat,
 * which is rebuilt here. The search sequence puts the description tokens before the abbreviation
 * with its delimiters stripped. It opens with the default start delimiter and closes with a ";"
 * token in place of the default end delimiter.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    class AbbreviationDefinitionWithComment: IAbbreviationDefinition
    {
        /// <summary>
        /// The wrapped definition; all reads, writes and equality checks go to it, so InstanceForm
        /// or LoaInclusion changes made through this wrapper show on it too.
        /// </summary>
        private IAbbreviationDefinition abbreviationDefinition;

        public AbbreviationDefinitionWithComment(IAbbreviationDefinition abbreviationDefinition)
        {
            this.abbreviationDefinition = abbreviationDefinition;
        }

        public IEnumerable<IToken> FindFormat
        {
            get
            {
                // A new sequence and new delimiter tokens are requested on each read; when
                // Description or Abbreviation is null, null is passed in place of its tokens.
                return new AbbreviationDefinition.EnumerableAbbreviationDefinitionTokens(Description?.Tokens, new Abbreviation.EnumerableDelimiterlessAbbreviation(Abbreviation?.Tokens), false,
                    AbbreviationDefinition.EnumerableAbbreviationDefinitionTokens.CreateDefaultAbbreviationDelimiterStart(),
                    new SequentialTokenPlus{Text = ";" });
            }
        }

        public IAbbreviation Abbreviation { get { return abbreviationDefinition.Abbreviation; } }
        public IAbbreviationDescription Description { get { return abbreviationDefinition.Description; } }
        public IEnumerable<IToken> ResultDisplayFormat { get { return abbreviationDefinition.ResultDisplayFormat; } }
        public IEnumerable<IToken> Tokens { get { return abbreviationDefinition.Tokens; } }
        public int LowestTokenId { get { return abbreviationDefinition.LowestTokenId; } }
        public IToken FirstToken { get { return abbreviationDefinition.FirstToken; } }
        public AbbreviationInstanceForm InstanceForm { get { return abbreviationDefinition.InstanceForm; } set { abbreviationDefinition.InstanceForm = value; } }
        public AbbreviationLoaInclusion LoaInclusion { get { return abbreviationDefinition.LoaInclusion; } set { abbreviationDefinition.LoaInclusion = value; } }
        public bool Equals(ISubject other) { return abbreviationDefinition.Equals(other); }
    }
}
