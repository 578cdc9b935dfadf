using System;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>A view that owns a right-hand pane: the pane is driven through its notifier.</summary>
    public interface IView
    {
        /// <summary>
        /// The ribbon reaches the pane only through this notifier.
        /// </summary>
        IViewNotifier Notifier { get; }
    }

    /// <summary>What the ribbon asks of a window's right-hand pane.</summary>
    public interface IViewNotifier
    {
        void ContextChanged(Context context);
        void ExecuteRemoveHyperlink();
        void GetDocumentContent(Context context, string sourcePath, PreferenceCallerType callerType);
        void HideProgressBaronRightPane();
        void OpenFormsRhp(bool paneVisible);
        void OpenLPARhp(bool paneVisible, PreferenceCallerType callerType);
        void OpenPrecedentsModeRhp(bool paneVisible, PreferenceCallerType callerType, PrecedentSearchCriteria criteria);
        void OpenRhp(bool paneVisible, PreferenceCallerType callerType);
        void OpenSearchRhp(bool paneVisible, PreferenceCallerType callerType, SearchRhp searchRhp);
        void OpenWorkFolders();
        void ShowCitedCases(ICitation citation, int index, Context context, int citationCount);
        void ShowForms(string searchText, string mode);
        void ShowPracticeAdvice(string searchText, string mode, PreferenceCallerType callerType);
        void ShowPrecedents(string searchText, PrecedentSearchCriteria criteria);
        void ShowSharepointSite();
        void UndoAnalyze();
        void UndoAnalyzeEntities();
        void UndoAppendCitedLinks();
        /// <summary>
        /// The optional sender and arguments let this serve as an EventHandler and also be called
        /// with no arguments.
        /// </summary>
        void UndoPermanentHyperlink(object sender = null, EventArgs e = null);
        void UndoShepardize();
        void UndoShowActiveDraftingCC();
        void UndoShowCitedCases();
    }

    /// <summary>The pane's own manager of the UI template (config, images).</summary>
    public interface IPaneNotifierManager
    {
    }

    /// <summary>Which precedents the pane shows.</summary>
    public enum PrecedentsMode
    {
        /// <summary>
        /// CaseMode is the zero value, so a new PrecedentSearchCriteria is in CaseMode until set.
        /// </summary>
        CaseMode,
        DocumentType,
        FormsSamples,
        BMPMode
    }

    /// <summary>The menu a search pane opens from.</summary>
    public enum SearchMenu
    {
    }

    public class PrecedentSearchCriteria
    {
        public PrecedentsMode PrecedentMode { get; set; }
    }

    public class SearchRhp
    {
        /// <summary>
        /// SearchMenu has no named members, so this holds 0 unless a cast value is assigned.
        /// </summary>
        public SearchMenu SearchMenu { get; set; }
    }

    /// <summary>A Word window the add-in tracks: its document, pane, analysis results and ribbon state.</summary>
    public interface IOfficeWindow : IView
    {
        /// <summary>
        /// Every member here is per window, so two open documents keep separate ribbon state,
        /// labels and results.
        /// </summary>
        Document Document { get; }
        Range WordRange { get; set; }
        TelbenoDocument TelbenoDocument { get; }
        Context Context { get; set; }
        CustomTaskPane Pane { get; }
        IViewNotifier MessageManagerUI { get; }
        ProgressForm ProgressBar { get; set; }

        /// <summary>
        /// Ribbon label text kept per window so switching documents can restore each window's own
        /// labels.
        /// </summary>
        string AnalyzeButtonLabel { get; set; }
        string AnalyzeLabel { get; set; }
        string CasesandLegislationButtonLabel { get; set; }
        string GetCitedDocButtonLabel { get; set; }
        string LinktoCiteButtonLabel { get; set; }
        string LinktoCiteLabel { get; set; }
        string PermaLinkButtonLabel { get; set; }
        string CurrentCitationFormat { get; set; }
        string RetrieveTOAPreferencesFromDocument();
        string PreviousCitationFormat { get; set; }
        string SearchText { get; set; }
        string SelectedItem { get; set; }
        /// <summary>
        /// The index is read-only here while SelectedItem can be set.
        /// </summary>
        int SelectedItemIndex { get; }
        string SelectedText { get; }

        /// <summary>
        /// Counts reported with usage and timing records.
        /// </summary>
        int CharactersCount { get; }
        int CitationCountForLog { get; }
        int EntityCountForLog { get; }
        int SignalCount { get; }
        int CitationCount();

        bool DoesTOAExist { get; }
        /// <summary>
        /// Ribbon toggle state, one flag per button, held per window; all are false until set.
        /// </summary>
        bool IsAnalyzed { get; set; }
        bool IsAppendCitedDocClicked { get; set; }
        bool IsAttorneysClicked { get; set; }
        bool IsBackStageClicked { get; set; }
        bool IsBackgroundClicked { get; set; }
        bool IsCCActiveDraftingClicked { get; set; }
        bool IsCitedCasesPressed { get; set; }
        bool IsClausesClicked { get; set; }
        bool IsClosed { get; set; }
        bool IsDefinedTermsClicked { get; set; }
        bool IsDocumentToolsInitialized { get; set; }
        bool IsHighlightAllClicked { get; set; }
        bool IsHighlightCompaniesClicked { get; set; }
        bool IsHighlightFormsClicked { get; set; }
        bool IsHighlightLawyersClicked { get; set; }
        bool IsHighlightLegalTermsClicked { get; set; }
        bool IsJudgesClicked { get; set; }
        bool IsLawFirmsClicked { get; set; }
        bool IsLegislationtitlesClicked { get; set; }
        bool IsLinkShepSignalsClicked { get; set; }
        bool IsOrganizationsClicked { get; set; }
        bool IsPermanentHyperlink { get; set; }
        bool IsPermanentHyperlinkPressed { get; set; }
        bool IsPermanentShepLinkPressed { get; set; }
        bool IsPrecedentsClicked { get; set; }
        bool IsProcessing { get; set; }
        bool IsRangeSelected { get; set; }
        bool IsShepardPressed { get; set; }
        bool IsShepardized { get; set; }
        bool IsWordRakeClicked { get; set; }

        /// <summary>
        /// Called when a link inserted by the add-in is followed; linkType says which kind.
        /// </summary>
        void HyperlinkClicked(Hyperlink hyperlink, TelbenoLinkType linkType, Context context, string selection, PreferenceCallerType callerType);
        void HideCustomTaskPane();
        void HideGcdCustomTaskPane();
        void ShowCustomTaskPane();
        void ShowNormalCursor();
        void ShowWaitCursor();
    }
}
