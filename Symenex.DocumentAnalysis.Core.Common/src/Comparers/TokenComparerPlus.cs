/*
 * Extends TokenComparer to test one ISequentialTokenPlus against configured criteria (wildcard,
 * texts, categories, excluded categories, text length, whitespace and tab counts and flags) and
 * records the outcome per comparer instance in a SearchContext. EqualsPlus runs Compare, also
 * flags a sequential full match as partial, then pushes any non-NoMatch result. The context keeps
 * a last result and, when StackResults is on, a list of results, both keyed by this instance's
 * GUID; the protected helpers push, pop, overwrite or reset entries in that list.
 * MeetsEnforcedCategoriesCriteria is a separate check in which a token's category can require
 * further categories, and ToString builds a text summary of every criterion that is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public class TokenComparerPlus : TokenComparer, ITokenComparerPlus
    {
        #region Private Member Fields

        /// <summary>
        /// Backing field for Sequence. Setting it through the property to true also turns
        /// StackResults on.
        /// </summary>
        private bool _sequence;
        /// <summary>
        /// A fresh GUID for each instance. It keys this comparer's last result, result list and
        /// state in a SearchContext, so comparers that share one context never see each other's
        /// entries.
        /// </summary>
        private readonly string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Custom selection criteria returned by GetTokenSelectionCriteria and written into
        /// ToString. Null means no custom criteria, and ToString then adds none of their codes.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields",
            Justification = "Used in Serialization and does so by reflection.")]
#pragma warning disable 414
        protected TokenSelectionCriteria TokenSelectionCriteriaCustom;
#pragma warning restore 414

        #endregion Private Member Fields

        #region Contructor(s)

        /// <summary>
        /// Every constructor passes its matching criteria to the base, stores StackResults, and
        /// ends with InitiatePlusProperties so that the font criteria start at None.
        /// </summary>
        public TokenComparerPlus(string[] categories, bool stackResults = false) : base(categories)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        public TokenComparerPlus(HashSet<string> categories, bool stackResults = false) : base(categories)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        public TokenComparerPlus(bool compareToText, HashSet<string> texts, bool stackResults = false) 
            : base(compareToText, texts)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        public TokenComparerPlus(bool compareToText, string[] categories, bool stackResults = false) 
            : base(compareToText, categories)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        public TokenComparerPlus(string category, bool stackResults = false) : base(category)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        /// <summary>
        /// Sequence is assigned after StackResults, and its setter forces StackResults on. So
        /// sequence = true stacks results even when stackResults is false.
        /// </summary>
        public TokenComparerPlus(bool compareToText, string category, bool optional = false, bool sequence = false,
            bool stackResults = false) : base(compareToText, category, optional)
        {
            StackResults = stackResults;
            Sequence = sequence;
            InitiatePlusProperties();
        }

        /// <summary>
        /// Optional is assigned here instead of being passed to the base. The values array is
        /// params, so it must be the last argument.
        /// </summary>
        public TokenComparerPlus(bool compareToText, bool optional, bool sequence, bool stackResults = false, 
            params string[] values) : base(compareToText, values)
        {
            StackResults = stackResults;
            Optional = optional;
            Sequence = sequence;
            InitiatePlusProperties();
        }

        public TokenComparerPlus(StringComparison stringComparison, bool stackResults = false, params string[] values) 
            : base(stringComparison, values)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        public TokenComparerPlus(StringComparison stringComparison, HashSet<string> texts, bool stackResults = false)
            : base(stringComparison, texts)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        public TokenComparerPlus(string value, StringComparison stringComparison,
            bool optional = false, bool stackResults = false) : base(value, stringComparison, optional)
        {
            StackResults = stackResults;
            InitiatePlusProperties();
        }

        #endregion Contructor(s)

        #region Public Properties

        #region public new bool Sequence { get; set; }

        /// <summary>
        /// Hides the base Sequence with new, so code that holds the object as the base type reads
        /// and writes the base member and skips this setter. Setting false leaves StackResults as
        /// it was.
        /// </summary>
        public new bool Sequence
        {
            get { return _sequence; }
            set
            {
                _sequence = value;
                if (value)
                    StackResults = true;
            }
        }

        #endregion public new bool Sequence { get; set; }

        #region public Dictionary<string, HashSet<string>> EnforcedCategories { get; set; }

        /// <summary>
        /// Maps a category to the categories a token must also carry when it has that key category.
        /// MeetsEnforcedCategoriesCriteria applies this only to keys that are also in Categories.
        /// </summary>
        public Dictionary<string, HashSet<string>> EnforcedCategories { get; set; }

        #endregion public Dictionary<string, HashSet<string>> EnforcedCategories { get; set; }

        #region public bool EnforceCategoriesForPunctuation { get; set; }

        /// <summary>
        /// When false, tokens whose text is punctuation are exempt from the enforced category
        /// check.
        /// </summary>
        public bool EnforceCategoriesForPunctuation { get; set; }

        #endregion public bool EnforceCategoriesForPunctuation { get; set; }

        #region public int WhiteSpaceBeforeCount { get; set; }

        /// <summary>
        /// Required count of whitespace before the token. Zero or less turns the check off; see
        /// MeetsWhitespaceBeforeRequirement for how a token count of zero is treated.
        /// </summary>
        public int WhiteSpaceBeforeCount { get; set; }

        #endregion public int WhiteSpaceBeforeCount { get; set; }

        #region public int WhiteSpaceAfterCount { get; set; }

        public int WhiteSpaceAfterCount { get; set; }

        #endregion public int WhiteSpaceAfterCount { get; set; }

        #region public bool TabBefore { get; set; }

        public bool TabBefore { get; set; }

        #endregion public bool TabBefore { get; set; }

        #region public bool TabAfter { get; set; }

        public bool TabAfter { get; set; }

        #endregion public bool TabAfter { get; set; }

        #region public int TabBeforeCount { get; set; }

        /// <summary>
        /// Minimum count, not an exact count. With 2, a token with 2 or 3 tabs before it passes and
        /// one with 1 fails. Zero or less turns the check off.
        /// </summary>
        public int TabBeforeCount { get; set; }

        #endregion public int TabBeforeCount { get; set; }

        #region public int TabAfterCount { get; set; }

        public int TabAfterCount { get; set; }

        #endregion public int TabAfterCount { get; set; }

        #region public bool CareAboutTabBefore { get; set; }

        /// <summary>
        /// Only when this is true must token.HasTabBefore equal TabBefore; otherwise TabBefore is
        /// ignored in matching.
        /// </summary>
        public bool CareAboutTabBefore { get; set; }

        #endregion public bool CareAboutTabBefore { get; set; }

        #region public bool CareAboutTabAfter { get; set; }

        public bool CareAboutTabAfter { get; set; }

        #endregion public bool CareAboutTabAfter { get; set; }

        #region public HashSet<string> MatchClauses { get; set; }

        public HashSet<string> MatchClauses { get; set; }

        #endregion public HashSet<string> MatchClauses { get; set; }

        #endregion Public Properties

        #region Public Methods

        #region public bool EqualsText(string textToMatch)
        /// <summary>
        /// Returns false if the textToMatch parameter is null or empty.  Also returns false if the member field Texts is 
        /// null or empty.  Otherwise returns the results of the Texts.Contains(textToMatch) method.
        /// </summary>
        /// <param name="textToMatch"></param>
        /// <returns></returns>
        public bool EqualsText(string textToMatch)
        {
            if (String.IsNullOrEmpty(textToMatch) || Texts == null || Texts.Count == 0)
                return false;
            return Texts.Contains(textToMatch);
        }

        #endregion public bool EqualsText(string textToMatch)

        #region public virtual CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)

        /// <summary>
        /// Returns CompareResult.FullMatch if the token object passed in this method is equivalent to the instance.  
        /// Test equivalence by analysis of the member fields.
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            // Compare returns FullMatch or NoMatch; the flag below may widen a FullMatch to
            // FullMatch | PartialMatch.
            CompareResult compareResult = Compare(token);

            //if sequential, let's mark this as a partial match also so the StackResults will find this a partial match
            if (Sequence && compareResult == CompareResult.FullMatch)
                compareResult |= CompareResult.PartialMatch;
            // A NoMatch is never pushed, so a miss leaves both the stack and the last result from
            // the previous match in place.
            PushResultIfMatch(searchContext, compareResult);
            return compareResult;
        }

        #endregion public virtual CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)

        #region private CompareResult Compare(ISequentialTokenPlus token)

        /// <summary>
        /// Works in two stages. A gate on whitespace presence and exact text length comes first.
        /// Then the content test checks excluded categories, then wildcard, then texts, then
        /// categories. A FullMatch must also pass the whitespace count and tab checks below.
        /// </summary>
        private CompareResult Compare(ISequentialTokenPlus token)
        {
            if (token == null)
                return CompareResult.NoMatch;

            var compareResult = CompareResult.FullMatch;

            // TextMustBeThisLength of zero or less disables the length test. With 3, "abc" passes
            // and "abcd" fails.
            if ((CareAboutWhiteSpaceBefore == false || WhiteSpaceBeforeMustMatchThis == token.HasWhiteSpaceBefore) &&
                (CareAboutWhiteSpaceAfter == false || WhiteSpaceAfterMustMatchThis == token.HasWhiteSpaceAfter) &&
                (TextMustBeThisLength <= 0 || token.Text.Length == TextMustBeThisLength))
            {
                // Excluded categories are checked before IsWildcard, so a wildcard comparer still
                // rejects a token in NotCategories.
                if (NotCategories != null && token.HasCategory(NotCategories))
                    compareResult = CompareResult.NoMatch;
                else if (IsWildcard)
                    compareResult = CompareResult.FullMatch;
                else if (Texts != null)
                {
                    if (!EqualsText(token.Text))
                        compareResult = CompareResult.NoMatch;
                    else if (MustContainBothCategoryAndText)
                        compareResult = token.HasCategory(Categories) ? CompareResult.FullMatch : CompareResult.NoMatch;
                }
                else
                    compareResult = token.HasCategory(Categories) ? CompareResult.FullMatch : CompareResult.NoMatch;
            }
            else
                compareResult = CompareResult.NoMatch;

            // These finer checks run only after a FullMatch; the first one that fails turns the
            // result into NoMatch.
            if (compareResult == CompareResult.FullMatch)
            {
                if (!MeetsWhitespaceBeforeRequirement(token))
                    compareResult = CompareResult.NoMatch;
                else if (!MeetsWhitespaceAfterRequirement(token))
                    compareResult = CompareResult.NoMatch;
                else if (TabBeforeCount > 0 && token.TabBeforeCount < TabBeforeCount)
                    compareResult = CompareResult.NoMatch;
                else if (TabAfterCount > 0 && token.TabAfterCount < TabAfterCount)
                    compareResult = CompareResult.NoMatch;
                else if (CareAboutTabBefore && token.HasTabBefore != TabBefore)
                    compareResult = CompareResult.NoMatch;
                else if (CareAboutTabAfter && token.HasTabAfter != TabAfter)
                    compareResult = CompareResult.NoMatch;
            }

            return compareResult;
        }

        #endregion private CompareResult Compare(ISequentialTokenPlus token)

        #region private bool MeetsWhitespaceBeforeRequirement(ISequentialTokenPlus token)

        /// <summary>
        /// Passes when no count is required. A token count of zero is accepted only when exactly 1
        /// is required. A positive token count must equal the required count. Examples: required 1,
        /// token 0 passes; required 2, token 0 fails; required 2, token 3 fails; required 2, token
        /// 2 passes. A negative token count falls through both branches and passes.
        /// </summary>
        private bool MeetsWhitespaceBeforeRequirement(ISequentialTokenPlus token)
        {
            if (WhiteSpaceBeforeCount > 0)
            {
                if (token.WhiteSpaceBeforeCount == 0)
                {
                    if (WhiteSpaceBeforeCount != 1)
                        return false;
                }
                else if (token.WhiteSpaceBeforeCount > 0 && WhiteSpaceBeforeCount != token.WhiteSpaceBeforeCount)
                    return false;
            }
            return true;
        }

        #endregion private bool MeetsWhitespaceBeforeRequirement(ISequentialTokenPlus token)

        #region private bool MeetsWhitespaceAfterRequirement(ISequentialTokenPlus token)

        /// <summary>
        /// Mirror of MeetsWhitespaceBeforeRequirement for whitespace after the token, with the same
        /// rules and the same examples.
        /// </summary>
        private bool MeetsWhitespaceAfterRequirement(ISequentialTokenPlus token)
        {
            if (WhiteSpaceAfterCount > 0)
            {
                if (token.WhiteSpaceAfterCount == 0)
                {
                    if (WhiteSpaceAfterCount != 1)
                        return false;
                }
                else if (token.WhiteSpaceAfterCount > 0 && WhiteSpaceAfterCount != token.WhiteSpaceAfterCount)
                    return false;
            }
            return true;
        }

        #endregion private bool MeetsWhitespaceAfterRequirement(ISequentialTokenPlus token)

        #region protected T GetState<T>(SearchContext searchContext) where T : class, new()

        /// <summary>
        /// Gets state from the SearchContext object (and creates an instance of T if necessary, stores it in the 
        /// SearchContext.)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="searchContext"></param>
        /// <returns></returns>
        protected T GetState<T>(SearchContext searchContext) where T : class, new()
        {
            var state = searchContext.GetState(_id) as T;
            if (state == null)
            {
                state = new T();
                searchContext.SetState(_id, state);
            }
            return state;
        }

        #endregion protected T GetState<T>(SearchContext searchContext) where T : class, new()

        #region protected List<CompareResult> GetResults(SearchContext searchContext)

        /// <summary>
        /// Returns null when results are not stacked or there is no context, so callers must check
        /// for null before indexing.
        /// </summary>
        protected List<CompareResult> GetResults(SearchContext searchContext)
        {
            if (StackResults && searchContext != null)
                return searchContext.GetResults(_id);
            return null;
        }

        #endregion protected List<CompareResult> GetResults(SearchContext searchContext)

        #region public CompareResult GetCompareResult(SearchContext searchContext)

        /// <summary>
        /// Reads the last result whatever StackResults is, because PushResultIfMatch and the
        /// helpers below set it in both modes.
        /// </summary>
        public CompareResult GetCompareResult(SearchContext searchContext)
        {
            if (searchContext != null)
                return searchContext.GetLastResult(_id);
            return CompareResult.NoMatch;
        }

        #endregion public CompareResult GetCompareResult(SearchContext searchContext)

        #region public virtual void ReleaseAllResults(SearchContext searchContext)

        /// <summary>
        /// Resets the last result to NoMatch. When stacking, it also empties the context's list in
        /// place, so the list object itself stays registered under _id.
        /// </summary>
        public virtual void ReleaseAllResults(SearchContext searchContext)
        {
            if (searchContext != null)
            {
                searchContext.SetLastResult(_id, CompareResult.NoMatch);
                if (StackResults)
                {
                    var results = searchContext.GetResults(_id);
                    if (results != null)
                        results.Clear();
                }
            }
        }

        #endregion public virtual void ReleaseAllResults(SearchContext searchContext)

        #region protected void SetLastResult(SearchContext searchContext, CompareResult result)

        /// <summary>
        /// Overwrites the top of the stack instead of pushing a new entry. With an empty stack,
        /// only the last result is updated.
        /// </summary>
        protected void SetLastResult(SearchContext searchContext, CompareResult result)
        {
            if (searchContext != null)
            {
                searchContext.SetLastResult(_id, result);
                if (StackResults)
                {
                    var results = searchContext.GetResults(_id);
                    if (results != null && results.Count > 0)
                        results[results.Count - 1] = result;
                }
            }
        }

        #endregion protected void SetLastResult(SearchContext searchContext, CompareResult result)

        #region protected bool ChangeResults(SearchContext searchContext, int startingIndex, int endingIndex, CompareResult result)

        /// <summary>
        /// Sets every entry from startingIndex through endingIndex, both inclusive, to result. It
        /// returns false and changes nothing when the range falls outside the list. Example: with 4
        /// results and the range 1 to 3, entries 1, 2 and 3 change, and because 3 is the top, the
        /// last result changes too. If startingIndex is greater than endingIndex, no entry changes
        /// but the method still returns true.
        /// </summary>
        protected bool ChangeResults(SearchContext searchContext, int startingIndex, int endingIndex, CompareResult result)
        {
            if (!StackResults || searchContext == null)
                return false;

            var retValue = false;
            var results = searchContext.GetResults(_id);
            if (results != null && results.Count > 0 && startingIndex >= 0 && endingIndex < results.Count)
            {
                for (var i = startingIndex; i <= endingIndex; i++)
                    results[i] = result;
                if (endingIndex == results.Count - 1)
                    searchContext.SetLastResult(_id, result);
                retValue = true;
            }

            return retValue;
        }

        #endregion protected bool ChangeResults(SearchContext searchContext, int startingIndex, int endingIndex, CompareResult result)

        #region protected bool ChangeAllResults(SearchContext searchContext, CompareResult result)

        /// <summary>
        /// Changes all results up to the current result in the stack to the designated result.
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected bool ChangeAllResults(SearchContext searchContext, CompareResult result)
        {
            // The last result is set even when the stack is missing or empty. In that case the
            // method returns false: an empty list gives endingIndex -1, which ChangeResults
            // rejects through its Count check.
            if (searchContext == null)
                return false;
            searchContext.SetLastResult(_id, result);
            var results = searchContext.GetResults(_id);
            return results != null && ChangeResults(searchContext, 0, results.Count - 1, result);
        }

        #endregion protected bool ChangeAllResults(SearchContext searchContext, CompareResult result)

        #region protected bool ChangeResultsUpTo(SearchContext searchContext, int endingIndex, CompareResult result)

        /// <summary>
        /// Changes all results up to (and including) the endingIndex properyt to the designated result.
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="endingIndex"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected bool ChangeResultsUpTo(SearchContext searchContext, int endingIndex, CompareResult result)
        {
            // Same as ChangeResults with the start fixed at 0. The last result changes only when
            // endingIndex is the top of the stack.
            return StackResults && searchContext != null && searchContext.GetResults(_id) != null &&
                   ChangeResults(searchContext, 0, endingIndex, result);
        }

        #endregion protected bool ChangeResultsUpTo(SearchContext searchContext, int endingIndex, CompareResult result)

        #region protected void ResetLastFullMatch(SearchContext searchContext)

        /// <summary>
        /// Scans from the top down for the most recent entry with the FullMatch bit set, which
        /// includes FullMatch | PartialMatch, and sets only that entry to NoMatch. Example: [Full,
        /// Partial, Full|Partial] becomes [Full, Partial, NoMatch]. The last result is not updated.
        /// </summary>
        protected void ResetLastFullMatch(SearchContext searchContext)
        {
            if (StackResults && searchContext != null)
            {
                var results = searchContext.GetResults(_id);
                if (results != null && results.Count > 0)
                {
                    for (var i = results.Count - 1; i >= 0; i--)
                    {
                        if ((results[i] & CompareResult.FullMatch) > 0)
                        {
                            results[i] = CompareResult.NoMatch;
                            return;
                        }
                    }
                }
            }
        }

        #endregion protected void ResetLastFullMatch(SearchContext searchContext)

        #region protected void PushResultIfMatch(SearchContext searchContext, CompareResult result)

        /// <summary>
        /// Adds to the list only when stacking, but records the last result in either mode, so
        /// GetCompareResult still works without a stack.
        /// </summary>
        protected void PushResultIfMatch(SearchContext searchContext, CompareResult result)
        {
            if (searchContext != null && result != CompareResult.NoMatch)
            {
                if (StackResults)
                {
                    var results = searchContext.GetResults(_id);
                    if (results != null)
                        results.Add(result);
                }
                searchContext.SetLastResult(_id, result);
            }
        }

        #endregion protected void PushResultIfMatch(SearchContext searchContext, CompareResult result)

        #region public virtual void ReleaseResult(SearchContext searchContext)

        /// <summary>
        /// Pops the top result and makes the new top the last result. Example: [Partial, Full]
        /// becomes [Partial] with last result Partial, and an emptied stack leaves the last result
        /// at NoMatch. Unlike HasResults, it does not check StackResults and acts on any list the
        /// context returns.
        /// </summary>
        public virtual void ReleaseResult(SearchContext searchContext)
        {
            if (searchContext != null)
            {
                searchContext.SetLastResult(_id, CompareResult.NoMatch);
                var results = searchContext.GetResults(_id);
                if (results != null)
                {
                    if (results.Count > 0)
                        results.RemoveAt(results.Count - 1);
                    if (results.Count > 0)
                        searchContext.SetLastResult(_id, results[results.Count - 1]);
                }
            }
        }

        #endregion public virtual void ReleaseResult(SearchContext searchContext)

        #region public bool HasResults(SearchContext searchContext)

        /// <summary>
        /// Reports false when not stacking, even if the context holds a list for this id.
        /// </summary>
        public bool HasResults(SearchContext searchContext)
        {
            if (searchContext != null && StackResults)
            {
                var results = searchContext.GetResults(_id);
                return results != null && results.Count > 0;
            }
            return false;
        }

        #endregion public bool HasResults(SearchContext searchContext)

        #region public int GetResultsCount(SearchContext searchContext)

        /// <summary>
        /// Returns 0 when not stacking or when the context has no list for this id.
        /// </summary>
        public int GetResultsCount(SearchContext searchContext)
        {
            var retValue = 0;
            if (searchContext != null && StackResults)
            {
                var results = searchContext.GetResults(_id);
                if (results != null)
                    retValue = results.Count;
            }
            return retValue;
        }

        #endregion public int GetResultsCount(SearchContext searchContext)

        #endregion Public Methods

        #region Plus Area

        #region Plus Member Properties

        #region Private Member Methods

        /// <summary>
        /// Starting the font criteria at None lets ToString and Clone tell which of them were set.
        /// </summary>
        private void InitiatePlusProperties()
        {
            FontStyle = EFontStyle.None;
            FontUnderlineStyle = EFontUnderlineStyle.None;
            FontEffect = EFontEffect.None;
        }

        #endregion Private Member Methods

        #region Public Properties

        #region EFontStyle FontStyle { get; set; }

        public EFontStyle FontStyle { get; set; }

        #endregion EFontStyle FontStyle { get; set; }

        #region EFontUnderlineStyle FontUnderlineStyle { get; set; }

        public EFontUnderlineStyle FontUnderlineStyle { get; set; }

        #endregion EFontUnderlineStyle FontUnderlineStyle { get; set; }

        #region EFontEffect FontEffect { get; set; }

        public EFontEffect FontEffect { get; set; }

        #endregion EFontEffect FontEffect { get; set; }

        #region public HashSet<string> SuggestedCategories { get; set; }

        public HashSet<string> SuggestedCategories { get; set; }

        #endregion public HashSet<string> SuggestedCategories { get; set; }

        #endregion Public Properties

        #endregion Plus Member Properties

        #region Plus Member Methods

        public string GetId()
        {
            return new StringBuilder().ToString();
        }

        /// <summary>
        /// Starts from the base text, always built with ignoreOptional true, and appends a short
        /// code for each criterion that holds a value. Zero counts, false flags, None font values
        /// and a null custom criteria add nothing. Optional formatting is applied once at the end
        /// to the whole string, following ignoreOptional.
        /// </summary>
        public override string ToString(bool ignoreOptional)
        {
            var value = new StringBuilder(base.ToString(true));
            GetCriteria(value, EnforcedCategories, "EC", false);
            GetCriteria(value, SuggestedCategories, "SC", false);
            // The text comparison mode is written only when there are texts for it to apply to.
            if (Texts != null && Texts.Count > 0)
                GetCriteria(value, TextComparison.ToString(), "TC");
            if (EnforceCategoriesForPunctuation)
                GetCriteria(value, EnforceCategoriesForPunctuation.ToString(), "ECP");
            if (WhiteSpaceBeforeCount > 0)
                GetCriteria(value, WhiteSpaceBeforeCount.ToString(), "WSBC");
            if (WhiteSpaceAfterCount > 0)
                GetCriteria(value, WhiteSpaceAfterCount.ToString(), "WSAC");
            if (TabBeforeCount > 0)
                GetCriteria(value, TabBeforeCount.ToString(), "TBC");
            if (TabAfterCount > 0)
                GetCriteria(value, TabAfterCount.ToString(), "TAC");
            if (TabBefore)
                GetCriteria(value, "TB");
            if (TabAfter)
                GetCriteria(value, "TA");

            if (TokenSelectionCriteriaCustom != null)
            {
                if (TokenSelectionCriteriaCustom.PunctuationIgnored)
                    GetCriteria(value, "SCPI");
                if (TokenSelectionCriteriaCustom.SingleLineRestriction)
                    GetCriteria(value, "SCSLR");

                GetCriteria(value, TokenSelectionCriteriaCustom.CategoriesIgnored, "SCCI", false);
                GetCriteria(value, TokenSelectionCriteriaCustom.PunctuationIgnoredExceptions, "SCPIE", false);
            }

            if (FontStyle != EFontStyle.None)
                GetCriteria(value, FontStyle.ToString(), "FS");
            if (FontUnderlineStyle != EFontUnderlineStyle.None)
                GetCriteria(value, FontUnderlineStyle.ToString(), "FUS");
            if (FontEffect != EFontEffect.None)
                GetCriteria(value, FontEffect.ToString(), "FE");

            return ApplyOptionalFormattingIfRequired(value, ignoreOptional);
        }

        /// <summary>
        /// The parameterless form keeps optional formatting, since it passes false.
        /// </summary>
        public override string ToString()
        {
            return ToString(false);
        }
        #endregion Plus Member Methods

        #region Plus Overriden Methods

        #region public override object Clone()

        /// <summary>
        /// The clone gets a new outer EnforcedCategories dictionary. The HashSet values are the
        /// same instances, so changing a set in one comparer changes it in the other. Font values
        /// are assigned only when they are not None.
        /// </summary>
        public override object Clone()
        {
            var comparer = (TokenComparerPlus)base.Clone();

            if (EnforcedCategories != null)
                comparer.EnforcedCategories = new Dictionary<string, HashSet<string>>(EnforcedCategories);

            if (FontStyle != EFontStyle.None)
                comparer.FontStyle = FontStyle;
            if (FontUnderlineStyle != EFontUnderlineStyle.None)
                comparer.FontUnderlineStyle = FontUnderlineStyle;
            if (FontEffect != EFontEffect.None)
                comparer.FontEffect = FontEffect;

            return comparer;
        }

        #endregion public override object Clone()

        #region public static new List<ITokenComparerPlus> CloneComparers(List<ITokenComparerPlus> comparersToClone)

        /// <summary>
        /// A null list returns null. Otherwise each element is cloned through its own Clone in the
        /// original order; a clone that is not an ITokenComparerPlus is added as null by the as
        /// cast.
        /// </summary>
        public static new List<ITokenComparerPlus> CloneComparers(List<ITokenComparerPlus> comparersToClone)
        {
            List<ITokenComparerPlus> results = null;
            if (comparersToClone != null)
            {
                results = new List<ITokenComparerPlus>();
                foreach (var comparer in comparersToClone)
                {
                    var newComparer = comparer.Clone() as ITokenComparerPlus;
                    results.Add(newComparer);
                }
            }

            return results;
        }

        #endregion public static new List<ITokenComparerPlus> CloneComparers(List<ITokenComparerPlus> comparersToClone)

        #endregion Plus Overriden Methods

        #endregion Plus Area

        #region Implementation of ITokenComparerPlus

        #region public virtual TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)

        /// <summary>
        /// Ignores searchContext here and returns the custom criteria, which may be null; overrides
        /// can choose criteria per context.
        /// </summary>
        public virtual TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)
        {
            return TokenSelectionCriteriaCustom;
        }

        #endregion public virtual TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext)

        #region public bool HasEnforcedCategories { get; }

        public bool HasEnforcedCategories
        {
            get
            {
                if (EnforcedCategories != null && EnforcedCategories.Count > 0)
                    return true;
                return false;
            }
        }

        #endregion public bool HasEnforcedCategories { get; }

        #region public bool StackResults { get; }

        /// <summary>
        /// The setter is private: only the constructors and the Sequence setter turn stacking on.
        /// </summary>
        public bool StackResults { get; private set; }

        #endregion public bool StackResults { get; }

        #region public bool MeetsEnforcedCategoriesCriteria(ISequentialTokenPlus token, bool returnThisIfNoEnforcedCategories = true)

        /// <summary>
        /// Returns false for a null token or for a tab mismatch when CareAboutTabBefore or
        /// CareAboutTabAfter is set, whatever the default. Otherwise it starts from
        /// returnThisIfNoEnforcedCategories and, for each non-empty key that is in Categories and
        /// on the token, requires the token to carry the mapped set, stopping at the first failure.
        /// Example: Categories {Noun}, EnforcedCategories {Noun: {Proper}}. A Noun token without
        /// Proper gives false; a token without Noun gives the default.
        /// </summary>
        public bool MeetsEnforcedCategoriesCriteria(ISequentialTokenPlus token, bool returnThisIfNoEnforcedCategories = true)
        {
            const bool retValue = false;

            if (token == null || (CareAboutTabAfter && token.HasTabAfter != TabAfter) ||
                (CareAboutTabBefore && token.HasTabBefore != TabBefore))
                return retValue;

            var metsCriteria = returnThisIfNoEnforcedCategories;
            if (HasEnforcedCategories && Categories != null && Categories.Count > 0)
            {
                // Punctuation skips the enforced check and gets the default, unless
                // EnforceCategoriesForPunctuation is set.
                if (!EnforceCategoriesForPunctuation && StringHelper.IsPunctuation(token.Text))
                    return metsCriteria; // leave it be

                // Iterate each category and see if the token has that for which we care.
                foreach (var category in EnforcedCategories.Keys)
                {
                    if (!String.IsNullOrEmpty(category) && Categories.Contains(category) && token.HasCategory(category))
                    {
                        metsCriteria = token.HasCategory(EnforcedCategories[category]);
                        if (!metsCriteria)
                            break;
                    }
                }
            }
            return metsCriteria;
        }

        #endregion public bool MeetsEnforcedCategoriesCriteria(ISequentialTokenPlus token, bool returnThisIfNoEnforcedCategories = true)

        #endregion Implementation of ITokenComparerPlus
    }
}
