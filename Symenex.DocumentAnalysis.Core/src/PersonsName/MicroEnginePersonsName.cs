/*
 * Detects person names in the main document in two passes over the same seeds. PersonsNameMatcher
 * builds a trigger tree from name prefixes, suffixes, given names, surnames and surname prefixes.
 * It then matches token sequences against Shared.NamePatterns through NameSequenceMatchers, whose
 * comparers turn each pattern element, such as GivenName or UppercaseInitials2, into a category
 * test. SimpleNameMatcher then applies the simpler patterns and keeps only candidates that
 * ContainsAsSeparateWords finds among the texts of the first pass's results, so the first pass
 * must run first. Both lists are stored on the document, and only the full names are registered
 * with the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.PersonsName
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    #region Matchers

    /// <summary>
    /// Both concrete sequence-matcher sets derive from this base, which maps pattern elements to
    /// comparers; the subclasses differ only in which pattern list they return.
    /// </summary>
    internal abstract class NameSequenceMatchersBase : SequenceMatcherBase
    {
        /// <summary>
        /// Matches an uppercase token of a fixed text length, unless its text is a listed last-name
        /// exclusion.
        /// </summary>
        class NameUppercaseInitialsComparer : CustomComparerBase
        {
            /// <summary>
            /// Only 2 or 3 are accepted; for example 1 fails the lower check and 4 fails the upper
            /// one, and both throw ArgumentOutOfRangeException.
            /// </summary>
            public NameUppercaseInitialsComparer(int initialsLength)
                : base(TokenCategory.Uppercase)
            {
                if (initialsLength < 2 || 3 < initialsLength) { throw new ArgumentOutOfRangeException("initialsLength"); }

                // The required length is stored alongside the Uppercase category passed to the
                // base constructor.
                TextMustBeThisLength = initialsLength;
            }

            public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
            {
                // The base result is the starting point, and a base NoMatch is returned unchanged.
                var result = base.EqualsPlus(searchContext, token);
                if (result != CompareResult.NoMatch)
                {
                    // A positive match is turned into NoMatch when the token text is in the
                    // localized LastNameExclusion set, compared ignoring case. The set is fetched
                    // again on every comparison.
                    if (Shared.GetLocalizedHashSet(LocalizedDictionaryType.LastNameExclusion, null, true).Contains(token.Text, StringComparer.OrdinalIgnoreCase))
                    {
                        result = CompareResult.NoMatch;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns a comparer that tests only for the Capitalized category.
        /// </summary>
        protected override ITokenComparerPlus GetCapitalizedComparer()
        {
            return new TokenComparerPlus(TokenCategory.Capitalized);
        }
        /// <summary>
        /// Each branch compares the pattern element's text with a category name ignoring case, and
        /// the first branch that matches decides the comparer. GivenOrSurname accepts either
        /// category through a two-entry set. comparerCount is used only by the base fallback.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            // ordering for comparisons is important as some tokens are both.

            if (string.Compare(tokenCondition.Text, TokenCategory.GivenName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be a GivenName, we must match on GivenNames
                return new TokenComparerPlus(TokenCategory.GivenName);
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.Surname, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be a Surname, we match on Surname
                return new TokenComparerPlus(TokenCategory.Surname);
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.GivenOrSurname, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be GivenOrSurname, we match on GivenOrSurname
                return new TokenComparerPlus(new HashSet<string> { TokenCategory.Surname, TokenCategory.GivenName });
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.NameSuffix, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be a NameSuffix, we match on NameSuffixes
                return new TokenComparerPlus(TokenCategory.NameSuffix);
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.NamePrefix, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be a NamePrefix, we match on NamePrefixes
                return new TokenComparerPlus(TokenCategory.NamePrefix);
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.NameInitial, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be a NameInitial, we match on NameInitials
                return new TokenComparerPlus(TokenCategory.NameInitial);
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.UppercaseInitials2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be two uppercase initials, we match on upper case words of two characters length

                return new NameUppercaseInitialsComparer(2);
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.UppercaseInitials3, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be three uppercase initials, we match on upper case words of three characters length

                return new NameUppercaseInitialsComparer(3);
            }
            else if (string.Compare(tokenCondition.Text, TokenCategory.SurnamePrefix, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // to match a token that must be a SurnamePrefix, we match on SurnamePrefixes
                return new TokenComparerPlus(TokenCategory.SurnamePrefix);
            }

            else
            {
                // Any element that names none of the categories above is handled by the base
                // class.
                return base.GetComparer(tokenCondition, comparerCount);
            }
        }
    }

    /// <summary>
    /// Pattern set used by SimpleNameMatcher, taken from Shared.NameSimplePatterns.
    /// </summary>
    internal class SimpleNameSequenceMatchers : NameSequenceMatchersBase
    {
        protected override IEnumerable<string> Patterns
        {
            get
            {
                return Shared.NameSimplePatterns;
            }
        }
    }
    /// <summary>
    /// Pattern set used by PersonsNameMatcher, taken from Shared.NamePatterns.
    /// </summary>
    internal class NameSequenceMatchers : NameSequenceMatchersBase
    {
        protected override IEnumerable<string> Patterns
        {
            get
            {
                return Shared.NamePatterns;
            }
        }


    }

    /// <summary>
    /// Second pass: it accepts a pattern match only when it lies within a name found by the first
    /// pass, contains no token already tagged PersonsName, and is not a single-word exclusion.
    /// </summary>
    public class SimpleNameMatcher : PatternMatcherBase
    {
        /// <summary>
        /// The new modifier hides a base member of the same name; this static object is the one
        /// LockingObject returns, so each matcher class locks on its own object.
        /// </summary>
        new private static readonly object Lock = new object();

        // filtering criteria for NameSequenceMatchers
        private static readonly Dictionary<string, List<string>> EnforceCategories = new Dictionary<string, List<string>>() {
                                                                                        {TokenCategory.GivenName, new List<string>(){TokenCategory.Uppercase, TokenCategory.Capitalized, TokenCategory.MixedCase} },
                                                                                        {TokenCategory.Surname, new List<string>(){TokenCategory.Uppercase, TokenCategory.Capitalized, TokenCategory.MixedCase} }
                                                                                      };

        /// <summary>
        /// Added to tokens of accepted matches and returned as this matcher's categories.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { TokenCategory.PersonsName };

        /// <summary>
        /// Static, so all instances share one tree; BuildTriggers below adds nothing to it.
        /// </summary>
        private static TextTreeNode _textTriggers;

        /// <summary>
        /// Static, created on the first read of SequenceMatchers and reused after that.
        /// </summary>
        static SimpleNameSequenceMatchers _matchers;

        /// <summary>
        /// Per-instance set of the name texts found by the first pass, built once in the
        /// constructor and read in OnPatternMatch.
        /// </summary>
        protected readonly HashSet<string> FoundPersonsNames;

        public SimpleNameMatcher(List<TokenResult> foundPersonsNames)
        {
            // The result list is reduced to a set of texts, so later checks work on strings rather
            // than tokens.
            FoundPersonsNames = LexicalSugar.AsTexts(foundPersonsNames);
        }

        protected override object LockingObject
        {
            get
            {
                return Lock;
            }
        }

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        /// <summary>
        /// Left empty, so this matcher contributes no triggers of its own.
        /// </summary>
        protected override void BuildTriggers()
        {

        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Lazy creation on the first read; later reads return the same object.
                if (SimpleNameMatcher._matchers == null)
                {
                    SimpleNameMatcher._matchers = new SimpleNameSequenceMatchers();
                }
                return SimpleNameMatcher._matchers;
            }
        }

        protected override SearchCriteria SearchCriteria
        {
            get
            {
                // A new SearchCriteria is built on every read. GivenName and Surname tokens are
                // filtered against the Uppercase, Capitalized and MixedCase categories in
                // EnforceCategories.
                return new SearchCriteria(EnforceCategories, true, null, false, null);
            }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        /// <summary>
        /// Reduce PersonName matches to just tokens that match on Names in the supplied FoundPersonNames list.
        /// </summary>
        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            // find initials that are not recognizable by single character search, i.e. 'J.Jones'
            TokenSequenceMatcherPlus.SelectTokensWithExistingCategories(sortedTokensByCategory, TokenCategory.SingleLetter, new HashSet<string> { TokenCategory.Uppercase }, new HashSet<string> { TokenCategory.NameInitial }, tokens);

            // The single-letter selection above adds to tokens first; the base class then adds its
            // own selection to the same list.
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
        }


        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            // Joins the matched tokens' texts with single spaces. Both the exclusion and the
            // found-name checks below use this text.
            String namePartial = TokenHelper.GetCombinedText(searchResults.Match, " ", null, null, true, true, null, false);

            // A match is rejected as a whole if any of its tokens already carries PersonsName.
            foreach (var sequentialToken in searchResults.Match)
            {
                if (sequentialToken.HasCategory(TokenCategory.PersonsName))
                {
                    // a PersonsName is not a SimpleName, exclude it
                    return null;
                }
            }

            // The joined text must appear as separate words in one of the first-pass names;
            // otherwise there is no result.
            if (!LexicalSugar.ContainsAsSeparateWords(FoundPersonsNames, namePartial))
            {
                // not a match for any of the PersonNameResults that we were provided in our 
                // SimpleNameMatchers constructor, so do not attribute it as our result.
                return null;
            }
            else if (Shared.NameSingleWordExclusions.Contains(namePartial))
            {
                // A candidate listed in Shared.NameSingleWordExclusions is also rejected.
                return null;
            }
            // Tokens are tagged with PersonsName only after every check has passed, so rejected
            // matches leave their tokens untouched.
            Token.AddCategory(searchResults.Match, MatcherCategories);

            // The result copies the matched tokens into a new list, uses an empty string for the
            // second argument, uses the joined name as its text and has Info severity.
            return new TokenResult(new List<IToken>(searchResults.Match), string.Empty, namePartial, null, TokenResultSeverity.Info);
        }
    }

    /// <summary>
    /// First pass: builds the name trigger tree and matches full person names with the NamePatterns
    /// sequence set.
    /// </summary>
    public class PersonsNameMatcher : PatternMatcherBase
    {
        /// <summary>
        /// Hides the base Lock; this is the per-class object returned by LockingObject.
        /// </summary>
        new private static readonly object Lock = new object();

        // filtering criteria for NameSequenceMatchers
        private static readonly Dictionary<string, List<string>> EnforceCategories = new Dictionary<string, List<string>>() {
                                                                                        {TokenCategory.GivenName, new List<string>(){TokenCategory.Uppercase, TokenCategory.Capitalized, TokenCategory.MixedCase} },
                                                                                        {TokenCategory.Surname, new List<string>(){TokenCategory.Uppercase, TokenCategory.Capitalized, TokenCategory.MixedCase} }
                                                                                      };

        private static readonly HashSet<string> MatchCategories = new HashSet<string> { TokenCategory.PersonsName };

        /// <summary>
        /// Static tree shared by all instances and filled by BuildTriggers below.
        /// </summary>
        private static TextTreeNode _textTriggers;

        /// <summary>
        /// Static and created lazily by SequenceMatchers, so every instance uses the same
        /// NamePatterns matchers.
        /// </summary>
        static NameSequenceMatchers _matchers;
        protected override object LockingObject
        {
            get
            {
                return Lock;
            }
        }

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            HashSet<string> categoryNamesHashSet;
            HashSet<string> sourceHashSet;

            // PersonRelation - prefixes and suffixes
            categoryNamesHashSet = new HashSet<string> { TokenCategory.NamePrefix };
            // Prefixes and suffixes are merged one trigger at a time with no cache name, and each
            // is tagged with its own category.
            foreach (var trigger in Shared.NamePrefixes)
            {
                MergeTriggers(TextTriggers, trigger, categoryNamesHashSet, false, false, true, true, true, false);
            }

            categoryNamesHashSet = new HashSet<string> { TokenCategory.NameSuffix };
            foreach (var trigger in Shared.NameSuffixes)
            {
                MergeTriggers(TextTriggers, trigger, categoryNamesHashSet, false, false, true, true, true, false);
            }

            // GivenNames
            categoryNamesHashSet = new HashSet<string> { TokenCategory.GivenName };
            sourceHashSet = Shared.GivenNames;
            // Given names are merged as a whole set under the "GivenNames" cache name and the
            // current CacheVersion.
            MergeTriggers(CacheVersion, "GivenNames", TextTriggers, sourceHashSet, categoryNamesHashSet, true, false, true, true, true, false);

            // LastNames
            categoryNamesHashSet = new HashSet<string> { TokenCategory.Surname };
            sourceHashSet = Shared.LastNamesInclusive;
            // Surnames come from Shared.LastNamesInclusive and are cached under
            // "LastNamesInclusive".
            MergeTriggers(CacheVersion, "LastNamesInclusive", TextTriggers, sourceHashSet, categoryNamesHashSet, true, false, true, true, true, false);

            // SurnamesPrefixes
            categoryNamesHashSet = new HashSet<string> { TokenCategory.SurnamePrefix };
            // Surname prefixes are merged one at a time, like name prefixes and suffixes.
            foreach (var trigger in Shared.SurnamesPrefixes)
            {
                MergeTriggers(TextTriggers, trigger, categoryNamesHashSet, false, false, true, true, true, false);
            }
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // The first read creates the instance and every later read returns it.
                if (_matchers == null)
                {
                    _matchers = new NameSequenceMatchers();
                }
                return _matchers;
            }
        }

        protected override SearchCriteria SearchCriteria
        {
            get
            {
                return new SearchCriteria(EnforceCategories, true, null, false, null);
            }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
        {
            // find initials that are not recognizable by single character search, i.e. 'J.Jones'
            TokenSequenceMatcherPlus.SelectTokensWithExistingCategories(sortedTokensByCategory, TokenCategory.SingleLetter, new HashSet<string> { TokenCategory.Uppercase }, new HashSet<string> { TokenCategory.NameInitial }, tokens);

            // As in SimpleNameMatcher, the initial selection runs before the base class fills in
            // the rest of tokens.
            base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
        }
    }
    #endregion

    #region Microengines

    /// <summary>
    /// Runs both name passes on the document with Id 0 and stores their results on it.
    /// </summary>
    public class MicroEnginePersonsName : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var doc in response.Documents)
            {
                if (doc.Id == 0)
                {
                    // Reads the seeds by text and by category, the two the matchers take.
                    var entityDictAll = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);
                    var excludedDictAll = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenCategoryType);

                    // Only the text dictionary is checked; when it is null, an error is reported
                    // and the document gets no name results.
                    if (entityDictAll == null)
                    {
                        response.Messages.Add(new MicroEngineMessage
                        {
                            EngineName = GetMicroEngineType(),
                            Severity = Severity.Error,
                            Message = String.Format("Document: {0} - missing seed data", doc.Name)
                        });
                        continue;
                    }

                    // The same variable is passed by reference to both ProcessTokens calls, so the
                    // second pass continues from whatever value the first leaves.
                    int categoryId = 0;

                    // A new matcher is created for each document, but its trigger tree and
                    // sequence matchers are static and therefore shared.
                    var personsNameMatcher = new PersonsNameMatcher();

                    List<TokenResult> personsNameResults = personsNameMatcher.ProcessTokens(entityDictAll, excludedDictAll, ref categoryId, SpecializedTokenCategories.ExcludedFromResultsEmpty);

                    // The first-pass results limit the second pass, so these two steps cannot be
                    // swapped.
                    var simpleNameMatcher = new SimpleNameMatcher(personsNameResults);

                    List<TokenResult> simpleNameResults = simpleNameMatcher.ProcessTokens(entityDictAll, excludedDictAll, ref categoryId, SpecializedTokenCategories.ExcludedFromResultsEmpty);

                    doc.Matches.PersonSimpleNames = simpleNameResults;

                    doc.Matches.PersonNames = personsNameResults;
                    // Only the full names are registered; simple names are kept on the document
                    // alone.
                    RegisterPersonNames(response, doc, personsNameResults);
                }
            }
        }

        /// <summary>
        /// Registers under the PersonsName group's engine name and identifier, grouped by text. The
        /// property name comes from the lambda.
        /// </summary>
        internal static void RegisterPersonNames(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults)
        {
            response.Register(tokenResults, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.PersonsName].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.PersonsName].GroupNameId, Member.GetName(() => document.Matches.PersonNames), EResultGroupingType.Text, true);
        }

    }
    #endregion
}
