using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Symenex.DocumentAnalysis.AnalysisService;
using Symenex.DocumentAnalysis.Core;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.DocumentAnalysis.DataLayer.Implementations;
using Xunit;

namespace Program.Tests
{
    // The engine (Symenex.DocumentAnalysis.Core) through Symenex.DocumentAnalysis.AnalysisService's service, Sample and the warm-up, over a store built by the DbUpgrade code path.
    public class EngineTests
    {
        private static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(EngineTests).Assembly.Location), "Data", "Engine");
        internal static readonly string Store = MakeStore();

        private static string MakeStore()
        {
            var file = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N") + ".sqlite");
            File.WriteAllBytes(file, new byte[0]);
            Assert.True(new Symenex.DocumentAnalysis.DbUtility.SQLiteUpgrade(file).Upgrade(""));
            Environment.SetEnvironmentVariable("ENGINE_STORE", file); // App.config: SQLiteStore = %ENGINE_STORE%
            return file;
        }

        // Each finding of a result group: its text and the (paragraph, offset) of its first token.
        internal static List<(string Text, int Line, int Offset)> Found(SoftResponse r, string group) =>
            (r.Lists ?? new List<MicroEngineResult>()).Concat(r.Issues ?? new List<MicroEngineResult>()).Where(x => x.GroupName == group)
                .SelectMany(x => (x.Sources ?? new List<MicroEnginePhrase>()).Select(s => (Symenex.DocumentAnalysis.Core.Common.Plus.SequentialTokenPlus)r.GetToken(s.TokenIds[0])).Select(t => (x.Title, t.StoryLineNumber, t.ParagraphCharacterOffset))).ToList();

        // Symenex.DocumentAnalysis.AnalysisService's TokenizeAndAnalyzeDocument on a file, with the CONTRACTS tiles and the DEFAULT profile's settings of the test store.
        internal static SoftResponse Analyze(string path, DocumentType type, string tileSet = "CONTRACTS", string clientVersion = null, string productKey = null)
        {
            var store = new SQLite(Store);
            var tiles = new TilesConfig(store, "Graphics", tileSet);
            var user = new UserData { Id = "nobody|nowhere" };
            var name = Path.GetFileName(path);
            var request = new TokenizeAndAnalyzeDocumentRequest
            {
                DocumentsXml = new List<DocumentXml> { type == DocumentType.Document ? new DocumentXml(name, File.ReadAllBytes(path)) : new DocumentXml(name, File.ReadAllText(path)) },
                DocumentType = type, RequestSource = RequestSource.Web, Tiles = tiles.GetThinTiles(), ExeMap = tiles.ExeMap, LanguageRequested = "en-US",
                ClientVersion = clientVersion, ProductKey = productKey,
                AnalysisPreferences = DataShaperHelper.ShapeSettingsForRequest(new SettingsResponse { DefinedTermSettings = store.GetDefinedTermSettings(user),
                    DictionaryEntries = store.GetAllAddendums(user), MasterLists = store.GetMasterList(user), PhraseGroupLists = store.GetPhraseSettings(user) })
            };
            var r = new DocumentAnalysisService().TokenizeAndAnalyzeDocument(request).Response;
            Assert.True(r.IsSuccess, string.Join("\n", (r.Messages ?? new List<MicroEngineMessage>()).Select(m => m.Message)));
            return r;
        }

        [Theory]
        [InlineData("contract.xml", DocumentType.Xml)]
        [InlineData("contract.docx", DocumentType.Document)]
        [InlineData("contract.txt", DocumentType.Openxml)]
        public void TokenizeAndAnalyzeDocument_FindsDatesOfEachInputKind(string file, DocumentType type)
        {
            var r = Analyze(Path.Combine(Data, file), type);
            Assert.Equal(new[] { ("January 15, 2020", 1, 60), ("December 31, 2021", 11, 27) }, Found(r, "Dates"));
        }

        // A 4.x client gets the versioned tile labels; tile groups without a report group keep theirs.
        [Fact]
        public void TokenizeAndAnalyzeDocument_ForAVersion4Client_RelabelsTheTiles()
        {
            var r = Analyze(Path.Combine(Data, "contract.txt"), DocumentType.Openxml, "CONTRACTS", "4.0", "XX");
            Assert.Equal(new[] { ("January 15, 2020", 1, 60), ("December 31, 2021", 11, 27) }, Found(r, "Dates"));
            Assert.Contains(r.Tiles, t => t.Title == "Specifics" && t.Groups.All(g => g.ReportGroup == null));
        }

        // A binary Word 97-2003 file is not a package: it is not read, and the files before and after it still are.
        [Fact]
        public void SampleProcessFiles_DoesNotReadABinaryDocAsAPackage()
        {
            var doc = Path.Combine(Path.GetTempPath(), "old-" + Guid.NewGuid().ToString("N") + ".doc");
            File.WriteAllBytes(doc, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.Concat(new byte[504]).ToArray());
            var txt = Path.Combine(Data, "contract.txt");
            var r = new Sample().ProcessFiles(false, false, ETrackChangesView.Final, RequestSource.Web, new[] { txt, doc });
            Assert.Equal(new[] { txt }, r.Documents.Select(d => d.Name));
            Assert.Equal(2, Found(r, "Dates").Count);
            Assert.Equal(new[] { txt }, new Sample().ProcessFiles(false, false, ETrackChangesView.Final, RequestSource.Web, new[] { doc, txt }).Documents.Select(d => d.Name));
        }

        // A one-row table gives a single empty cell token (the row end); put back into the response, it takes its place in document order.
        [Fact]
        public void TokenizeAndAnalyzeDocument_KeepsTokensInOrderAfterAOneRowTable()
        {
            var xml = File.ReadAllText(Path.Combine(Data, "contract.xml"));
            int start = xml.IndexOf("<w:body>") + "<w:body>".Length, end = xml.IndexOf("</w:body>");
            var path = Path.Combine(Path.GetTempPath(), "emptycell-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, xml.Substring(0, start)
                + "<w:tbl><w:tr><w:tc><w:p><w:r><w:t>Name</w:t></w:r></w:p></w:tc><w:tc><w:p><w:r><w:t>Acme</w:t></w:r></w:p></w:tc></w:tr></w:tbl>"
                + "<w:p><w:r><w:t xml:space=\"preserve\">The parties sign below.</w:t></w:r></w:p>" + xml.Substring(end));
            var ids = Analyze(path, DocumentType.Xml).Documents.Single().Tokens.Select(t => t.Id).ToList();
            Assert.Equal(ids.OrderBy(i => i), ids);
        }

        [Fact]
        public void SampleProcessFiles_TokenizesEveryFileOfTheFolder()
        {
            var files = Directory.GetFiles(Data).OrderBy(f => f).ToArray();
            var r = new Sample().ProcessFiles(false, false, ETrackChangesView.Final, RequestSource.Web, files);
            Assert.Equal(files, r.Documents.Select(d => d.Name));
            Assert.All(r.Documents, d => Assert.Equal(167, d.Tokens.Count));
            Assert.Equal(2, Found(r, "Dates").Count); // the dates engine reads the first document only
        }

        [Fact]
        public void WarmUp_RunsTheEmbeddedDocumentWithoutErrors()
        {
            var r = Symenex.DocumentAnalysis.Core.WarmUp.WithDocument.Go();
            Assert.DoesNotContain(r.Messages ?? new List<MicroEngineMessage>(), m => m.Severity == Severity.Error || m.Severity == Severity.Fatal);
            Assert.True(r.Documents.Single().Tokens.Count > 100);
        }
    }
}
