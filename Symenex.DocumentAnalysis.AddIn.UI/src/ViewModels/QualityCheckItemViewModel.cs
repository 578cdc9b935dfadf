/*
 * Item view model for an abbreviations result. It passes the parent results view and that view's
 * dashboard to the base, and uses an AbbreviationItemSourceList for its sources. As its fix tool
 * it offers the abbreviation fix panel only when the item has abbreviation issues, and falls back
 * to the base tool otherwise.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class QualityCheckItemViewModel : ItemViewModel
    {
        /// <summary>
        /// Kept because the abbreviation fix panel needs the parent results view in addition to the
        /// document, live link and dashboard.
        /// </summary>
        private readonly AbbreviationsResultsViewModel _parentViewModel;

        public QualityCheckItemViewModel(AbbreviationsResultsViewModel parent, Result apiResult, IAnalysisContextWordUi analysisContext,
                                         string caption, IData data, IBookmarker bookmarker, MicroEngineGroup category, LiveLink.ILiveLinkService liveLink, ItemSourceList sourceList = null)
            : base(parent, apiResult, analysisContext, parent.Dashboard, caption, data, bookmarker, category, liveLink, sourceList)
        {
            _parentViewModel = parent;
        }
        
        protected override ItemSourceList CreateSourceList()
        {
            return new AbbreviationItemSourceList(this, ApiResult);
        }

        protected override IFixTool CreateFixTool()
        {
            if (!HasAbbreviationIssues)
            {
                return base.CreateFixTool();
            }
            return new FixAbbreviationsPanelViewModel(Document, this, LiveLink, Dashboard, _parentViewModel);
        }

    }
}
