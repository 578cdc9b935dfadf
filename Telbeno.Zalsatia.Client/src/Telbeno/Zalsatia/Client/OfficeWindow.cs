using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>
    /// One Office window the add-in tracks: its document, its right-hand pane, the analysis results
    /// and the ribbon's state for that window.
    /// </summary>
    public abstract class OfficeWindow : IOfficeWindow
    {
        /// <summary>Set while a background (analyze) click is being handled.</summary>
        public static bool IsBackgroundClick { get; set; }

        /// <summary>
        /// Each window starts with its own empty TelbenoDocument and Context. pane may be null;
        /// every pane member here checks for that.
        /// </summary>
        protected OfficeWindow(Document document, object window, CustomTaskPane pane)
        {
            Document = document;
            Window = window;
            Pane = pane;
            TelbenoDocument = new TelbenoDocument();
            Context = new Context();
        }

        /// <summary>The Office window (the manager's key).</summary>
        public object Window { get; private set; }
        public Document Document { get; private set; }
        public Range WordRange { get; set; }
        public TelbenoDocument TelbenoDocument { get; private set; }
        public Context Context { get; set; }
        public CustomTaskPane Pane { get; internal set; }
        public ProgressForm ProgressBar { get; set; }

        /// <summary>The pane's view: the control shown in the right-hand pane drives it.</summary>
        public IViewNotifier Notifier { get { return Pane == null ? null : Pane.Control as IViewNotifier; } }
        /// <summary>
        /// The same object as Notifier.
        /// </summary>
        public IViewNotifier MessageManagerUI { get { return Notifier; } }

        /// <summary>Underline runs of the analyzed ranges, kept to restore them (CitationRangeFont / AnalyzedRangeFont collections of the callers).</summary>
        public dynamic AnalyzedRangeFonts { get; set; }
        public dynamic CitationRangeFonts { get; set; }

        public string AnalyzeButtonLabel { get; set; }
        public string AnalyzeLabel { get; set; }
        public string CasesandLegislationButtonLabel { get; set; }
        public string GetCitedDocButtonLabel { get; set; }
        public string LinktoCiteButtonLabel { get; set; }
        public string LinktoCiteLabel { get; set; }
        public string PermaLinkButtonLabel { get; set; }
        public string CurrentCitationFormat { get; set; }
        public string PreviousCitationFormat { get; set; }
        public string SearchText { get; set; }
        public string SelectedItem { get; set; }
        public int SelectedItemIndex { get; set; }
        public abstract string SelectedText { get; }

        public abstract int CharactersCount { get; }
        /// <summary>
        /// Both log counts are 0 when no Context is set.
        /// </summary>
        public int CitationCountForLog { get { return CitationCount(); } }
        public int EntityCountForLog { get { return Context == null || Context.Entities == null ? 0 : Context.Entities.Count; } }
        public int SignalCount { get; set; }
        public int CitationCount() { return Context == null ? 0 : Context.CitationCount; }

        public abstract bool DoesTOAExist { get; }
        public bool IsAnalyzed { get; set; }
        public bool IsAppendCitedDocClicked { get; set; }
        public bool IsAttorneysClicked { get; set; }
        public bool IsBackStageClicked { get; set; }
        public bool IsBackgroundClicked { get; set; }
        public bool IsCCActiveDraftingClicked { get; set; }
        public bool IsCitedCasesPressed { get; set; }
        public bool IsClausesClicked { get; set; }
        public bool IsClosed { get; set; }
        public bool IsDefinedTermsClicked { get; set; }
        public bool IsDocumentToolsInitialized { get; set; }
        public bool IsHighlightAllClicked { get; set; }
        public bool IsHighlightCompaniesClicked { get; set; }
        public bool IsHighlightFormsClicked { get; set; }
        public bool IsHighlightLawyersClicked { get; set; }
        public bool IsHighlightLegalTermsClicked { get; set; }
        public bool IsJudgesClicked { get; set; }
        public bool IsLawFirmsClicked { get; set; }
        public bool IsLegislationtitlesClicked { get; set; }
        public bool IsLinkShepSignalsClicked { get; set; }
        public bool IsOrganizationsClicked { get; set; }
        public bool IsPermanentHyperlink { get; set; }
        public bool IsPermanentHyperlinkPressed { get; set; }
        public bool IsPermanentShepLinkPressed { get; set; }
        public bool IsPrecedentsClicked { get; set; }
        public bool IsProcessing { get; set; }
        public bool IsRangeSelected { get; set; }
        public bool IsShepardPressed { get; set; }
        public bool IsShepardized { get; set; }
        public bool IsWordRakeClicked { get; set; }

        /// <summary>A click on one of the add-in's links: the pane shows what the link points at.</summary>
        public void HyperlinkClicked(Hyperlink hyperlink, TelbenoLinkType linkType, Context context, string selection, PreferenceCallerType callerType)
        {
            if (Notifier == null || context == null)
            {
                return;
            }
            // The pane is shown even when no citation matches.
            ShowCustomTaskPane();
            for (int index = 0; index < context.CitationCount; index++)
            {
                if (context.Citations[index].ToString() == selection)
                {
                    Notifier.ShowCitedCases(context.Citations[index], index, context, context.Citations.Count);
                    return;
                }
            }
            Notifier.ContextChanged(context);
        }

        public void HideCustomTaskPane() { if (Pane != null) Pane.Visible = false; }
        /// <summary>
        /// This is the same pane as the main one.
        /// </summary>
        public void HideGcdCustomTaskPane() { HideCustomTaskPane(); }
        public void ShowCustomTaskPane() { if (Pane != null) Pane.Visible = true; }
        public void ShowNormalCursor() { Cursor.Current = Cursors.Default; }
        public void ShowWaitCursor() { Cursor.Current = Cursors.WaitCursor; }

        /// <summary>The TOA preferences for this document: the user's table of authorities preferences.</summary>
        public string RetrieveTOAPreferencesFromDocument()
        {
            // Reads the user's preference, not the document, so every window returns the same XML.
            return Preferences.Current.TableOfAuthoritiesPreferenceXml;
        }
    }

    /// <summary>A Word window: its document's text, selection and table of authorities.</summary>
    public class WordWindow : OfficeWindow
    {
        public WordWindow(Document document, object window, CustomTaskPane pane) : base(document, window, pane)
        {
        }

        public override string SelectedText
        {
            get { return Document.ActiveWindow.Selection.Text; }
        }

        public override int CharactersCount
        {
            // Rebuilds the whole text on every read. Word's text includes paragraph marks, so they
            // are counted too.
            get { return Document.Content.Text.Length; }
        }

        /// <summary>A table of authorities exists when the document has a TOA field.</summary>
        public override bool DoesTOAExist
        {
            get
            {
                // Stops at the first TOA field; false when the document has no fields.
                foreach (Field tocField in Document.Fields)
                {
                    if (tocField.Type == WdFieldType.wdFieldTOA) return true;
                }
                return false;
            }
        }
    }
}
