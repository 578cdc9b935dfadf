/*
 * Turns the condition names used in reference patterns into token comparers, and supplies the
 * comparers that recognise references in document text. GetComparer maps each known keyword to one
 * of several comparers: a category comparer, a singular or plural word filter, a repeatable
 * numbering sequence, a reference cluster or a bracketed clause. Any other name goes to the base
 * matcher. The nested comparers rate each token as NoMatch, PartialMatch, FullMatch or a mix of
 * these, push matches into the search context, and keep their progress in State objects fetched
 * with GetState for that context. A cluster comparer walks numbering tokens and separators and can
 * switch into clause mode. In clause mode each token goes to the shared clause comparer until the
 * clause's closing mark resets both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References
{
    public abstract class ReferenceSequenceMatcherBase : SequenceMatcherBase
    {
        /// <summary>
        /// Categories that count as a capitalized word; also returned as
        /// CapitalizedComparerCategories, and used by the clause comparer to find the first real
        /// word of a title.
        /// </summary>
        protected static readonly HashSet<string> ReferenceCapitalizedCategories = new HashSet<string> { "Capitalized", "Uppercase" };

        /// <summary>
        /// Copies the capitalized set and adds Lowercase, so clause words after the first
        /// capitalized one may be in any of the three cases.
        /// </summary>
        public static readonly HashSet<string> ClauseCategories = new HashSet<string>(ReferenceCapitalizedCategories) { "Lowercase" };
        public static readonly HashSet<string> ReferenceNumberingCategories = new HashSet<string> { "ReferenceNumbering" };

        /// <summary>
        /// A clause word is accepted when it is a word of a clause category or a preposition; these
        /// are combined once in the static AnySingleTokenComparer of ReferenceClauseComparer.
        /// </summary>
        private static readonly List<ITokenComparerPlus> ClausePartComparers = new List<ITokenComparerPlus>
        {
            new TokenComparerPlus (ClauseCategories, false),
            new PrepositionComparer (true, false)
        };

        protected override HashSet<string> CapitalizedComparerCategories
        {
            get { return ReferenceCapitalizedCategories; }
        }

        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            // Names are compared ordinally and case-insensitively, so "referenceclause" picks the
            // same comparer as "ReferenceClause". The first matching branch wins. The three
            // numbering keyword names all read the ReferenceNumberingKeyword category and differ
            // only in the singular or plural filter applied. A name not listed here falls through
            // to the base matcher together with comparerCount.
            if (string.Compare(tokenCondition.Text, "NumberingKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceNumberingKeyword");
            else if (string.Compare (tokenCondition.Text, "SingularNumberingKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new SingularWordComparer ("ReferenceNumberingKeyword");
            else if (string.Compare (tokenCondition.Text, "NotSingularNumberingKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new NotSingularWordComparer ("ReferenceNumberingKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceClausePrecedingKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceClausePrecedingKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceClauseFollowingKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceClauseFollowingKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceDefinitionPrecedingKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceDefinitionPrecedingKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceClause", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new ReferenceClauseComparer ();
            else if (string.Compare(tokenCondition.Text, "ReferenceCluster", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new ReferenceClusterComparer (Optional);
            else if (string.Compare(tokenCondition.Text, "ReferenceDirectionDependentAboveKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceDirectionDependentAboveKeyword");
            else if (string.Compare (tokenCondition.Text, "ReferenceDirectionIndependentAboveKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceDirectionIndependentAboveKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceDirectionDependentBelowKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceDirectionDependentBelowKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceDirectionIndependentBelowKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceDirectionIndependentBelowKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceClusterConjunctionKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceClusterConjunctionKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceProximityFarKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceProximityFarKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceProximityNearKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceProximityNearKeyword");
            else if (string.Compare(tokenCondition.Text, "ReferenceClusterPrecedingKeyword", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new CategorySequenceComparer ("ReferenceClusterPrecedingKeyword");
            else if (string.Compare (tokenCondition.Text, "ReferenceTyped", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus (ReferenceNumberingCategories);
            else if (string.Compare (tokenCondition.Text, "SequenceReferenceNumbering", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The plain numbering comparer is wrapped so that consecutive numbering tokens can
                // be taken one after another as one growing sequence, not as a single token.
                TokenComparerPlus tokenComparer = new TokenComparerPlus (ReferenceNumberingCategories);
                comparer = new OptimizedSequenceComparer(tokenComparer);
            }
            else if (string.Compare(tokenCondition.Text, "OrdinalNumber", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus ("OrdinalNumber");
            else if (string.Compare(tokenCondition.Text, "CardinalNumber", StringComparison.OrdinalIgnoreCase) == 0)
                comparer = new TokenComparerPlus ("CardinalNumber");
            else
                comparer = base.GetComparer(tokenCondition, comparerCount);

            return comparer;
        }

        /// <summary>
        /// Text that must appear literally gets an exact text comparer. Hyphen-like strings are
        /// treated as interchangeable, so a pattern written with one form from
        /// StringHelper.HyphenStrings also matches text that uses another.
        /// </summary>
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            if (StringHelper.HyphenStrings.Contains(token.Text))
                return new TokenComparerPlus(true, StringHelper.HyphenStrings);

            return new TokenComparerPlus(true, token.Text, false, false, false);
        }

        /// <summary>
        /// Makes a single-token comparer repeatable: a full match of the wrapped comparer becomes
        /// FullMatch plus PartialMatch, so the match is kept and the next token may still extend
        /// it.
        /// </summary>
        public class OptimizedSequenceComparer : CustomComparerBase
        {
            private TokenComparerPlus _comparer;

            /// <summary>
            /// The base is built from the wrapped comparer's categories and texts, so the criteria
            /// this comparer exposes are those of the wrapped one.
            /// </summary>
            public OptimizedSequenceComparer(TokenComparerPlus comparer)
                : base (comparer.Categories)
            {
                AddTexts(comparer.Texts);
                _comparer = comparer;
            }

            public override string ToString(bool ignoreOptional)
            {
                // Base criteria are written without optional marking, the wrapped comparer's
                // criteria are appended, and optional formatting is applied once at the end
                // according to ignoreOptional.
                StringBuilder buffer = new StringBuilder(base.ToString(true));
                if (_comparer != null)
                    TokenComparer.GetCriteria(buffer, _comparer.ToString(true));

                return ApplyOptionalFormattingIfRequired(buffer, ignoreOptional);
            }

            public override object Clone()
            {
                // The wrapped comparer is cloned as well, so a copy never shares it with the
                // original.
                OptimizedSequenceComparer comparer = (OptimizedSequenceComparer)base.Clone();
                if (_comparer != null)
                    comparer._comparer = (TokenComparerPlus)_comparer.Clone();

                return comparer;
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                // The wrapped comparer alone decides whether the token fits; this class only
                // reshapes its result.
                CompareResult ret = _comparer.EqualsPlus(searchContext, token);
                // Only a FullMatch is passed to OnMatch and then completed. Other results are
                // pushed as they are.
                if (ret == CompareResult.FullMatch)
                {
                    ret = OnMatch(token, ret);
                    if (ret == CompareResult.FullMatch)
                    {
                        // The last full match is reset before PartialMatch is added, so the
                        // completed token becomes the new point of reference.
                        ResetLastFullMatch(searchContext);
                        ret |= CompareResult.PartialMatch;
                    }
                }

                // NoMatch is not pushed; any match flags that are left go into the search context
                // and back to the caller.
                PushResultIfMatch(searchContext, ret);
                return ret;
            }

            /// <summary>
            /// Hook for subclasses to veto or change a full match. Returning anything but a bare
            /// FullMatch stops the match from being extended by the next token.
            /// </summary>
            protected virtual CompareResult OnMatch(ISequentialTokenPlus token, CompareResult result)
            {
                return result;
            }
        }

        /// <summary>
        /// Matches a run of reference numbers joined by separator keywords. It also lets a
        /// bracketed clause title, or a lone letter or integer, join the run. The On... overrides
        /// are called from the GroupedTypeComparer base with its verdict on each token.
        /// </summary>
        internal class ReferenceClusterComparer : GroupedTypeComparer
        {
            /// <summary>
            /// These static comparers are shared by every instance; progress for a search lives in
            /// State, not in these objects.
            /// </summary>
            private static readonly TokenComparerPlus ReferenceNumberingComparer = new TokenComparerPlus(ReferenceNumberingCategories);
            private static readonly List<ITokenComparerPlus> SeparatorComparers = new List<ITokenComparerPlus> { new TokenComparerPlus("ReferenceClusterSeparatorKeyword") };
            private static readonly ReferenceClauseComparer ClauseComparer = new ReferenceClauseComparer();
            
            /// <summary>
            /// ClauseMode sends tokens to the clause comparer. CanStartClauseMode is set after a
            /// numbering token, so a clause may open next. CanAcceptAppendedToken is set after a
            /// separator, so a lone letter or integer may follow it.
            /// </summary>
            private class State
            {
                public bool ClauseMode;
                public bool CanStartClauseMode;
                public bool CanAcceptAppendedToken;
            }

            public ReferenceClusterComparer(bool optional)
                : base(ReferenceNumberingComparer, SeparatorComparers, optional)
            {}

            /// <summary>
            /// Clears the cluster flags and the shared clause comparer's results before the base
            /// releases its own, so the next search starts outside clause mode.
            /// </summary>
            public override void ReleaseResult(SearchContext searchContext)
            {
                Reset(searchContext);
                base.ReleaseResult(searchContext);
            }

            private void Reset (SearchContext searchContext)
            {
                State state = GetState<State>(searchContext);
                state.ClauseMode = false;
                state.CanStartClauseMode = false;
                state.CanAcceptAppendedToken = false;

                // The clause comparer is static, so its results for this context must be released
                // here. Otherwise its results count would stay above zero, and the next clause
                // could never be opened by its opening mark.
                ClauseComparer.ReleaseResult(searchContext);
            }

            protected override CompareResult OnTypeMatch (SearchContext searchContext, ISequentialTokenPlus token, CompareResult result)
            {
                State state = GetState<State>(searchContext);
                // Any numbering token allows a clause to open right after it.
                state.CanStartClauseMode = true;
                // Once inside a clause, even a token that looks like a number is judged as part of
                // the clause title.
                if (state.ClauseMode)
                    return CheckClause(searchContext, token);

                return result;
            }

            protected override CompareResult OnSeparatorMatch (SearchContext searchContext, ISequentialTokenPlus token,
                                                               CompareResult result)
            {
                State state = GetState<State>(searchContext);
                if (state.ClauseMode)
                    return CheckClause(searchContext, token);

                // Right after a separator a clause may not open, but a lone letter or integer may
                // follow.
                state.CanStartClauseMode = false;
                state.CanAcceptAppendedToken = true;

                return result;
            }

            protected override CompareResult OnNoMatch (SearchContext searchContext, ISequentialTokenPlus token)
            {
                CompareResult ret = CompareResult.NoMatch;

                State state = GetState<State>(searchContext);
                // CanStartClauseMode stays true while a clause is open, so this branch also
                // carries an open clause forward for tokens the base rejects.
                if (state.CanStartClauseMode)
                {
                    ret = CheckClause(searchContext, token);
                    // Only a PartialMatch opens clause mode. A bare FullMatch from the clause
                    // comparer means its closing mark was reached, and CheckClause has already
                    // turned that into a completed, reset clause.
                    if (ret == CompareResult.PartialMatch)
                        state.ClauseMode = true;
                }

                // After a separator, a single letter or integer that the clause check did not take
                // is accepted when it stands apart, and then a clause may follow it. Example:
                // separator, then "b" followed by whitespace or a comma, gives FullMatch |
                // PartialMatch and clears CanAcceptAppendedToken.
                if (state.CanAcceptAppendedToken)
                {
                    if (ret == CompareResult.NoMatch && (token.HasCategory("SingleLetter") || token.HasCategory("Integer")) && IsAcceptableAppendedToken(token))
                    {
                        ret = CompareResult.FullMatch | CompareResult.PartialMatch;
                        state.CanAcceptAppendedToken = false;
                        state.CanStartClauseMode = true;
                    }
                }
                else if (!state.ClauseMode && (token.HasCategory("SingleLetter") || token.HasCategory("Integer")))
                {
                    // Outside a separator context, a lone letter or integer is accepted only as
                    // the last token or just before another numbering token. After that, neither a
                    // clause nor an appended token may follow.
                    if (token.Next == null || token.Next.HasCategory("ReferenceNumbering"))
                    {
                        ret = CompareResult.FullMatch | CompareResult.PartialMatch;
                        state.CanAcceptAppendedToken = false;
                        state.CanStartClauseMode = false;
                    }
                }

                return ret;
            }

            /// <summary>
            /// True when the token stands apart: it is followed by whitespace, a comma, a numbering
            /// token, or nothing at all.
            /// </summary>
            private static bool IsAcceptableAppendedToken(ISequentialTokenPlus token)
            {
                return token.HasWhiteSpaceAfter || token.Next == null || token.Next.Text == "," || token.Next.HasCategory("ReferenceNumbering");
            }

            private CompareResult CheckClause(SearchContext searchContext, ISequentialTokenPlus token)
            {
                // Every clause token goes through the one static ReferenceClauseComparer, which
                // keeps its progress in its own State for this search context.
                CompareResult ret = ClauseComparer.EqualsPlus(searchContext, token);
                // FullMatch without PartialMatch comes back only when the closing mark is seen. The
                // clause is then whole, so the result is completed and all cluster and clause
                // state is cleared for the next reference.
                if (ret == CompareResult.FullMatch)
                {
                    ResetLastFullMatch(searchContext);

                    ret |= CompareResult.PartialMatch;
                    // Reset runs after the result is built, so the next token is judged fresh and
                    // not as part of the closed clause.
                    Reset(searchContext);
                }

                return ret;
            }
        }

        /// <summary>
        /// Recognises a bracketed title in three phases. First comes an opening mark. Then any
        /// punctuation may follow, up to the first capitalized word. After that, words of any case,
        /// prepositions and punctuation may follow, up to the matching closing mark. Example: "("
        /// stores ")", "Purchase" (Capitalized) sets FirstCapitalized, "agreement" continues if
        /// tagged Lowercase, and ")" gives FullMatch.
        /// </summary>
        internal class ReferenceClauseComparer : CustomComparerBase
        {
            /// <summary>
            /// Accepts a token when any one of ClausePartComparers does.
            /// </summary>
            private static readonly TokenComparerPlus ClauseTextPartComparer = new AnySingleTokenComparer(ClausePartComparers);

            private class State
            {
                public string ClosingPunctuation;
                public bool FirstCapitalized;
            }

            /// <summary>
            /// Every opening or two-way enclosing mark is registered as a text, so the criteria of
            /// this comparer list the marks a clause may start with.
            /// </summary>
            internal ReferenceClauseComparer()
                : base("")
            {
                foreach (KeyValuePair<string, StringHelper.EnclosingPunctuationType> punctuation in StringHelper.EnclosingPunctuationStrings)
                {
                    if (punctuation.Value == StringHelper.EnclosingPunctuationType.Opening || punctuation.Value == StringHelper.EnclosingPunctuationType.Both)
                        AddTexts(punctuation.Key);
                }
            }

            public override void ReleaseResult(SearchContext searchContext)
            {
                State state = GetState<State>(searchContext);
                state.FirstCapitalized = false;
                state.ClosingPunctuation = null;

                // Dropping all pushed results sets the results count back to zero, which returns
                // EqualsPlus to its opening-mark phase.
                ReleaseAllResults(searchContext);
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                if (token == null)
                    return CompareResult.NoMatch;

                CompareResult found = CompareResult.NoMatch;
                State state = GetState<State>(searchContext);
                // The count of results already pushed tells the phase: none means the token must
                // be an opening mark.
                if (GetResultsCount(searchContext) == 0)
                {
                    StringHelper.EnclosingPunctuationType closingPunctuationType;
                    // The mark must be an opening or two-way mark with a known partner. The
                    // partner is written straight into state.ClosingPunctuation by the last
                    // TryGetValue.
                    if (StringHelper.EnclosingPunctuationStrings.TryGetValue(token.Text, out closingPunctuationType) && 
                       (closingPunctuationType == StringHelper.EnclosingPunctuationType.Opening || closingPunctuationType == StringHelper.EnclosingPunctuationType.Both) &&
                       StringHelper.EnclosingPunctuationPairStrings.TryGetValue(token.Text, out state.ClosingPunctuation))
                       found = CompareResult.PartialMatch;
                }
                else if (!state.FirstCapitalized)
                {
                    // Before the first capitalized word, the closing mark and plain lowercase
                    // words yield NoMatch, so a bracket such as "( )" or "(see below)" is not
                    // taken as a clause.
                    if (token.Text != state.ClosingPunctuation)
                    {
                        if (StringHelper.IsPunctuation(token.Text))
                            found = CompareResult.PartialMatch;
                        else if (token.HasCategory(ReferenceCapitalizedCategories))
                        {
                            state.FirstCapitalized = true;
                            found = CompareResult.PartialMatch;
                        } 
                    }
                }
                else
                {
                    // Reaching the stored closing mark yields a plain FullMatch, without
                    // PartialMatch, to signal the end of the title.
                    if (token.Text == state.ClosingPunctuation)
                        found = CompareResult.FullMatch;
                    else
                    {
                        // Inside the title, a word of any clause case, a preposition or
                        // punctuation keeps the clause open; any other token yields NoMatch.
                        if (ClauseTextPartComparer.EqualsPlus(searchContext, token) != CompareResult.NoMatch ||
                            StringHelper.IsPunctuation(token.Text))
                            found = CompareResult.PartialMatch;
                    }
                }

                // Only matches are pushed, and these pushed results move later calls out of the
                // opening-mark phase.
                PushResultIfMatch(searchContext, found);
                return found;
            }
        }

        /// <summary>
        /// Matches a keyword of the given category, then filters the full match by the grammatical
        /// number of the token text.
        /// </summary>
        internal class SingularWordComparer : CustomComparerBase
        {
            private ITokenComparerPlus _comparer;

            internal SingularWordComparer(string wordCategory)
                : base(wordCategory)
            {
                // The inner comparer does the category matching; this class only post-processes
                // its result.
                _comparer = new CategorySequenceComparer(wordCategory);
            }

            public override void ReleaseResult(SearchContext searchContext)
            {
                // The inner state is released first, so a rejected word leaves nothing behind in
                // the inner comparer.
                _comparer.ReleaseResult(searchContext);
                base.ReleaseResult(searchContext);
            }

            public override string ToString(bool ignoreOptional)
            {
                StringBuilder buffer = new StringBuilder(base.ToString(true));
                // The inner comparer's criteria are appended to the base criteria, and optional
                // formatting is applied once at the end.
                TokenComparer.GetCriteria(buffer, _comparer.ToString(true));

                return ApplyOptionalFormattingIfRequired(buffer, ignoreOptional);
            }

            public override object Clone()
            {
                SingularWordComparer comparer = (SingularWordComparer)base.Clone();
                // The inner comparer is cloned as well, so copies do not share it.
                comparer._comparer = (CategorySequenceComparer)_comparer.Clone();

                return comparer;
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                if (token == null)
                    return CompareResult.NoMatch;

                CompareResult ret = _comparer.EqualsPlus(searchContext, token);
                // Only results that carry FullMatch are filtered; a purely partial result passes
                // through unchanged.
                if ((ret & CompareResult.FullMatch) != 0)
                {
                    // The word counts as singular when stripping endings leaves its text
                    // unchanged. Example: if "Sections" becomes "Section", the texts differ and
                    // singular is false, while "Section" stays the same and is singular. Only the
                    // current token's text is checked.
                    string singular = NaturalWordHelper.RemovePluralAndPossessive (token.Text);
                    ret = OnSingularMatch(singular == token.Text, ret);
                    // When the filter leaves nothing, this comparer's results and the inner
                    // comparer's results are both released, so the rejected word does not linger.
                    if (ret == CompareResult.NoMatch)
                        ReleaseResult(searchContext);
                }

                PushResultIfMatch(searchContext, ret);
                return ret;
            }

            /// <summary>
            /// Clearing the FullMatch bit keeps any other flags, such as PartialMatch, so a plural
            /// word still in progress is not cut off early. If nothing is left, EqualsPlus releases
            /// the inner comparer's state.
            /// </summary>
            protected virtual CompareResult OnSingularMatch (bool singular, CompareResult result)
            {
                return singular ? result : (result & ~CompareResult.FullMatch);
            }
        }

        internal class NotSingularWordComparer : SingularWordComparer
        {

            internal NotSingularWordComparer(string wordCategory) : base (wordCategory)
            {}

            /// <summary>
            /// The reverse of the base rule: the word keeps FullMatch only when removing endings
            /// changes it, so the word was plural or possessive.
            /// </summary>
            protected override CompareResult OnSingularMatch(bool singular, CompareResult result)
            {
                // Example: "Section" stays unchanged, so FullMatch is dropped; "Sections", if it
                // is stripped to "Section", keeps its result.
                return singular ? (result & ~CompareResult.FullMatch) : result;
            }
        }
    }
}
