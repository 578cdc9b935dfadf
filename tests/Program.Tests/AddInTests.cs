using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Office.Interop.Word;
using ApplicationFactory = Microsoft.Office.Tools.Word.ApplicationFactory;
using Newtonsoft.Json;
using Symenex.DocumentAnalysis.AddIn;
using Symenex.DocumentAnalysis.AddIn.UI;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AnalysisService;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.DocumentAnalysis.DataLayer.Implementations;
using Xunit;
using AnalysisRequest = Symenex.DocumentAnalysis.Core.Common.DataContracts.AnalysisRequest;

namespace Program.Tests
{
    // The document-analysis add-in (Symenex.DocumentAnalysis.AddIn) on the stand-in Word, and the analysis path behind its product-key check.
    public class AddInTests
    {
        private static readonly string Agreement = Path.Combine(Path.GetDirectoryName(typeof(AddInTests).Assembly.Location), "Data", "AddIn", "agreement.xml");
        private static readonly string[] WordEvents = { "WindowSelectionChange", "DocumentChange", "DocumentOpen", "DocumentBeforeClose", "DocumentBeforeSave" };

        private static Document Open(ApplicationClass word)
        {
            object path = Agreement;
            return word.Documents.Open(ref path);
        }

        private static bool Handles(ApplicationClass word, string wordEvent, object addIn) =>
            (((Delegate)typeof(ApplicationClass).GetField(wordEvent, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(word))?.GetInvocationList() ?? new Delegate[0]).Any(d => d.Target == addIn);

        // The only ThisAddIn of the run: VSTO's Globals take one add-in per domain.
        [Fact]
        public void Start_AttachesWordEventsFailsTheKeylessLicenceAndDetachesOnShutdown()
        {
            var word = new ApplicationClass();
            Open(word);
            var addIn = new ThisAddIn(new ApplicationFactory(word), null);
            addIn.Start();
            Assert.All(WordEvents, e => Assert.True(Handles(word, e, addIn), e));

            var wait = Stopwatch.StartNew();
            while (addIn.ProductKeyValidated && wait.Elapsed < TimeSpan.FromSeconds(30)) Thread.Sleep(100);
            Assert.False(addIn.ProductKeyValidated); // no key: the ribbon's getEnabled reads this and disables every button

            var wordThread = new Thread(addIn.Stop); // Word's own thread: the add-in shuts that thread's dispatcher down
            wordThread.Start();
            wordThread.Join();
            Assert.All(WordEvents, e => Assert.False(Handles(word, e, addIn), e));
        }

        // Word runs the add-in in a domain of its own whose configuration is the add-in's .dll.config; the About
        // dialog's contact lines come from there.
        [Fact]
        public void About_ShowsTheEmailAndPhoneOfTheAddInsConfig()
        {
            var config = typeof(ThisAddIn).Assembly.Location + ".config";
            var domain = AppDomain.CreateDomain("Word", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(() =>
                {
                    var addIn = new ThisAddIn(new ApplicationFactory(new ApplicationClass()), null);
                    addIn.Start();
                    var about = (AboutDialogViewModel)DialogHelper.GetAboutDialogViewModel(ConfigurationProvider.Configuration);
                    AppDomain.CurrentDomain.SetData("about", about.Email + " " + about.Phone);
                    var wordThread = new Thread(addIn.Stop);
                    wordThread.Start();
                    wordThread.Join();
                });
                Assert.Equal("support@example.com +1 555 0100", domain.GetData("about"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        // Symenex.DocumentAnalysis.AnalysisEngine's PostXml after its key check, in-process: the request the client built goes to Symenex.DocumentAnalysis.AnalysisService's engine.
        private class EngineHandler : HttpMessageHandler
        {
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage message, CancellationToken cancellationToken)
            {
                var a = JsonConvert.DeserializeObject<AnalysisRequest>(await message.Content.ReadAsStringAsync());
                var store = new SQLite(EngineTests.Store);
                var tiles = new TilesConfig(store, "Graphics", "CONTRACTS");
                var user = new UserData { Id = "nobody|nowhere" };
                var r = new DocumentAnalysisService().TokenizeAndAnalyzeDocument(new TokenizeAndAnalyzeDocumentRequest
                {
                    DocumentsXml = a.DocumentsXml, DocumentType = DocumentType.Xml, RequestSource = RequestSource.Addin, HiddenText = a.HiddenText,
                    TrackChangesView = a.TrackChangesView, Tiles = tiles.GetThinTiles(), ExeMap = tiles.ExeMap, LanguageRequested = "en-US",
                    AnalysisPreferences = DataShaperHelper.ShapeSettingsForRequest(new SettingsResponse { DefinedTermSettings = store.GetDefinedTermSettings(user),
                        DictionaryEntries = store.GetAllAddendums(user), MasterLists = store.GetMasterList(user), PhraseGroupLists = store.GetPhraseSettings(user) })
                });
                r.IsSuccess = r.Response.IsSuccess;
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(r)) };
            }
        }

        private class EngineLogin : IUserLogin
        {
            public string UserName => "nobody";
            public bool IsLoggedIn => true;
            public HttpMessageHandler GetAuthorization() => new EngineHandler();
            public void LogIn(string user, string password, bool rememberMe = false) { }
            public void LogOut() { }
        }

        // A ribbon tile button runs RunTileAnalysis(tag), and the task pane opens the tile whose Id is that tag: Symenex.DocumentAnalysis.AnalysisEngine gives the engine's tiles
        // their TileAbbreviation as Id (TilesConfig.AddTileDisplayInfo). Every tag of Ribbon.xml but TFC (no engine runs final checks) is one.
        [Fact]
        public void RibbonTileButtonTags_AreTileIdsOfTheContractsTileSet()
        {
            var tags = XDocument.Load(Path.Combine(Path.GetDirectoryName(typeof(AddInTests).Assembly.Location), "Ribbon.xml")).Descendants()
                .Where(e => ((string)e.Attribute("id") ?? "").StartsWith("buttonT_")).Select(e => (string)e.Attribute("tag"));
            var r = EngineTests.Analyze(Agreement, DocumentType.Xml);
            var ids = new TilesConfig(new SQLite(EngineTests.Store), "Graphics", "CONTRACTS").AddTileDisplayInfo(r.Tiles).Select(t => t.Id);
            Assert.Equal(new[] { "TFC" }, tags.Except(ids));
        }

        // Live-Link asks for an analysis while a scan runs: the request is turned away, and the running scan stays
        // marked as running and completes on its own.
        [Fact]
        public void Analysis_ARequestDuringARunningScanLeavesThatScanRunning()
        {
            var data = (Data)Activator.CreateInstance(typeof(Data), new object[5]); // no document, service or dispatcher: the request is turned away first
            data.IsAnalysing = true;
            var completed = false;
            data.AnalysisComplete += (sender, e) => completed = true;
            data.Analyze(AnalysisInitiatingAction.LiveLink, AnalysisDocumentScope.Full).Wait();
            Assert.Equal((true, false), (data.IsAnalysing, completed));
        }

        [Fact]
        public void Analysis_TheEngineFindsTheDateAndNavigationSelectsItInWord()
        {
            var word = new ApplicationClass();
            var document = Open(word);
            var config = new ApiConfiguration { ServerBaseAddress = "http://localhost:8738", StorageDirectory = Path.GetTempPath() };
            var context = new AnalysisClientWord(config, new EngineLogin()).PerformAnalysis(document).Result;

            var date = context.Response.Lists.First(x => x.Title == "January 15, 2020");
            var range = context.Navigation.GetNavigationRange(date.Sources[0], context.AllDocumentTokens);
            Assert.Equal("January 15, 2020", range.Text);
            Assert.Equal("Supply Agreement\r".Length + "This Agreement (the \"Agreement\") is made on ".Length, range.Start);

            document.Highlight(range, false, false, 0, EStoryType.Main);
            Assert.Equal("January 15, 2020", word.Selection.Range.Text);
        }
    }
}
