/*
 * Extends a token comparer with font, whitespace, tab and category constraints, and with
 * comparison state tied to a SearchContext. EqualsPlus compares the comparer against one
 * ISequentialTokenPlus inside a search context. HasResults, GetCompareResult,
 * GetTokenSelectionCriteria and ReleaseResult each take a SearchContext as well.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    public interface ITokenComparerPlus : ITokenComparer
    {
        bool Sequence { get; set; }
        bool StackResults { get; }
        EFontStyle FontStyle { get; set; }
        EFontUnderlineStyle FontUnderlineStyle { get; set; }
        string GetId();
        HashSet<string> SuggestedCategories { get; set; }
        /// <summary>
        /// These spacing and tab counts match same-named properties on ISequentialTokenPlus.
        /// </summary>
        int WhiteSpaceBeforeCount { get; set; }
        int WhiteSpaceAfterCount { get; set; }
        bool TabBefore { get; set; }
        bool TabAfter { get; set; }
        int TabBeforeCount { get; set; }
        int TabAfterCount { get; set; }
        bool CareAboutTabBefore { get; set; }
        bool CareAboutTabAfter { get; set; }
        HashSet<string> MatchClauses { get; set; }

        CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus tokenPlus);

        void ReleaseResult(SearchContext searchContext);
        bool HasResults(SearchContext searchContext);

        CompareResult GetCompareResult(SearchContext searchContext);

        TokenSelectionCriteria GetTokenSelectionCriteria(SearchContext searchContext);

        Dictionary<string, HashSet<string>> EnforcedCategories { get; set; }
        bool HasEnforcedCategories { get; }
        /// <summary>
        /// Callers that leave out the second argument pass true.
        /// </summary>
        bool MeetsEnforcedCategoriesCriteria(ISequentialTokenPlus token, bool returnThisIfNoEnforcedCategories = true);
    }
}
