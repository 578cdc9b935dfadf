/*
 * Finds occurrences of a subject's tokens in a document and tags the matched tokens with
 * categories, leaving subclasses to supply the category lists, the instance type and how many
 * concatenated forms to build. The constructor stores the document tokens grouped by text, plus a
 * token comparer and a normalization skip predicate, falling back to defaults for the last two.
 * IsMatch passes the comparer, the predicate and the two overridable hooks to a shared static
 * matcher, which reports the ending document token and any inconsistency.
 * CreateAndCategorizeInstance then tags each token from the start token to the end token and
 * builds the instance. Static helpers check the text of the token just before or just after a
 * token sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;

namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    /// <summary>
    /// Base for finders that match a subject's tokens against document tokens indexed by text and
    /// tag each match with categories.
    /// </summary>
    internal abstract class BaseSubjectInstanceFinderCommon<TSubject, TInstance> where TSubject : ISubject where TInstance : ISubjectInstance
    {
        /// <summary>
        /// By default punctuation tokens are skipped when text is normalized for matching.
        /// </summary>
        private static readonly Predicate<IToken> SkipTokenTextForDefaultNormalization = new Predicate<IToken>((token) => token != null && StringHelper.IsPunctuation(token.Text));
        /// <summary>
        /// Compares subject tokens with document tokens in IsMatch and is never null after
        /// construction.
        /// </summary>
        protected ITokenEqualityComparer<ISequentialTokenPlus> EqualityComparer;
        /// <summary>
        /// Passed to the matcher to decide which token texts are left out when normalizing; a null
        /// constructor argument gives the punctuation-skipping default.
        /// </summary>
        protected readonly Predicate<IToken> SkipTokenTextForNormalization;
        /// <summary>
        /// Maps a text to the document tokens that carry it; never null, since the constructor
        /// throws on null.
        /// </summary>
        protected readonly IReadOnlyDictionary<string, List<ISequentialTokenPlus>> DocumentTokensByText;
        /// <summary>
        /// Added to every token of a found instance by CreateAndCategorizeInstance.
        /// </summary>
        protected abstract IEnumerable<string> CategoriesToApplyOnFind { get; }
        protected abstract IEnumerable<string> IgnoredTokenCategories { get; }
        /// <summary>
        /// May return null, in which case CreateAndCategorizeInstance does not set inconsistencies.
        /// </summary>
        protected abstract TInstance CreateInstance(IEnumerable<IToken> instanceTokens, TSubject subject);
        /// <summary>
        /// Zero means no concatenated forms beyond the first token are built.
        /// </summary>
        protected virtual int MaxConcatenationCount { get { return 0; } }

        protected BaseSubjectInstanceFinderCommon(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText, ITokenEqualityComparer<ISequentialTokenPlus> comparer = null, Predicate<IToken> skipTokenTextForNormalization = null)
        {
            if (documentTokensByText == null)
            {
                throw new ArgumentNullException(nameof(documentTokensByText));
            }

            DocumentTokensByText = documentTokensByText;
            // By default, matching ignores letter case and font style.
            EqualityComparer = comparer ?? new SequentialTokenPlusEqualityComparer(true, true);
            SkipTokenTextForNormalization = skipTokenTextForNormalization ?? SkipTokenTextForDefaultNormalization;
        }

        /// <summary>
        /// The default rejects null tokens and tokens in table of contents categories.
        /// </summary>
        protected virtual Predicate<ISequentialToken> DocumentTokenMeetsCriteria => SubjectHelpers.IsOutsideOfToc;
        /// <summary>
        /// Categories are added before CreateInstance runs, so they remain on the tokens even when
        /// CreateInstance returns null.
        /// </summary>
        protected virtual TInstance CreateAndCategorizeInstance(ISequentialToken startingToken, ISequentialToken endingToken, TSubject subject, InconsistencyKind inconsistencies)
        {
            var iterator = new SequentialTokenCollectionIterator()
            {
                First = startingToken,
                Last = endingToken
            };

            // Every token from the first to the last gets the categories before the instance is
            // built.
            foreach (var length in iterator)
            {
                length.AddCategories(CategoriesToApplyOnFind);
            }

            // The iterator is passed as the instance's token sequence, running from First to Last.
            TInstance result = CreateInstance(iterator, subject);
            if (result != null)
            {
                result.Inconsistencies = inconsistencies;
            }
            return result;
        }
        /// <summary>
        /// Returns an empty list when tokens is null or empty or its first item is not an
        /// ISequentialToken; otherwise it returns at most MaxConcatenationCount + 1 forms and never
        /// more than tokens.Count.
        /// </summary>
        protected List<ISequentialToken> CreateStartingConcatenatedForms(List<IToken> tokens)
        {
            List<ISequentialToken> result = new List<ISequentialToken>();
            if (tokens != null && tokens.Count > 0)
            {
                if (tokens[0] is ISequentialToken first)
                {
                    // A later token that is not an ISequentialToken becomes null through the cast,
                    // so no combined form is made for it and no longer forms are built.
                    result.Add(first);
                    // Each form adds one more token to the previous form. With a maximum of 2 and
                    // tokens A, B, C the forms are A, AB and ABC.
                    for (int startConcatenateAt = 1; startConcatenateAt <= MaxConcatenationCount && startConcatenateAt < tokens.Count; startConcatenateAt++)
                    {
                        // A null combined form is not added, and no longer forms are built after
                        // it.
                        var concatenated = SubjectHelpers.CreateNewConcatenated(result[startConcatenateAt - 1], tokens[startConcatenateAt] as ISequentialToken);
                        if (concatenated != null)
                        {
                            result.Add(concatenated);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The default ignores subject and yields the forms that PluralPossessiveHelper builds from
        /// the token alone.
        /// </summary>
        protected virtual IEnumerable<string> GetPluralPossessiveForms(TSubject subject, IToken token)
        {
            return new PluralPossessiveHelper(token: token);
        }

        /// <summary>
        /// The ending token and inconsistency produced here are what CreateAndCategorizeInstance
        /// takes as its endingToken and inconsistencies.
        /// </summary>
        protected virtual bool IsMatch(List<IToken> matchTokens, ISequentialToken startingDocumentToken, out ISequentialToken endingDocumentToken, out InconsistencyKind inconsistency)
        {
            return SequentialTokenPlusEqualityComparer.TokenListMatchesFromStartingToken(
                abbreviationTokens: matchTokens,
                startingDocumentToken: startingDocumentToken,
                equalityComparer: EqualityComparer,
                skipTokenTextForNormalizationPredicate: SkipTokenTextForNormalization,
                endingDocumentToken: out endingDocumentToken,
                inconsistency: out inconsistency,
                onStartMatch: OnStartMatch,
                onEndMatch: OnEndMatch);
        }

        /// <summary>
        /// Given to the matcher as its start and end callbacks; both do nothing unless overridden.
        /// </summary>
        protected virtual void OnStartMatch(List<IToken> tokens, int tokenIndex) { }
        protected virtual void OnEndMatch() { }

        /// <summary>
        /// True only when the token right after the last subject token has the same text as some
        /// candidate; false when either argument is null, the last token is not sequential, or
        /// there is no next token.
        /// </summary>
        protected static bool TokensFollowedBy(IEnumerable<IToken> subjectTokens, IToken[] followedByCandidates)
        {
            if (subjectTokens != null && followedByCandidates != null)
            {
                var ending = subjectTokens.LastOrDefault() as ISequentialToken;
                if (ending != null)
                {
                    var followedForm = ending.Next;
                    if (followedForm != null)
                    {
                        foreach (var comparer in followedByCandidates)
                        {
                            // The comparison is ordinal and so case-sensitive, unlike the default
                            // matching comparer.
                            if (string.Equals(followedForm.Text, comparer.Text, StringComparison.Ordinal))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors TokensFollowedBy but looks at the token right before the first subject token,
        /// again using a case-sensitive ordinal comparison.
        /// </summary>
        protected static bool TokensPrecededBy(IEnumerable<IToken> subjectTokens, IToken[] precededByCandidates)
        {
            if (subjectTokens != null && precededByCandidates != null)
            {
                var start = subjectTokens.FirstOrDefault() as ISequentialToken;
                if (start != null)
                {
                    var preceedingForm = start.Previous;
                    if (preceedingForm != null)
                    {
                        foreach (var comparer in precededByCandidates)
                        {
                            if (string.Equals(preceedingForm.Text, comparer.Text, StringComparison.Ordinal))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
