using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Word;
using Minerex.AbstractDocLibrary;
using Minerex.ClientFunctionality;
using Minerex.Common;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;
using Telbeno.ZALSATIA.Manager.Doctools;
using Xunit;
using ZalsatiaServices;
using Preferences = Telbeno.Zalsatia.Helper.Preferences;

namespace Program.Tests
{
    // Document tools jobs on a brief in the stand-in Word, against the Zalsatia services stand-in.
    public class ZalsatiaJobsTests : IDisposable
    {
        private const string Roe = "Roe v. Wade, 410 U.S. 113 (1973)";
        private readonly ZalsatiaServicesServer _server;

        public ZalsatiaJobsTests()
        {
            if (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") == null)
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N")));
            _server = new ZalsatiaServicesServer();
            ZalsatiaRibbonJobsTests.Setting("ServiceUrl", _server.BaseUrl);
            new SecurityManager().AuthenticateUser("jane", null);
            string prefs = File.ReadAllText("Data/ZalsatiaJobs/preferences.xml");
            Preferences.Current.SavePreferences(new UserPreferenceDataResponse { DefaultPreferenceXml = prefs, UserPreferenceXml = prefs }, false, false);
        }

        public void Dispose() => _server.Dispose();

        // A brief written with Paste with Citation: a quotation from the cited case with its cite, and a statute cite.
        private static Document Brief(string quote)
        {
            Document doc = new DocumentClass();
            doc.Content.Text = "The Court held that . Claims arise under .";
            var paste = new CitrusHandlers(doc.Application, ZalsatiaAPI.Instance);
            doc.Application.Selection.SetRange(41, 41);
            paste.HandlePasteZALSATIA((int)CitrusHandlers.PasteVariant.citeOnly, null, "42 U.S.C. § 1983");
            doc.Application.Selection.SetRange(20, 20);
            paste.HandlePasteZALSATIA((int)CitrusHandlers.PasteVariant.quoteAndCite, quote, Roe);
            return doc;
        }

        private const string Source = "We therefore conclude that the right of personal privacy includes the abortion decision, but that this right is not unqualified.";

        // Check Quotes: the quote before the cite is compared with the cited case.
        [Theory]
        [InlineData("the right of personal privacy includes the abortion decision", "Success", 0)]
        [InlineData("the right of privacy includes the abortion decision", "Success", 9)]
        [InlineData("no such words", "Cited document not found", 0)]
        public void CheckQuotes_ComparesTheQuoteWithTheCitedCase(string quote, string found, int cost)
        {
            if (found == "Success") _server.AddDocument("410 U.S. 113", Source);
            var cq = new CheckQuotes(Brief(quote));
            cq.Initialize(new ProgressFormViewModel());
            Quotation result = cq.getQuoteList().Single();
            Assert.Equal(quote + ",", result.userQuote);
            Assert.Equal(Roe, result.citation);
            Assert.Equal(found, result.fullCaseText);
            Assert.Equal(cost, result.levCost);
            if (found == "Success") Assert.Contains(result.suggestedQuote.TrimEnd(','), Source);
        }

        // Check Quotes made from Word's application (its active brief) lists the quote as well.
        [Fact]
        public void CheckQuotes_MadeFromTheApplication_ListsTheQuote()
        {
            _server.AddDocument("410 U.S. 113", Source);
            var cq = new CheckQuotes(Brief("the right of personal privacy includes the abortion decision").Application);
            cq.Initialize(new ProgressFormViewModel());
            Assert.Equal(Roe, cq.getQuoteList().Single().citation);
        }

        // Paste with Citation, quote and cite: a quote copied with its closing quote mark is quoted once, the comma inside.
        [Fact]
        public void QuoteAndCite_AQuoteEndingInAQuoteMarkIsClosedAfterTheComma()
        {
            Document doc = Brief("the right of privacy includes the abortion decision'");
            Assert.Contains("\"the right of privacy includes the abortion decision,\" ", doc.Content.Text);
        }

        // Check Cite Format: the case name is italicized, the statute is already right.
        [Fact]
        public void CheckCiteFormat_ProposesTheFormattedCase()
        {
            var ccf = new CheckCiteFormat(Brief("the right of personal privacy includes the abortion decision"));
            new CCFAnalyzeAction(ccf).Analyze(new ProgressFormViewModel(), true);
            DocToolsCite roe = ccf.Cites.Single(c => c.original_string == Roe), statute = ccf.Cites.Single(c => c.original_string != Roe);
            Assert.Equal("<i>Roe v. Wade</i>, 410 U.S. 113 (1973)", System.Net.WebUtility.HtmlDecode(roe.current_string));
            Assert.True(roe.changed);
            Assert.False(statute.changed);
        }

        // Edit Cite Boundary with no progress form: the cite's mark is moved onto the text chosen.
        [Fact]
        public void EditCiteBoundary_WithNoProgressForm_MovesTheMark()
        {
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            var ccf = new CheckCiteFormat(doc);
            new CCFAnalyzeAction(ccf).Analyze(new ProgressFormViewModel(), true);
            string mark = ccf.Cites.Single(c => c.original_string == Roe).name;
            int at = doc.Content.Text.IndexOf("410 U.S.", StringComparison.Ordinal);
            doc.Application.Selection.SetRange(at, at + "410 U.S. 113 (1973)".Length);
            new EditCiteBoundaryAction().EditCiteBoundary(ccf, doc.Application.Selection.Range);
            Assert.Equal("410 U.S. 113 (1973)", doc.Bookmarks[mark].Range.Text);
        }

        // Not a Citation for the selection, cancelled on the progress form: the selection handler is on again after.
        [Fact]
        public void BatchNotCite_Cancelled_TurnsTheSelectionHandlerBackOn()
        {
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            var ccf = new CheckCiteFormat(doc);
            new CCFAnalyzeAction(ccf).Analyze(new ProgressFormViewModel(), true);
            doc.Application.Selection.SetRange(0, doc.Content.End);
            var progress = new ProgressFormViewModel();
            progress.Cancel();
            new BatchNotCiteAction(ccf).BatchNotCite(progress);
            Assert.True((bool)typeof(VBAMacros).GetField("SelectionChangeHandlerEnabled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        }

        // A brief whose cite the user typed: check quotes lists the quote before the cite the service found, check
        // cite format proposes it (marking it), and the table of authorities, run next on the marked brief, lists it.
        [Fact]
        public void TypedCite_IsReadByCheckQuotesCheckCiteFormatAndTheTable()
        {
            Document doc = new DocumentClass { Content = { Text = "The Court held that \"the right of personal privacy includes the abortion decision,\" " + Roe + "." } };
            var cq = new CheckQuotes(doc);
            cq.Initialize(new ProgressFormViewModel());
            Assert.Equal(Roe, cq.getQuoteList().Single().citation);
            var ccf = new CheckCiteFormat(doc);
            new CCFAnalyzeAction(ccf).Analyze(new ProgressFormViewModel(), true);
            Assert.True(ccf.Cites.Single(c => c.original_string == Roe).changed);
            Assert.Equal("Roe v. Wade", new Node_Data(WordHelpers.WordVariableExists(doc, ccf.Cites.Single(c => c.original_string == Roe).name + "_NODE_DATA")).getTabName);
            var toa = new DirectTOA(doc);
            toa.Analyze(null, false, new ProgressFormViewModel());
            Assert.Equal(new[] { "<i>Roe v. Wade</i>, 410 U.S. 113 (1973)" }, toa.get_toa_entry_by_heading("Cases"));
        }

        // Table of authorities: written at the cursor, full cites (a pinpoint cite as its case's), alphabetical, no headings.
        [Fact]
        public void TableOfAuthorities_IsWrittenIntoTheDocument()
        {
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            doc.Content.InsertAfter(" Its limits: Roe v. Wade, 410 U.S. 113, 154 (1973).");
            doc.Application.Selection.SetRange(0, 0);
            var window = new WordWindow(doc, doc.ActiveWindow, null) { Context = new Context() };
            var toa = new DirectTOA(doc);
            toa.GetTOACiteList(window, toa.ReadMainStory(window.TelbenoDocument), new ProgressFormViewModel(), CancellationToken.None, null);
            string[] lines = doc.Content.Text.Split('\r');
            Assert.Equal("TABLE OF AUTHORITIES", lines[0]);
            Assert.StartsWith("42 U.S.C. § 1983\t", lines[1]);
            Assert.StartsWith(Roe + "\t", lines[2]);
            Assert.StartsWith("The Court held", lines[3]);
            Assert.True(doc.Bookmarks.Exists("CITRUS_TOA"));
        }

        // Task pane table: the layout groups cases before statutes, each alphabetical.
        [Fact]
        public void TableOfAuthorities_GroupsCasesBeforeStatutes()
        {
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            doc.Content.InsertAfter(" See Bowers v. Hardwick, 478 U.S. 186 (1986); 28 U.S.C. § 1331.");
            var toa = new DirectTOA(doc);
            toa.Analyze(null, false, new ProgressFormViewModel());
            Assert.Equal(new[] { "Cases", "Statutes" }, toa.get_toa_heading_list());
            Assert.Equal(new[] { "<i>Bowers v. Hardwick</i>, 478 U.S. 186 (1986)", "<i>Roe v. Wade</i>, 410 U.S. 113 (1973)" }, toa.get_toa_entry_by_heading("Cases"));
            Assert.Equal(new[] { "28 U.S.C. § 1331", "42 U.S.C. § 1983" }, toa.get_toa_entry_by_heading("Statutes"));
        }

        // The parent cite read from the service's reply, its markup plain; change tracking is on again after.
        [Fact]
        public void ParentInRange_IsReadAndTrackingStaysOn()
        {
            var abstractDoc = new WordAbstractDoc(new DocumentClass(), ZalsatiaAPI.Instance);
            Assert.Equal("Roe v. Wade, 410 U.S. 113", abstractDoc.getParentinRangeAdoc("<doc><cite><markup><i>Roe v. Wade</i>, 410 U.S. 113</markup></cite></doc>"));
            Assert.True(VBAMacros.TrackingOn);
        }

        // Task pane table: a deleted heading's entries move to "Other"; deleting "Other" then keeps them there.
        [Fact]
        public void TableOfAuthorities_DeletedHeadingsEntriesStayUnderOther()
        {
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            var toa = new DirectTOA(doc);
            toa.Analyze(null, false, new ProgressFormViewModel());
            toa.DeleteEntry(new WordAbstractDoc.TOA_Entry("Statutes", null));
            toa.DeleteEntry(new WordAbstractDoc.TOA_Entry("Other", null));
            Assert.Equal(new[] { "Cases", "Other" }, toa.get_toa_heading_list());
            Assert.Equal(new[] { "42 U.S.C. § 1983" }, toa.get_toa_entry_by_heading("Other"));
        }

        // Task pane table: merging keeps the cites merged in marked as cites, not as text to ignore.
        [Fact]
        public void TableOfAuthorities_MergedEntriesCitesStayCites()
        {
            var toa = new DirectTOA(Brief("the right of personal privacy includes the abortion decision"));
            toa.Analyze(null, false, new ProgressFormViewModel());
            toa.MergeEntries(toa.TOA_List.Select(h => h.Item2[0]).ToList());
            var cites = toa.TOA_List.Single(h => h.Item2.Count > 0).Item2.Single().cites;
            Assert.Equal(2, cites.Count);
            Assert.DoesNotContain(cites, c => WordHelpers.IsCitrusIgnoreBookmark(c.name));
        }

        // Task pane table: an entry moved to a heading named in other case moves there; to no heading, stays.
        [Fact]
        public void TableOfAuthorities_MovedEntryIsNeverLost()
        {
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            var toa = new DirectTOA(doc);
            toa.Analyze(null, false, new ProgressFormViewModel());
            int updates = 0;
            toa.OnTOAListUpdate += (sender, e) => updates++;
            WordAbstractDoc.TOA_Entry statute = toa.TOA_List.Single(h => h.Item1 == "Statutes").Item2[0];
            Assert.Throws<TableOfAuthorityException>(() => toa.MoveTOACitation(statute, "Rules"));
            Assert.Equal(new[] { "42 U.S.C. § 1983" }, toa.get_toa_entry_by_heading("Statutes"));
            toa.MoveTOACitation(statute, "cases");
            Assert.Equal(2, toa.get_toa_entry_by_heading("Cases").Count);
            Assert.Equal(1, updates);
        }

        // A jurisdiction table asks the service for the order the preferences choose.
        [Theory]
        [InlineData("alphabetic", "Jurisdiction,Alphabetic")]
        [InlineData("Order of appearance", "Jurisdiction,Appearance")]
        public void TableOfAuthorities_JurisdictionLayoutAsksForTheChosenOrder(string sort, string asked)
        {
            string prefs = Preferences.Current.TableOfAuthoritiesPreferenceXml
                .Replace("\"JurisdictionTOA\" value=\"false\"", "\"JurisdictionTOA\" value=\"true\"").Replace("\"CasesStatutesTOA\" value=\"true\"", "\"CasesStatutesTOA\" value=\"false\"")
                .Replace("\"alphabetic\"", "\"" + sort + "\"");
            new DirectTOA(Brief("the right of personal privacy includes the abortion decision")).Analyze(prefs, false, new ProgressFormViewModel());
            Assert.Contains(_server.Requests, r => r.Contains(asked));
        }

        // Adding the selection as an entry before the table was analyzed fails, and says so: no update is announced.
        [Fact]
        public void TableOfAuthorities_FailedAddIsNotAnnounced()
        {
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            var toa = new DirectTOA(doc);
            int updates = 0;
            toa.OnTOAListUpdate += (sender, e) => updates++;
            doc.Application.Selection.SetRange(0, 9);
            Assert.ThrowsAny<Exception>(() => toa.AddToaEntry());
            Assert.Equal(0, updates);
        }

        // Preferences without the entries' look: writing the table fails, and the failure reaches the caller.
        [Fact]
        public void TableOfAuthorities_FailureWhileWritingReachesTheCaller()
        {
            System.Xml.Linq.XElement entries = Preferences.Current.UserPreferencesElement.Element("tableofauthorities").Element("entries");
            entries.Remove();
            Document doc = Brief("the right of personal privacy includes the abortion decision");
            doc.Application.Selection.SetRange(0, 0);
            var window = new WordWindow(doc, doc.ActiveWindow, null) { Context = new Context() };
            var toa = new DirectTOA(doc);
            Assert.ThrowsAny<Exception>(() => toa.GetTOACiteList(window, toa.ReadMainStory(window.TelbenoDocument), new ProgressFormViewModel(), CancellationToken.None, null));
            Preferences.Current.UserPreferencesElement.Element("tableofauthorities").Add(entries);
        }

        // Work folders and clause bank, as the upload windows' view models call the services (the windows and their view
        // models are WPF): a folder made, the brief put in the folder picked (its URL), a new version, a stale one refused.
        [Fact]
        public void WorkFoldersAndClauseBank_KeepTheBrief()
        {
            var proxy = new WorkFolderServiceClient();
            string inputXml = "<workfolderitemlist><title>Roe brief</title></workfolderitemlist>";
            WorkFolderData folder = proxy.CreateWorkFolderItem(new WorkFolderRequest { InputXml = inputXml }).WorkFolderList.Single();
            var upload = new WorkFoldersUpload { DocFullName = "/tmp/brief.docx", DocContent = "v1" };
            bool isSuccess;
            WorkFolderMetaData made = proxy.UploadWorkFolderFile(folder.FolderPath, string.Empty, upload, out isSuccess);
            Assert.True(isSuccess);
            upload.FileID = made.FolderId; upload.ETag = made.ETAG; upload.DocContent = "v2";
            Assert.NotEqual(made.ETAG, proxy.UpdateWorkFolderFile(upload, out isSuccess));
            Assert.True(isSuccess);
            Assert.Equal("Older Version", proxy.UpdateWorkFolderFile(upload, out isSuccess)); // the ETag sent is now stale
            Assert.NotEmpty(new WorkFolderManager().GetCourierJobId(made.FolderId, made.FolderId));
            Assert.Contains("<ParentFolderPath>" + folder.FolderPath + "<", proxy.RetrieveFolderItemList());

            ClauseBankFolderData bank = proxy.CreateClauseBankItem(new ClauseBankFolderRequest { InputXml = inputXml }).ClauseBankFolderList.Single();
            proxy.UploadClauseBankFolderItem(bank.FolderPath, string.Empty, new ClauseBankUpload { DocFullName = "clause", DocContent = "c" }, out isSuccess);
            Assert.True(isSuccess);
            Assert.Contains("Roe brief", proxy.RetrieveClauseBankFolderList());
        }

        // Entitlement: a signed-in user has no document tools until the service grants them.
        [Fact]
        public void Entitlement_IsRefusedUntilGranted()
        {
            UserEntitlement none = new SecurityManager().UserEntitlement;
            Assert.False(none.CheckQuotes || none.TableOfAuthorities || none.WorkFolders || none.ClauseBank);
            _server.SetEntitlement("1500636,1500637,1000150,1517143");
            UserEntitlement granted = new SecurityManager().UserEntitlement;
            Assert.True(granted.CheckQuotes && granted.TableOfAuthorities && granted.WorkFolders && granted.ClauseBank);
        }
    }
}
