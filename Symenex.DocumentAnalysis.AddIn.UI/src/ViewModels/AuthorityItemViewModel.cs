/*
 * Result item for table-of-authorities findings. It adds the authority category, TaCodeShortForm
 * and TaCodeLongForm to the base item, and copies all three from the API result once, at
 * construction.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AuthorityItemViewModel : ItemViewModel
    {
        public AuthorityItemViewModel(IResultItemContainer parent, Result apiResult, DashboardViewModelBase dashboard, IAnalysisContextWordUi analysisContext,
            string caption, IData data, IBookmarker bookmarker, MicroEngineGroup category, ILiveLinkService liveLink) : base(parent, apiResult,
            analysisContext, dashboard, caption, data, bookmarker, category, liveLink)
        {
            TableOfAuthoritiesCategory = apiResult.TableOfAuthoritiesCategory;
            TaCodeShortForm = apiResult.TaCodeShortForm;
            // The long form is taken from the result's Title, not from a field of its own.
            TaCodeLongForm = apiResult.Title;
        }

        /// <summary>
        /// Hides the base Create, so callers of this type's factory get an AuthorityItemViewModel.
        /// Its parameter order differs from the constructor's, and the arguments are reordered
        /// here.
        /// </summary>
        public static new ItemViewModel Create(Result apiResult, IAnalysisContextWordUi context, IResultItemContainer resultsViewModel, DashboardViewModelBase dashboard, string caption,
            IData data, IBookmarker bookmarker, MicroEngineGroup category, ILiveLinkService liveLink)
        {
            return new AuthorityItemViewModel(resultsViewModel, apiResult, dashboard, context, caption, data, bookmarker, category, liveLink);
        }

        public int TableOfAuthoritiesCategory { get; }
        public string TaCodeLongForm { get; set; }
        public string TaCodeShortForm { get; set; }
    }
}
