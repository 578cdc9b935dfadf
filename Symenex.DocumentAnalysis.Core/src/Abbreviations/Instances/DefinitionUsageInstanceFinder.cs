/*
 * Finds places where an abbreviation is used with its description inline, such as "Application
 * Programming Interface (API)". FindInstances runs the base matching twice, once for the plain
 * definition and once for a comment-bearing form, and merges both results. CreateInstance splits
 * each matched token range into a description before the first opening bracket and an abbreviation
 * from that bracket to the last token. By default, punctuation other than the bracket and list
 * delimiters is excluded from normalization, so those delimiters still count during matching.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using System.Linq;

    using Symenex.NaturalLanguageProcessor;

    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Helpers;
    using Symenex.Common;
    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
    using Symenex.DocumentAnalysis.Core.Subjects.Instances;

    internal class DefinitionUsageInstanceFinder
        : BaseAbbreviationsInstanceFinder<IAbbreviationDefinition, IDefinitionUsageInstance, IDefinitionUsageInstanceCollection>, IDefinitionUsageInstanceFinder
    {
        #region IAbbreviationDefinitionUsageInstanceFinder Members

        /// <summary>
        /// Tokens of each found usage get this category, which DescriptionInstanceFinder ignores,
        /// so the same words are not counted again as a bare description.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> CategoriesToApplyOnFind { get; } = new[] { "AbbreviationDefinitionUsageInstance" };

        /// <summary>
        /// Starting tokens with any of these categories are not tried as usage starts; for example,
        /// abbreviations and list-of-abbreviations definitions are already accounted for.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> IgnoredTokenCategories { get; } = new[]
        {
            "AbbreviationInstance",
            "Abbreviation",
            "LoaAbbreviationDefinition",
            "TableFootnote",
            "MasterListCollision",
        };
        #endregion
        readonly static System.Collections.Generic.HashSet<string> AbbreviationOpeningDelimiters = new System.Collections.Generic.HashSet<string> { "(", "[" };
        readonly static System.Collections.Generic.HashSet<string> AbbreviationClosingDelimiters = new System.Collections.Generic.HashSet<string> { ")", "]", ";", "," };
        /// <summary>
        /// Returns true for punctuation tokens except opening and closing delimiters, so "(" "["
        /// ")" "]" ";" "," stay significant while other punctuation is skipped.
        /// </summary>
        readonly static System.Predicate<IToken> SkipTokenTextForDefaultNormalization = new System.Predicate<IToken>(token => token != null && token.Text.IsPunctuation() && !AbbreviationOpeningDelimiters.Contains(token.Text) && !AbbreviationClosingDelimiters.Contains(token.Text) );

        public DefinitionUsageInstanceFinder(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = null, System.Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization ?? SkipTokenTextForDefaultNormalization) { }

        /// <summary>
        /// Returns null for a null range or for a range with no "(" or "[". Example: "Application
        /// Programming Interface ( API )" has five tokens. The first three form the description.
        /// "(" is at index 3, and the last token ")" at index 4 becomes the closing delimiter, so
        /// the abbreviation spans "( API )".
        /// </summary>
        protected override IDefinitionUsageInstance CreateInstance(System.Collections.Generic.IEnumerable<IToken> instanceTokens, IAbbreviationDefinition definition)
        {
            if (instanceTokens != null)
            {
                ISequentialTokenCollectionIterator instanceTokenIterator = null;
                ISequentialToken descriptionOpeningDelimiter = null;
                ISequentialToken descriptionClosingDelimiter = null;
                ISequentialToken descriptionFirstToken = null;
                ISequentialToken descriptionLastToken = null;
                var tokenIndex = -1;
                var tokenCount = instanceTokens.Count();
                using (var tokenEnumerator = instanceTokens.GetEnumerator())
                {
                    //this is Abbreviation Description
                    if (tokenEnumerator.MoveNext())
                    {
                        tokenIndex++;
                        // The first token always starts the description, even if it is itself a
                        // bracket.
                        descriptionFirstToken = tokenEnumerator.Current as ISequentialToken;
                        descriptionLastToken = descriptionFirstToken;
                        while (tokenEnumerator.MoveNext())
                        {
                            tokenIndex++;
                            if (tokenEnumerator.Current != null)
                            {
                                if ( AbbreviationOpeningDelimiters.Contains(tokenEnumerator.Current.Text))
                                {
                                    descriptionOpeningDelimiter = tokenEnumerator.Current as ISequentialToken;
                                    // If the bracket is the last token, this keeps the
                                    // abbreviation part as just the bracket.
                                    descriptionClosingDelimiter = tokenEnumerator.Current as ISequentialToken; //in case there is no closing delimiter, we use opening delimiter
                                    break;
                                }
                                else
                                {
                                    descriptionLastToken = tokenEnumerator.Current as ISequentialToken;
                                }
                            }
                        }
                        // After the opening bracket every non-null token replaces the closing
                        // delimiter, so it ends as the range's last non-null token; the index
                        // check stops the loop at the final position.
                        while (tokenEnumerator.MoveNext())
                        {
                            tokenIndex++;
                            if (tokenEnumerator.Current != null)
                            {
                                if (tokenIndex + 1 == tokenCount)
                                {
                                    descriptionClosingDelimiter = tokenEnumerator.Current as ISequentialToken;
                                    break;
                                }
                                else
                                {
                                    descriptionClosingDelimiter = tokenEnumerator.Current as ISequentialToken;
                                }
                            }
                        }
                        // All four bounds must be set: without an opening bracket there is no
                        // abbreviation part, and the range is not a usage.
                        if (descriptionOpeningDelimiter != null && descriptionClosingDelimiter != null && descriptionFirstToken != null && descriptionLastToken != null)
                        {
                            instanceTokenIterator = new SequentialTokenCollectionIterator { First = descriptionOpeningDelimiter, Last = descriptionClosingDelimiter };
                            var abbreviationDescription = new SequentialTokenCollectionIterator { First = descriptionFirstToken, Last = descriptionLastToken };
                            var  abbreviated = new Abbreviation(instanceTokenIterator, "Abbreviation");
                            var desc = new AbbreviationDescription(abbreviationDescription, "InlineAbbreviationDescription");
                            return new DefinitionUsageInstance(abbreviated, desc, "AbbreviationDefinitionUsageInstance");
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the definition as it is, then the AbbreviationDefinitionWithComment form built
        /// from the same definition, and appends the second results to the first collection. Both
        /// searches pass the definition as subject and definition and use the same aggregator.
        /// </summary>
        public IDefinitionUsageInstanceCollection FindInstances(IAbbreviationDefinition subject, ISubjectInstanceAggregator<IAbbreviationDefinition> instanceAggregator)
        {
            IDefinitionUsageInstanceCollection abbrevDefinitionColl = base.FindInstances(subject, subject, instanceAggregator);

            var abbrevDefinitionWithComment = new AbbreviationDefinitionWithComment(subject);
            var definitionUsageInstance = base.FindInstances(abbrevDefinitionWithComment, subject, instanceAggregator);
            foreach (var item in definitionUsageInstance)
            {
                abbrevDefinitionColl.Add(item);
            }
            return abbrevDefinitionColl;
        }

        protected override IDefinitionUsageInstanceCollection CreateInstanceCollection(IAbbreviationDefinition subject, IAbbreviationDefinition subjectDefinition) =>
            new DefinitionUsageInstanceCollection(subject, 0);
    }
}
