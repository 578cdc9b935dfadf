/*
 * Declares the Word analysis contract used by the UI: a client that runs an analysis and a context
 * that exposes its results to view models. PerformAnalysis returns a Task of
 * IAnalysisContextWordUi, so callers await the analysis and then query that context for features,
 * categories, results and ranges. The context also turns a raw API Result into an ItemViewModel
 * bound to a container, dashboard and group. GetResultState reports a GUI state and a severity
 * through out parameters. ReferenceType lists the kinds of reference the UI tells apart.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.Core.Common;
using Document = Microsoft.Office.Interop.Word.Document;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.Api
{
    public interface IAnalysisClientWordUi : IAnalysisClientWord, IAnalysisClient
    {
        /// <summary>
        /// Only the parameters up to dispatcher are required. The rest default as follows: range to
        /// null, partialScan and isForcedStoryType to false, forcedStoryType to EStoryType.Unknown,
        /// and analysisLanguage to "EN". A plain call therefore analyses with those values.
        /// </summary>
        Task<IAnalysisContextWordUi> PerformAnalysis(
                                    Document document, 
                                    List<DocumentXml> documentXmlList, 
                                    EProductType product, 
                                    bool showHiddenText, 
                                    ETrackChangesView trackChangesView, 
                                    string appVersion,
                                    string internalClientVersion,
                                    List<string> hiddenTileIds, 
                                    AnalysisResultSet resultSet, 
                                    List<WordCategoryInfo> categoryInfo, 
                                    Dispatcher dispatcher,
                                    Range range = null,
                                    bool partialScan = false, 
                                    bool isForcedStoryType = false,
                                    EStoryType forcedStoryType = EStoryType.Unknown,
                                    string analysisLanguage = "EN");
    }

    public interface IAnalysisContextWordUi : IAnalysisContextWord, IAnalysisContext
    {
        List<ReferenceTreeViewItem> ReferencesTree { get;}
        IEnumerable<MicroEngineTile> Features { get; }

        /// <summary>
        /// A HashSet, so each group name is held at most once and membership checks are cheap.
        /// </summary>
        HashSet<string> MultiFixGroups { get; }

        DocumentNavigation Navigation { get; }

        ItemViewModel ItemForApiResult(
            Result apiResult, 
            IResultItemContainer container, 
            DashboardViewModelBase dashboard,
            MicroEngineGroup group, 
            string featureName);

        /// <summary>
        /// Both values come from the same feature name and result. C# requires any implementation
        /// to assign both out parameters before it returns.
        /// </summary>
        void GetResultState(
            string featureName, 
            Result apiResult,
            out EGuiState guiState, 
            out Severity severity);

        bool HaveFeature(string featureId);
        bool HaveCategory(string featureId, string categoryName);
        IEnumerable<string> CategoriesForFeature(string featureId);
        /// <summary>
        /// Converts a pair of DocumentPoint positions into a Word Range, so result coordinates can
        /// be used for editing and selection.
        /// </summary>
        Range CreateRange(DocumentPoint startPoint, DocumentPoint endPoint);
        List<Result> ApiResultsForCategory(string feature, string category);
    }

    public enum ReferenceType
    {
        Unknown,
        Numbering,
        TargetAuto,
        TargetTyped,
        TargetInlineAuto,
        TargetInlineTyped,
        SourceAuto,
        SourceTyped,
        SourceAppended,
        TermDefinition,
        Definition,
        /// <summary>
        /// Only the two source kinds, auto and typed, have a variant for an invalid field code.
        /// </summary>
        SourceAutoWithInvalidFieldCode,
        SourceTypedWithInvalidFieldCode
    }
}
