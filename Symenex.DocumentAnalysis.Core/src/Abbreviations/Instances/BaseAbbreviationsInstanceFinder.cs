/*
 * Scans candidate starting tokens for matches of an abbreviation subject and turns each match into
 * a typed instance. Each candidate is first filtered by token category and then matched with
 * IsMatch. A match ending in an inline comment delimiter is stretched to the delimiter that closes
 * that comment. Unknown abbreviations also pass a singular or plural check. The resulting instance
 * is tagged with the finder's categories and kept only if the optional aggregator accepts it.
 * Subclasses supply the categories, the ignore list and CreateInstance.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using System.Linq;

    using Symenex.NaturalLanguageProcessor;

    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
    using Symenex.DocumentAnalysis.Core.Subjects.Instances;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Helpers;
    

    internal abstract class BaseAbbreviationsInstanceFinder<TSubject, TInstance, TInstanceCollection>
        : BaseParentChildSubjectInstanceFinder<TSubject, IAbbreviationDefinition, TInstance, TInstanceCollection>, IBaseAbbreviationsInstanceFinder<TSubject, TInstance, TInstanceCollection>
        where TSubject
            : ISubject
        where TInstance
            : ISubjectInstance
        where TInstanceCollection
            : ISubjectInstanceCollection<TSubject, TInstance>
    {
        /// <summary>
        /// Text of the separators that mark table-footer entries, such as "API = ..." or "API:
        /// ...", which subclasses use to reject such matches.
        /// </summary>
        protected static readonly IToken[] TableFooterAbbreviationDescriptionSeparators = new[]
        {
            new SequentialToken { Text = "=" },
            new SequentialToken { Text = ":" },
        };
        protected override int MaxConcatenationCount => 2;

        internal BaseAbbreviationsInstanceFinder(System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = null, System.Predicate<IToken> skipTokenTextForNormalization = null)
            : base(documentTokensByText, comparer, skipTokenTextForNormalization)
        { }

        protected override void FindSubjectInstancesFromStartingCandidates(System.Collections.Generic.List<IToken> subjectTokens, IAbbreviationDefinition subjectDefinition,
            System.Collections.Generic.List<ISequentialTokenPlus> startingCandidates, TInstanceCollection instances, ISubjectInstanceAggregator<IAbbreviationDefinition> foundInstanceAggregator)
        {
            
            foreach (var startingDocumentToken in startingCandidates)
            {
                // Because && binds tighter than ||, this is (not ignored and meets criteria) or
                // (unknown definition on a TableFootnote token). Table-footnote tokens can
                // therefore match unknown abbreviations even when a subclass lists TableFootnote
                // as ignored.
                if (!startingDocumentToken.HasCategory(IgnoredTokenCategories)
                    && (DocumentTokenMeetsCriteria == null || DocumentTokenMeetsCriteria(startingDocumentToken))
                    || (subjectDefinition is UnknownAbbreviationDefinition && startingDocumentToken.HasCategory("TableFootnote"))
                )
                {
                    if (IsMatch(subjectTokens, startingDocumentToken, out ISequentialToken endingDocumentToken, out var inconsistency))
                    {
                        // A match ending on an inline comment delimiter is extended through the
                        // comment, so the instance covers the whole bracketed comment.
                        if (endingDocumentToken.HasCategory("InlineAbbreviationCommentDelimiter"))
                        {
                            // Finds the first inline delimiter between the start and end tokens
                            // that does not pair with the ending token, and takes its matching
                            // delimiter as the comment's real end.
                            var endDelimiterToken = SequentialTokenHelper.FindNextTokenWhere(
                                x => x.HasCategory("InlineAbbreviationDelimiter")
                                && x.FindMatchingDelimiter(endingDocumentToken) == null,
                                startingDocumentToken, endingDocumentToken
                                ).FindMatchingDelimiter();

                            // Without a closing delimiter the candidate is dropped entirely, and
                            // no shorter instance is created in its place.
                            if (endDelimiterToken == null)
                            {
                                continue; //nothing to improve instance here
                            }

                            // Tagging the comment tokens matters later, because
                            // DefinitionUsageInstance skips tokens with this category when it
                            // applies its own category.
                            var commentTokens = endingDocumentToken.GetTokensInBetween(endDelimiterToken);
                            foreach (var commentToken in commentTokens)
                            {
                                commentToken.AddCategories("InlineAbbreviationComment");
                            }
                            endingDocumentToken = endDelimiterToken;
                        }

                        //We double check to ensure the unknown abbreviations match with the plurals of the full documents like API and API'S
                        if (subjectDefinition is UnknownAbbreviationDefinition)
                        {
                            // All-uppercase text is compared as it is. Mixed-case text is stripped
                            // of possessive and plural endings, so "APIs" becomes "API" and then
                            // matches the subject's last token "API". Leaving "ABCD" alone stops
                            // it from being cut down to "ABC".
                            var unknownForm = endingDocumentToken.Text;
                            //We put this condition to avoid the coming upper case of the unknown tokens
                            //like ABCD, without the condition it turns as ABC which is not the proper one to finalize the instance.
                            if (unknownForm != unknownForm.ToUpper())
                            {
                                unknownForm = Symenex.NaturalLanguageProcessor.StringPluralization.RemovePossessivesAndSingularPlural(unknownForm);
                                unknownForm = Symenex.NaturalLanguageProcessor.StringPluralization.Singularize(unknownForm);
                            }

                            if (!subjectTokens.Last().IsTextEqual(unknownForm))
                            {
                                continue;
                            }

                        }
                            var instance = CreateAndCategorizeInstance(startingDocumentToken, endingDocumentToken, subjectDefinition, inconsistency);
                        if (instance != null)
                        {
                            // With no aggregator every instance is kept. Otherwise the instance is
                            // kept only when the aggregator places it, for example in a supported
                            // document section.
                            if (foundInstanceAggregator == null || foundInstanceAggregator.AddInstance(subjectDefinition, instance))
                            {
                                instances.Add(instance);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tags tokens from the start up to the first comment delimiter. When that delimiter is
        /// reached, the ending token is tagged and the loop stops, so tokens inside the comment get
        /// no find categories. The inconsistency from matching is then copied onto the created
        /// instance.
        /// </summary>
        protected override TInstance CreateAndCategorizeInstance(ISequentialToken startingToken, ISequentialToken endingToken, IAbbreviationDefinition subjectDefinition,InconsistencyKind inconsistencies)
        {
            var instanceTokens = new SequentialTokenCollectionIterator { First = startingToken, Last = endingToken };
            foreach (var token in instanceTokens)
            {
                if (token.HasCategory("InlineAbbreviationCommentDelimiter"))
                {
                    endingToken.AddCategories(CategoriesToApplyOnFind);
                    break;
                }
                token.AddCategories(CategoriesToApplyOnFind);
            }
            TInstance instance = CreateInstance(instanceTokens, subjectDefinition);
            if (instance != null)
            {
                instance.Inconsistencies = inconsistencies;
            }
            return instance;
        }
    }
}
