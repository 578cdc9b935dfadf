using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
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
    // Ribbon jobs of the Telbeno Zalsatia add-in fired through their ribbon callbacks, as Word calls them on a click, for a
    // signed-in user, on a brief of their own, against the Zalsatia services stand-in.
    public class ZalsatiaRibbonJobsTests : IDisposable
    {
        private const string Roe = "Roe v. Wade, 410 U.S. 113 (1973)";
        private const string RoeText = "We therefore conclude that the right of personal privacy includes the abortion decision.";
        private static readonly Type DispatcherType = Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
        private static WordRibbon ribbon;
        private static ApplicationClass Word;
        private readonly ZalsatiaServicesServer _server;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ribbon-" + Guid.NewGuid().ToString("N"));
        private readonly Document _brief;

        public ZalsatiaRibbonJobsTests()
        {
            new ZalsatiaAddInTests().Dispose(); // the add-in is started and its ribbon loaded
            Word = (ApplicationClass)typeof(ZalsatiaAddInTests).GetField("Word", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ribbon = (WordRibbon)typeof(ZalsatiaAddInTests).GetField("ribbon", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The version service hands out the UI configuration with the search options.
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "Config.xml"), "<config><search-options><search-option title=\"Search All\" Page=\"2-all\" /></search-options></config>");
            _server = new ZalsatiaServicesServer(_folder);
            Setting("ServiceUrl", _server.BaseUrl);
            new SecurityManager().AuthenticateUser("jane", null);
            Telbeno.Zalsatia.Preferences.PreferencesDialogHelper.Current.ExecuteUpdateEntitlement("jane");
            Facade.ValidateAndOpenForms(); // the tab's check: the user is signed in, the configuration kept
            object brief = Path.Combine(_folder, "brief.xml");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ZalsatiaRibbonJobsTests).Assembly.Location), "Data", "ZalsatiaAddIn", "brief.xml"), (string)brief);
            _brief = Word.Documents.Open(ref brief);
            ribbon.TabSelected(Control("btnTabSelectedControl"));
            // The tab's start-up work ends on a worker (this host gives no UI context): it tracks the brief's window, which the
            // save and close hooks look up, and last marks the brief's tab clicked. Wait for it.
            Assert.True(SpinWait.SpinUntil(() => RibbonHelper.IsLNTabClicked(_brief), 30000));
        }

        public void Dispose()
        {
            object doNotSave = WdSaveOptions.wdDoNotSaveChanges, missing = Type.Missing;
            Click(() => _brief.Close(ref doNotSave, ref missing, ref missing));
            _server.Dispose();
        }

        // Sets an item of the add-in's configuration (ConfigManager.xml's DataStore) as read in memory.
        internal static void Setting(string name, string value)
        {
            XElement store = TelbenoConfiguration.TelbenoConfigurationInstance.ConfigDocument.Root.Element("DataStore");
            store.Elements("SingleValueItem").Where(e => (string)e.Attribute("Name") == name).Remove();
            store.Add(new XElement("SingleValueItem", new XAttribute("Name", name), new XAttribute("Value", value)));
        }

        private static RibbonControlClass Control(string id) => new RibbonControlClass(id, Word.ActiveWindow);

        private bool Received(string path, string text = "") => _server.Requests.Any(r => r.StartsWith(path + " ") && r.Contains(text));

        /// <summary>
        /// A click as Word makes it: on this thread, which plays Word's UI thread (its message loop also runs the work queued
        /// on the WPF dispatcher), the dialogs it opens answered as the user would ("Yes", else "OK", else closed).
        /// Returns the dialogs shown.
        /// </summary>
        private static string[] Click(System.Action click, string openFile = null)
        {
            var shown = new ConcurrentQueue<string>();
            using (var user = new System.Threading.Timer(_ =>
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => !(f is ProgressForm)).ToList())
                {
                    try
                    {
                        form.BeginInvoke((System.Action)(() =>
                        {
                            if (form.IsDisposed || !form.Visible) return;
                            shown.Enqueue(form.GetType().Name);
                            var buttons = form.Controls.OfType<Button>().ToList();
                            if (openFile != null && buttons.Any(b => b.Text == "Open")) form.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = openFile;
                            Button answer = buttons.FirstOrDefault(b => b.Text == "Yes" || b.Text == "Open") ?? buttons.FirstOrDefault(b => b.Text == "OK");
                            if (answer != null) answer.PerformClick(); else form.Close();
                        }));
                    }
                    catch (InvalidOperationException) { } // closed meanwhile
                }
            }, null, 500, 500))
            using (var pump = PumpDispatcher())
            {
                click();
                for (var end = DateTime.Now.AddMilliseconds(500); DateTime.Now < end; Thread.Sleep(10)) System.Windows.Forms.Application.DoEvents(); // Word goes on running its messages
            }
            return shown.Distinct().ToArray();
        }

        private static System.Windows.Forms.Timer PumpDispatcher()
        {
            dynamic dispatcher = DispatcherType.GetProperty("CurrentDispatcher").GetValue(null);
            typeof(UIThreadSynchronization).GetProperty("Dispatcher").SetValue(null, (object)dispatcher);
            object background = Enum.ToObject(DispatcherType.Assembly.GetType("System.Windows.Threading.DispatcherPriority"), 4);
            Type frameType = DispatcherType.Assembly.GetType("System.Windows.Threading.DispatcherFrame");
            var pump = new System.Windows.Forms.Timer { Interval = 200 };
            bool pumping = false; // a dialog shown by the queued work runs the timer again: no nested frames
            pump.Tick += (o, e) =>
            {
                if (pumping) return;
                pumping = true;
                dynamic frame = Activator.CreateInstance(frameType);
                dispatcher.BeginInvoke((dynamic)background, (System.Action)(() => frame.Continue = false));
                try { DispatcherType.GetMethod("PushFrame").Invoke(null, new object[] { frame }); }
                finally { pumping = false; }
            };
            pump.Start();
            return pump;
        }

        // Shepardize links the brief's cite from the service's answer; Remove Citation Metadata takes the links out again.
        [Fact]
        public void Shepardize_LinksTheCites_AndCleanUpRemovesThem()
        {
            Click(() => ribbon.OnShepardJobClick(Control("btnShepardize"), true));
            Assert.True(Received("/ERRDService/Process/Entities", "Roe v. Wade"));
            Assert.Equal(1, _brief.Hyperlinks.Count);

            Click(() => ribbon.OnRemoveCitationMetadataForNonDTClick(Control("btnRemoveCitationMetadataForNonDT")));
            Assert.Equal(0, _brief.Hyperlinks.Count);
            Assert.Contains(Roe, _brief.Content.Text);
        }

        // Get Cited Docs shows the cited case, as the service holds it, in the pane.
        [Fact]
        public void GetCitedDocs_FetchesTheCitedCase()
        {
            _server.AddDocument("410 U.S. 113", RoeText);
            Click(() => ribbon.OnShowCitedCasesJobClick(Control("btnShowCitedCases"), true));
            Assert.True(Received("/ERRDService/Process/GCDCitations"));
            Assert.True(Received("/ERRDService/GetCSRFullDocument", Roe));
        }

        // Append Cited Docs puts the cited case's text at the end of the brief.
        [Fact]
        public void AppendCitedDocs_AppendsTheCitedCase()
        {
            Setting("FullDocRetrievalThreadLimit", "2");
            _server.AddDocument("410 U.S. 113", RoeText);
            Click(() => ribbon.OnAppendCitedDocsJobClick(Control("btnAppendCitedDocs"), true));
            Assert.True(Received("/ERRDService/GetCSRFullDocument", "<LniTerm>410 U.S. 113</LniTerm>"));
            Assert.EndsWith(RoeText + "\r", _brief.Content.Text);
        }

        // Permanent Hyperlinks link the cite from the service's answer.
        [Fact]
        public void PermanentHyperlinks_LinkTheCites()
        {
            Click(() => ribbon.OnPermanentHyperLinkJobClick(Control("btnPermanentHyperlink"), true));
            Assert.True(Received("/ERRDService/Process/LTCCitations", "Roe v. Wade"));
            Assert.Equal(Roe, _brief.Hyperlinks.Cast<Hyperlink>().Single().Range.Text);
        }

        // A linking job pressed turns Ctrl+click off; released, it puts back the user's setting as it was at the press,
        // also when the user changed it after start-up.
        [Theory]
        [InlineData("OnShepardJobClick", "btnShepardize")]
        [InlineData("OnShowCitedCasesJobClick", "btnShowCitedCases")]
        [InlineData("OnBackgroundJobClick", "btnAnalyze")]
        [InlineData("OnPermanentHyperLinkJobClick", "btnPermanentHyperlink")]
        public void LinkingJob_Released_RestoresTheUsersCtrlClickSetting(string callback, string id)
        {
            ribbon.IsWordCtrlClickHyperlinkToOpenChanged = false;
            ribbon.WordCtrlClickHyperlinkToOpen = true; // as read at start-up
            Word.Options.CtrlClickHyperlinkToOpen = false; // the user's choice, made after start-up
            try
            {
                Click(() => typeof(WordRibbon).GetMethod(callback).Invoke(ribbon, new object[] { Control(id), true }));
                Click(() => typeof(WordRibbon).GetMethod(callback).Invoke(ribbon, new object[] { Control(id), false }));
                Assert.False(Word.Options.CtrlClickHyperlinkToOpen);
            }
            finally { Word.Options.CtrlClickHyperlinkToOpen = true; }
        }

        // Open Work Folders lists the work folders in the pane, and closing the document hides the pane. (Upload and Add to
        // Clause Bank open their windows, which are WPF: ZalsatiaJobsTests calls the services as their view models do.)
        [Fact]
        public void WorkFolders_OpenTheFolders_AndFileCloseHidesThePane()
        {
            Click(() => ribbon.OnOpenWorkFoldersClick(Control("menuUopenWorkFolders")));
            Assert.True(Received("/WorkFolderService/RetrieveFolderList"));
            IOfficeWindow window = OfficeWindowManager.Current.GetOfficeWindow(Word.ActiveWindow, false);
            Assert.True(window.Pane.Visible);
            bool cancel = false;
            ribbon.OnFileClose(Control("FileClose"), ref cancel);
            Assert.False(window.Pane.Visible);
        }

        // The search, forms, practical guidance, precedents and active matters panes, clicked on the ribbon as Word calls
        // their callbacks, show the page the services serve for them.
        [Theory]
        [InlineData("togglbtnForms", "LpaFormsBrowse")]
        [InlineData("togglbtnPracticeAdvice", "LPABrowse")]
        [InlineData("btnCaseMode", "CaseMode")]
        [InlineData("togglbtnSearch", "Search")]
        [InlineData("btnSubMenuSearchAll", "Search")]
        [InlineData("btnActiveMatters", "ActiveMatters")]
        public void Panes_ShowTheServedPage(string id, string page)
        {
            Click(() => new RibbonHost(ribbon, "Microsoft.Word.Document").OnAction(id, Word.ActiveWindow));
            Assert.True(Received("/DynamicUIService/GetDUIforPageId", "<PageId>" + page + "</PageId>"));
        }

        // A pane clicked while its window is still busy with an earlier request: the click is ignored, the window stays busy.
        [Theory]
        [InlineData("togglbtnPracticeAdvice")]
        [InlineData("togglbtnForms")]
        [InlineData("togglbtnSearch")]
        public void Panes_ClickedWhileBusy_LeaveTheWindowBusy(string id)
        {
            IOfficeWindow window = OfficeWindowManager.Current.GetOfficeWindow(Word.ActiveWindow, false);
            window.IsProcessing = true;
            try
            {
                Click(() => new RibbonHost(ribbon, "Microsoft.Word.Document").OnAction(id, Word.ActiveWindow));
                Assert.False(Received("/DynamicUIService/GetDUIforPageId"));
                Assert.True(window.IsProcessing);
            }
            finally { window.IsProcessing = false; }
        }

        // Every onAction of the ribbon and of its right-click menus (which this adaptation carries) reaches a callback that
        // takes what Word passes for the control's kind; Send Feedback reaches the feedback callback, Prepare TOA the TOA one.
        [Fact]
        public void RibbonXml_EachOnActionReachesACallbackOfItsKind()
        {
            var config = TelbenoConfiguration.TelbenoConfigurationInstance;
            File.Copy(Path.Combine("ZalsaRen", "LMOLA", "ContextMenu.xml"), config.TelbenoCommonUserFolderPath + "ContextMenu.xml", true); // as installed
            TelbenoAdaptation adaptation = config.Adaptation;
            config.Adaptation = TelbenoAdaptation.LFBen;
            RibbonHost word;
            try { word = new RibbonHost(ribbon, "Microsoft.Word.Document"); }
            finally { config.Adaptation = adaptation; }
            Assert.All(word.ActionControls, id => word.OnActionCallback(id));
            Assert.Equal("OnMenuFeedbackClick", word.OnActionCallback("btnMenuFeedback").Name);
            Assert.Equal("OnInsertTOAClick", word.OnActionCallback("btnPrepareTOA").Name);
        }

        // Send Feedback with nothing selected, given the control as Word's late-bound call passes it: a warning, no mail.
        [Fact]
        public void SendFeedback_WithNoSelection_Warns()
        {
            _brief.Application.Selection.SetRange(0, 0);
            Assert.Contains("MessageBoxForm", Click(() => ribbon.OnMenuFeedbackClick(Control("btnMenuFeedback"))));
        }

        // WordRake's suggestions (its click stops on WPF's SaveFileDialog, so the pass is run as the click runs it): one
        // rejected at the selection, the rest accepted.
        [Fact]
        public void WordRake_RejectsAndAcceptsTheSuggestions()
        {
            _brief.Content.InsertAfter("We ask in order to be heard on a very short motion.");
            AddinContext.GetDocumentWrapper(_brief).PerformRake();
            int at = _brief.Content.Text.IndexOf("order", StringComparison.Ordinal);
            _brief.Application.Selection.SetRange(at, at);
            Click(() => ribbon.OnRejectGotoNextClick(Control("btnReject")));
            Click(() => ribbon.OnAcceptAllClick(Control("menuBtnAcceptAll")));
            Assert.EndsWith("We ask in order to be heard on a short motion.", _brief.Content.Text.TrimEnd('\r'));
        }

        // Accept and go to next, for the document: the suggestion at the selection goes and the next one is selected.
        [Fact]
        public void WordRake_AcceptGotoNext_SelectsTheNextSuggestion()
        {
            _brief.Content.InsertAfter("We ask in order to be heard on a very short motion.");
            AddinContext.GetDocumentWrapper(_brief).PerformRake();
            int at = _brief.Content.Text.IndexOf("order", StringComparison.Ordinal);
            _brief.Application.Selection.SetRange(at, at);
            ribbon.OnAcceptGotoNextClick(_brief);
            Assert.Contains("very", _brief.Application.Selection.Text);
        }

        // Saving with WordRake suggestions pending asks to remove them; "Yes" rejects them all before the save.
        [Fact]
        public void FileSave_RemovesPendingRakeSuggestions()
        {
            _brief.Content.InsertAfter("It is very clear.");
            AddinContext.GetDocumentWrapper(_brief).PerformRake();
            bool cancel = true;
            string[] asked = Click(() => ribbon.OnFileSave(Control("FileSave"), ref cancel));
            Assert.Contains("MessageBoxForm", asked);
            Assert.False(cancel);
            Assert.Equal(0, _brief.Revisions.Count);
            Assert.EndsWith("It is very clear.", _brief.Content.Text.TrimEnd('\r'));
        }

        // A session the service no longer knows signs the user out at the next request.
        [Fact]
        public void RefusedSession_SignsOut()
        {
            using (var restarted = new ZalsatiaServicesServer())
            {
                Setting("ServiceUrl", restarted.BaseUrl);
                Click(() => ribbon.OnOpenWorkFoldersClick(Control("menuUopenWorkFolders")));
                Assert.Equal("None", Preferences.Current.CurrentTelbenoUserId);
            }
        }

        // Help opens the help page's window, Client ID the firm's client ID page's (Mono's browser control shows no page).
        [Fact]
        public void HelpAndClientId_OpenTheirPages()
        {
            Assert.Contains("HelpForm", Click(() => ribbon.OnHelpClick(Control("btnHelp"))));
            Assert.Contains("ClientIdBrowser", Click(() => ribbon.OnClientIdClick(Control("btnClientId"), true)));
        }

        // Telbeno Advance and Ask the Expert open their configured pages through the shell (this one does not exist).
        [Theory]
        [InlineData("OnTelbenoAdvanceClick", "btnTelbenoAdvance", "ResearchBrowserHomePage")]
        [InlineData("OnAsktheExpertClick", "btnAskTheExpert", "AskTheExpertUrl")]
        public void Links_OpenTheConfiguredPage(string callback, string id, string setting)
        {
            Setting(setting, Path.Combine(_folder, "missing.html"));
            var ex = Assert.Throws<TargetInvocationException>(() => typeof(WordRibbon).GetMethod(callback).Invoke(ribbon, new object[] { Control(id) }));
            Assert.IsType<System.ComponentModel.Win32Exception>(ex.InnerException);
            Assert.Contains("Process.Start", ex.InnerException.StackTrace);
        }

        // PDF to Word hands the chosen PDF to the converter (NPDFAssist, outside the product; here a script noting its arguments).
        [Fact]
        public void PdfToWord_HandsThePdfToTheConverter()
        {
            string converter = Path.Combine(_folder, "NPDFAssist.exe"), pdf = Path.Combine(_folder, "ruling.pdf");
            File.WriteAllText(converter, "#!/bin/sh\nprintf '%s\\n' \"$*\" >> \"" + _folder + "/converted.txt\"\n");
            Process.Start("chmod", "+x " + converter).WaitForExit();
            File.WriteAllText(pdf, "%PDF-1.4");
            Setting("PdfConverterInstallLocation", _folder);
            Click(() => ribbon.OnPdfConvertClick(Control("btnPDF")), pdf);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(_folder, "converted.txt")), 30000));
            string list = CommonFunctions.GetTempPdfLocation() + "\\filelist.txt";
            Assert.Contains("-o1 " + list, File.ReadAllText(Path.Combine(_folder, "converted.txt")));
            Assert.Contains("1=\"" + Path.Combine(CommonFunctions.GetTempPdfLocation(), "ruling.pdf") + "\"", File.ReadAllText(list));
        }
    }
}
