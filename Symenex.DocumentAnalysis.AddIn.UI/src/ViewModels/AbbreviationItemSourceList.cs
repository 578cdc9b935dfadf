/*
 * Specialises the source list for abbreviation results by overriding the factory method, so the
 * sources it builds are AbbreviationSourceViewModel instances with every argument passed through
 * unchanged.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AbbreviationItemSourceList : ItemSourceList
    {
        /// <summary>
        /// Adds no state of its own; item and apiResult go straight to the base constructor.
        /// </summary>
        public AbbreviationItemSourceList(ItemViewModel item, Result apiResult) : base(item, apiResult)
        {
        }

        protected override SourceViewModel CreateViewModel(Dictionary<int, Token> allDocumentTokens, DocumentNavigation navigation, Source source, Result apiResult,
            IBookmarker bookmarker, bool isDoubleHighlight)
        {
            return new AbbreviationSourceViewModel(allDocumentTokens, navigation, source, apiResult, bookmarker, isDoubleHighlight);
        }
    }
}
