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
    // Currency, US addresses, names, written-number mismatches and editing mistakes through 024's TokenizeAndAnalyzeDocument on Word XML.
    public class EngineEntitiesTests
    {
        private static readonly Lazy<SoftResponse> Response = new Lazy<SoftResponse>(Analyze);

        private static SoftResponse Analyze()
        {
            var file = Path.Combine(Path.GetTempPath(), "entities-" + Guid.NewGuid().ToString("N") + ".sqlite");
            File.WriteAllBytes(file, new byte[0]);
            Assert.True(new Symenex.DocumentAnalysis.DbUtility.SQLiteUpgrade(file).Upgrade(""));
            Environment.SetEnvironmentVariable("ENGINE_STORE", file);
            var path = Path.Combine(Path.GetDirectoryName(typeof(EngineEntitiesTests).Assembly.Location), "Data", "Engine", "Entities", "entities.xml");
            var store = new SQLite(file);
            var tiles = new TilesConfig(store, "Graphics", "CONTRACTS");
            var user = new UserData { Id = "nobody|nowhere" };
            var request = new TokenizeAndAnalyzeDocumentRequest
            {
                DocumentsXml = new List<DocumentXml> { new DocumentXml("entities.xml", File.ReadAllText(path)) },
                DocumentType = DocumentType.Xml, RequestSource = RequestSource.Web, Tiles = tiles.GetThinTiles(), ExeMap = tiles.ExeMap, LanguageRequested = "en-US",
                AnalysisPreferences = DataShaperHelper.ShapeSettingsForRequest(new SettingsResponse { DefinedTermSettings = store.GetDefinedTermSettings(user),
                    DictionaryEntries = store.GetAllAddendums(user), MasterLists = store.GetMasterList(user), PhraseGroupLists = store.GetPhraseSettings(user) })
            };
            var r = new DocumentAnalysisService().TokenizeAndAnalyzeDocument(request).Response;
            Assert.True(r.IsSuccess);
            return r;
        }

        // Paragraphs (0-based): 1 "...between Acme Widgets, Inc. and John Smith.", 2 "...pay five thousand dollars ($5,000.00)...",
        // 3 "The deposit is USD 1,000 ... supply ten (11) copies.", 4 "Notices go to 123 Main Street, Springfield, IL 62701.",
        // 5 "The the Seller shall deliver the goods  to the Buyer ."
        [Theory]
        [InlineData("Currency", "$5,000.00@2:43|USD 1,000@3:15|five thousand dollars@2:20")]
        [InlineData("US addresses", "123 Main Street, Springfield, IL 62701@4:14")]
        [InlineData("Names of people", "John Smith@1:61")]
        [InlineData("Company names", "Acme Widgets, Inc.@1:38")]
        [InlineData("Written numbers", "11@3:58")]
        [InlineData("Repeated words", "the@5:4")]
        [InlineData("Incorrect spacing", "goods@5:33|Buyer@5:47")]
        public void TokenizeAndAnalyzeDocument_ShowsEachEntityInItsGroupWithItsPosition(string group, string expected)
        {
            var r = Response.Value;
            var found = (r.Lists ?? new List<MicroEngineResult>()).Concat(r.Issues ?? new List<MicroEngineResult>()).Where(x => x.GroupName == group)
                .SelectMany(x => x.Sources.Select(s => (Symenex.DocumentAnalysis.Core.Common.Plus.SequentialTokenPlus)r.GetToken(s.TokenIds[0]))
                .Select(t => x.Title + "@" + t.StoryLineNumber + ":" + t.ParagraphCharacterOffset));
            Assert.Equal(expected.Split('|').OrderBy(s => s), found.OrderBy(s => s));
        }
    }
}
