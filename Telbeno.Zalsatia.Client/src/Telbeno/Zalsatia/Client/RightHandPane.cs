using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>
    /// The right-hand pane's view of an Office window: it shows the analysis context, a cited case,
    /// the work folders or a page the services serve, and undoes what the ribbon jobs put in the
    /// document. The link manager, the fonts kept by the jobs and Contract Companion belong to
    /// assemblies built on this one, so they are called by name, as the Facade calls the
    /// Preferences helpers.
    /// </summary>
    public class RightHandPane : UserControl, IViewNotifier
    {
        private const string LinkManager = "Telbeno.Zalsatia.Manager.TelbenoLinkManager, Telbeno.Zalsatia.Manager";
        private const string RangeFont = "Telbeno.ZALSATIA.Manager.Client.CitationRangeFont, Telbeno.Zalsatia.Manager";
        private const string ContractCompanion = "Telbeno.Zalsatia.ContractCompanion.ContractCompanionModule, Telbeno.Zalsatia.ContractCompanion";

        private readonly Label titleLabel = new Label { Dock = DockStyle.Top };
        private readonly TextBox contentBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public RightHandPane()
        {
            Controls.Add(contentBox);
            Controls.Add(titleLabel);
        }

        /// <summary>The window whose pane this is.</summary>
        public IOfficeWindow OfficeWindow { get; internal set; }

        /// <summary>The analysis context the pane shows.</summary>
        public Context Context { get; private set; }

        public string Title { get { return titleLabel.Text; } }

        /// <summary>What the pane lists, one line each.</summary>
        public string[] Lines { get; private set; }

        public void ContextChanged(Context context)
        {
            Context = context;
            if (context == null)
            {
                Show(string.Empty, new string[0], false);
                return;
            }
            if (OfficeWindow != null)
            {
                OfficeWindow.Context = context;
            }
            var citations = context.Citations == null ? new string[0] : context.Citations.Select(c => c.Display);
            var entities = context.Entities == null ? new string[0] : context.Entities.Select(e => e.Display);
            Show("Analysis", citations.Concat(entities), true);
        }

        /// <summary>The cited document's full text, as the service gives it.</summary>
        public void ShowCitedCases(ICitation citation, int index, Context context, int citationCount)
        {
            Context = context;
            string text = new ERRDServiceClient().GetCSRFullDocument(new DocumentRequest { Citation = citation.Display });
            Show(string.Format("{0} ({1} of {2})", citation.Display, index + 1, citationCount), new[] { text }, true);
            HideProgressBaronRightPane(); // the cited case is shown: the job's progress form goes
        }

        public void GetDocumentContent(Context context, string sourcePath, PreferenceCallerType callerType)
        {
            Context = context;
            Show("Source document", new[] { sourcePath }, true);
        }

        public void OpenWorkFolders()
        {
            string folders = new WorkFolderServiceClient().RetrieveFolderList();
            Show("Work Folders", string.IsNullOrEmpty(folders) ? new string[0] : XDocument.Parse(folders).Descendants().Where(e => e.Name.LocalName == "FolderTitle").Select(e => e.Value), true);
        }

        public void OpenRhp(bool paneVisible, PreferenceCallerType callerType) { ShowPage("Search", null); }
        public void OpenFormsRhp(bool paneVisible) { ShowPage("Forms", null); }
        public void OpenLPARhp(bool paneVisible, PreferenceCallerType callerType) { ShowPage("PracticeAdvice", null); }
        public void OpenPrecedentsModeRhp(bool paneVisible, PreferenceCallerType callerType, PrecedentSearchCriteria criteria) { ShowPage(criteria.PrecedentMode.ToString(), null); }
        public void OpenSearchRhp(bool paneVisible, PreferenceCallerType callerType, SearchRhp searchRhp) { ShowPage("Search" + searchRhp.SearchMenu, null); }
        public void ShowForms(string searchText, string mode) { ShowPage(mode, searchText); }
        public void ShowPracticeAdvice(string searchText, string mode, PreferenceCallerType callerType) { ShowPage(mode, searchText); }
        public void ShowPrecedents(string searchText, PrecedentSearchCriteria criteria) { ShowPage(criteria.PrecedentMode.ToString(), searchText); }
        public void ShowSharepointSite() { ShowPage("ActiveMatters", null); }

        public void HideProgressBaronRightPane()
        {
            ProgressForm progress = OfficeWindow == null ? null : OfficeWindow.ProgressBar;
            if (progress != null && !progress.IsDisposed)
            {
                progress.Hide();
            }
        }

        /// <summary>Analysis links (citations, signals, entities) out, the underlining they covered back.</summary>
        public void UndoAnalyze()
        {
            RemoveLinks("RemoveAllTelbenoLinks");
            RestoreFonts(AnalyzedRangeFonts, TelbenoLinkType.Citation, TelbenoLinkType.Entity);
            ContextChanged(null);
        }

        public void UndoAnalyzeEntities()
        {
            RemoveLinks("RemoveTelbenoEntityLinks");
            RestoreFonts(AnalyzedRangeFonts, TelbenoLinkType.Entity);
        }

        public void UndoShepardize()
        {
            RemoveLinks("RemoveTelbenoCitationAndSignalLinks");
            RestoreFonts(AnalyzedRangeFonts, TelbenoLinkType.Citation);
        }

        public void UndoShowCitedCases()
        {
            UndoShepardize();
            Show(string.Empty, new string[0], false);
        }

        /// <summary>The permanent links (ZALSATIAPermLink) out.</summary>
        public void UndoPermanentHyperlink(object sender = null, EventArgs e = null)
        {
            RemoveLinks("RemoveTelbenoCitationAndSignalHyperLinks", false);
            RestoreFonts(AnalyzedRangeFonts, TelbenoLinkType.Citation);
        }

        /// <summary>The jump links to the appendix out, the cites' underlining back.</summary>
        public void UndoAppendCitedLinks()
        {
            RemoveLinks("RemoveAppendCitedDocLinks");
            RestoreFonts(OfficeWindow is OfficeWindow ? ((OfficeWindow)OfficeWindow).CitationRangeFonts : null, TelbenoLinkType.TelbenoCitedDoc);
        }

        public void UndoShowActiveDraftingCC()
        {
            Facade.Execute(ContractCompanion, "CCActiveDraftingUndo");
        }

        /// <summary>Every hyperlink of the document out.</summary>
        public void ExecuteRemoveHyperlink()
        {
            RemoveLinks("RemoveTelbenoHyperLinks");
        }

        private object AnalyzedRangeFonts
        {
            get { return OfficeWindow is OfficeWindow ? ((OfficeWindow)OfficeWindow).AnalyzedRangeFonts : null; }
        }

        /// <summary>The link manager's removal of one kind of the document's links.</summary>
        private void RemoveLinks(string method, params object[] options)
        {
            if (OfficeWindow != null && OfficeWindow.Document != null)
            {
                Facade.Execute(LinkManager, method, new object[] { OfficeWindow.Document }.Concat(options).ToArray());
            }
        }

        /// <summary>The underlining kept by the job, put back over its ranges of these types, which are then dropped.</summary>
        private static void RestoreFonts(object fonts, params TelbenoLinkType[] rangeTypes)
        {
            foreach (TelbenoLinkType rangeType in rangeTypes)
            {
                Facade.Execute(RangeFont, "RestoreAndClearCitationEntityFont", fonts, rangeType, true);
            }
        }

        /// <summary>The page the dynamic UI service serves for the page id, with the search text.</summary>
        private void ShowPage(string pageId, string searchText)
        {
            string template = new DynamicUIServiceClient().GetDUIforPageId(new DUITemplateRequest { PageId = pageId, ClientUsed = "VSTO Client" });
            Show(pageId, new[] { searchText, template }.Where(s => !string.IsNullOrEmpty(s)), true);
        }

        private void Show(string title, IEnumerable<string> lines, bool showPane)
        {
            titleLabel.Text = title;
            contentBox.Lines = Lines = lines.ToArray();
            if (showPane && OfficeWindow != null)
            {
                OfficeWindow.ShowCustomTaskPane();
            }
        }
    }
}
