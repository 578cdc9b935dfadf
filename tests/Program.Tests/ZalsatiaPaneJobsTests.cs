using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Minerex.ClientFunctionality;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.TaskPaneManager;
using Xunit;
using ZalsatiaServices;

namespace Program.Tests
{
    // The ribbon's table of authorities, check quotes, check cite format and analyze clicks on a brief in the
    // add-in's Word, through their panes and managers to the Zalsatia services stand-in.
    public class ZalsatiaPaneJobsTests : IDisposable
    {
        private const string Caption = "Telbeno® for Microsoft® Office";
        private const string Roe = "Roe v. Wade, 410 U.S. 113 (1973)";
        private static readonly ApplicationClass Word = (ApplicationClass)Field("Word");
        private readonly ZalsatiaServicesServer _server;
        private readonly Document _brief;
        private readonly List<string> _dialogs = new List<string>(), _messages = new List<string>();

        public ZalsatiaPaneJobsTests()
        {
            new ZalsatiaAddInTests().Dispose(); // the add-in, started once on its Word
            _server = new ZalsatiaServicesServer();
            ZalsatiaRibbonJobsTests.Setting("ServiceUrl", _server.BaseUrl);
            new SecurityManager().AuthenticateUser("jane", null);
            string prefs = File.ReadAllText("Data/ZalsatiaJobs/preferences.xml");
            Preferences.Current.SavePreferences(new UserPreferenceDataResponse { DefaultPreferenceXml = prefs, UserPreferenceXml = prefs }, false, false);
            // The user is entitled to the document tools.
            _server.SetEntitlement("1000529");
            Telbeno.Zalsatia.Preferences.PreferencesDialogHelper.Current.ExecuteUpdateEntitlement("jane");
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine("Data", "ZalsatiaAddIn", "brief.xml"), copy);
            object file = copy;
            _brief = Word.Documents.Open(ref file);
        }

        public void Dispose()
        {
            object no = false, missing = Type.Missing;
            _brief.Close(ref no, ref missing, ref missing);
            _server.Dispose();
        }

        private static object Field(string name) => typeof(ZalsatiaAddInTests).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        private static WordRibbon Ribbon => (WordRibbon)Field("ribbon");

        private static RibbonControlClass Control(string id) => new RibbonControlClass(id, Word.ActiveWindow);

        // A click, with the user answering OK to each message box, while Word's message loop runs what the
        // add-in queued on its dispatcher (the jobs behind the progress forms).
        private void Click(Action click)
        {
            var answer = new System.Windows.Forms.Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => !(f is ProgressForm)).ToList())
                {
                    _dialogs.Add(box.Text);
                    _messages.AddRange(box.Controls.OfType<Label>().Select(l => l.Text));
                    box.Controls.OfType<Button>().First(b => b.Text == "OK" || b.Text == "Yes").PerformClick();
                }
            };
            bool pumping = false;
            var pump = new System.Windows.Forms.Timer { Interval = 200 };
            pump.Tick += (s, e) => { if (!pumping) { pumping = true; PumpDispatcher(); pumping = false; } };
            var dispatcher = typeof(UIThreadSynchronization).GetProperty("Dispatcher");
            dispatcher.SetValue(null, dispatcher.PropertyType.GetProperty("CurrentDispatcher").GetValue(null)); // Word's thread is the test's
            answer.Start();
            pump.Start();
            try { click(); }
            finally { answer.Dispose(); pump.Dispose(); }
        }

        private static void PumpDispatcher()
        {
            Assembly windowsBase = typeof(UIThreadSynchronization).GetProperty("Dispatcher").PropertyType.Assembly;
            Type dispatcher = windowsBase.GetType("System.Windows.Threading.Dispatcher");
            dynamic frame = Activator.CreateInstance(windowsBase.GetType("System.Windows.Threading.DispatcherFrame"));
            dynamic current = dispatcher.GetProperty("CurrentDispatcher").GetValue(null);
            current.BeginInvoke((dynamic)Enum.Parse(windowsBase.GetType("System.Windows.Threading.DispatcherPriority"), "Background"), new Action(() => frame.Continue = false));
            dispatcher.GetMethod("PushFrame").Invoke(null, new object[] { frame });
        }

        private string[] DocumentToolsPane() => ((DocumentToolsPane)AddinContext.GetDocumentWrapper(_brief).AddInTaskPane.Control).Lines;

        private RightHandPane RightHandPane() => (RightHandPane)OfficeWindowManager.Current.GetOfficeWindow(_brief).Pane.Control;

        // A quotation with its cite, written into the brief with Paste with Citation.
        private void PasteQuoteAndCite()
        {
            _brief.Application.Selection.SetRange(0, 0);
            new CitrusHandlers(_brief.Application, ZalsatiaAPI.Instance).HandlePasteZALSATIA((int)CitrusHandlers.PasteVariant.quoteAndCite, "the right of privacy includes the abortion decision", Roe);
        }

        // Each authority once: Roe cited again with a pinpoint is still Roe.
        [Fact]
        public void TableOfAuthorities_OpensItsPaneWithTheBriefsAuthorities()
        {
            _brief.Content.InsertAfter(" Its limits: Roe v. Wade, 410 U.S. 113, 154 (1973).");
            Assert.True(Ribbon.GetShepardsToolsGroupEnabled(Control("btnDTPaneTOA")));
            Click(() => Ribbon.InsertTOA_Click(Control("btnDTPaneTOA"), true));
            Assert.True(AddinContext.GetDocumentWrapper(_brief).TOAVisible);
            Assert.Equal(new[] { "Cases", "    <i>Roe v. Wade</i>, 410 U.S. 113 (1973)" }, DocumentToolsPane());
            Assert.Equal(new[] { Caption }, _dialogs); // the settings, confirmed once; no error
        }

        // Opening the table of authorities pane while the check cite format pane is open asks to close that one.
        [Fact]
        public void TableOfAuthorities_AsksToCloseTheOpenPane()
        {
            Click(() => Ribbon.CheckCiteFormat_Click(Control("btnDTPaneCCF"), true));
            Click(() => Ribbon.InsertTOA_Click(Control("btnDTPaneTOA"), true));
            Assert.Contains("This closes the Check Cite Format pane. Continue?", _messages);
            Assert.True(AddinContext.GetDocumentWrapper(_brief).TOAVisible);
            Assert.False(AddinContext.GetDocumentWrapper(_brief).CCFVisible);
        }

        // Prepare TOA's click confirms and opens its progress form; the scan behind it (TOAAction.FindToa, which holds WPF's
        // "no citations" box and so does not compile under Mono) is run as FindToa runs it, on the click's window and cursor.
        [Fact]
        public void PrepareTableOfAuthorities_WritesTheTableAtTheCursorOfTheBrief()
        {
            _brief.Content.InsertAfter(" See Bowers v. Hardwick, 478 U.S. 186 (1986).");
            _brief.Application.Selection.SetRange(0, 0);
            Click(() => Ribbon.OnInsertTOAClick(Control("btnPrepareTOA"), true));
            IOfficeWindow window = OfficeWindowManager.Current.GetOfficeWindow(_brief);
            Action findToa = () =>
            {
                var toa = new DirectTOA(_brief);
                using (var progress = new ProgressForm(DocumentOperation.PrepareTOA))
                    toa.GetTOACiteList(window, toa.ReadMainStory(window.TelbenoDocument), progress.ViewModel, progress.ViewModel.CancelToken, _brief.Application.Selection.Range);
            };
            findToa();
            Assert.Same(_brief, Word.ActiveDocument);
            string[] lines = _brief.Content.Text.Split('\r');
            Assert.Equal("TABLE OF AUTHORITIES", lines[0]);
            Assert.StartsWith("Bowers v. Hardwick, 478 U.S. 186 (1986)\t", lines[1]);
            Assert.StartsWith(Roe + "\t", lines[2]);
            Assert.Equal("Brief in Support of the Motion", lines[3]); // each entry on a line of its own, then the brief's text
            // The settings, confirmed; then the click's own scan, which cannot load WPF here, fails and says so.
            Assert.Equal(new[] { Caption, CommonFunctions.GetFromResource("ZalsaRenCaption") }, _dialogs);
            string written = _brief.Content.Text;
            findToa(); // again, on the brief holding its table: the same table in its place, its page links on the brief's cites
            Assert.Equal(written, _brief.Content.Text);
            var pageLinks = _brief.Hyperlinks.Cast<Hyperlink>().Where(h => h.Target == "toapagenumberlink").ToList();
            Assert.Equal(2, pageLinks.Count);
            Range roeMark = _brief.Bookmarks[pageLinks[1].SubAddress].Range;
            Assert.Equal(Roe, roeMark.Text);
            Assert.True(roeMark.Start >= _brief.Bookmarks["CITRUS_TOA"].Range.End);
            Click(() => Ribbon.InsertTOA_Click(Control("btnDTPaneTOA"), true));
            Assert.Equal(new[] { "Cases", "    <i>Bowers v. Hardwick</i>, 478 U.S. 186 (1986)", "    <i>Roe v. Wade</i>, 410 U.S. 113 (1973)" }, DocumentToolsPane()); // the pane reads the brief around its table
        }

        [Fact]
        public void CheckQuotes_ListsTheQuoteAgainstTheCitedCase()
        {
            _server.AddDocument("410 U.S. 113", "We therefore conclude that the right of personal privacy includes the abortion decision, but that this right is not unqualified.");
            PasteQuoteAndCite();
            Click(() => Ribbon.CheckQuotes_Click(Control("btnDTPaneCQ"), true));
            Assert.True(AddinContext.GetDocumentWrapper(_brief).CQVisible);
            Assert.Equal(new[] { "the right of privacy includes the abortion decision, | Success | the right of personal privacy includes the abortion decision," }, DocumentToolsPane());
        }

        [Fact]
        public void CheckCiteFormat_ListsTheCiteInTheStyleGuidesFormat()
        {
            PasteQuoteAndCite();
            Click(() => Ribbon.CheckCiteFormat_Click(Control("btnDTPaneCCF"), true));
            Assert.True(AddinContext.GetDocumentWrapper(_brief).CCFVisible);
            Assert.Contains(Roe + " -> <i>Roe v. Wade</i>, 410 U.S. 113 (1973)", DocumentToolsPane());
            Assert.Equal(new[] { Caption }, _dialogs);
        }

        // Remove Citation Metadata with Document Tools: the cite data check cite format kept in the brief's variables goes too.
        [Fact]
        public void RemoveCitationMetadata_ClearsTheDocumentToolsVariables()
        {
            PasteQuoteAndCite();
            Click(() => Ribbon.CheckCiteFormat_Click(Control("btnDTPaneCCF"), true));
            Assert.Contains(_brief.Variables.Cast<Variable>(), v => v.Name.EndsWith("_NODE_DATA"));
            Click(() => Ribbon.OnRemoveCitationMetadataClick(Control("btnRemoveCitationMetadata")));
            Assert.Empty(_brief.Variables);
        }

        // Analyze after the tab was selected: the cite linked and listed in the right-hand pane; the second
        // click undoes it.
        [Fact]
        public void Analyze_LinksTheCitesAndListsThemInThePane_ThenUndoes()
        {
            Ribbon.TabSelected(Control("btnTabSelectedControl")); // Office asks the tab's hidden control whether it shows
            Click(() => Ribbon.OnBackgroundJobClick(Control("btnAnalyze"), true));
            Assert.Equal("Analysis", RightHandPane().Title);
            Assert.Equal(new[] { Roe }, RightHandPane().Lines);
            Assert.True(OfficeWindowManager.Current.GetOfficeWindow(_brief).Pane.Visible);
            Assert.Equal(Roe, _brief.Hyperlinks.Cast<Hyperlink>().Single().Range.Text);

            Assert.Empty(_dialogs);

            Click(() => Ribbon.OnBackgroundJobClick(Control("btnAnalyze"), false)); // asks to close the pane first
            Assert.Single(_dialogs);
            Assert.Empty(_brief.Hyperlinks);
            Assert.Empty(RightHandPane().Lines);
        }
    }
}
