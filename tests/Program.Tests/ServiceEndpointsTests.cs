using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Reports;
using Xunit;
using DefinedTermSetting = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DefinedTermSetting;
using DefinedTermSettingValue = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.DefinedTermSettingValue;
using SettingsResponse = Symenex.DocumentAnalysis.AnalysisClient.Data.Settings.SettingsResponse;
using Store = Symenex.DocumentAnalysis.DataLayer.Implementations.SQLite;

namespace Program.Tests
{
    // The standalone service (README's start) in a folder holding copies of the store and report its build ships.
    public sealed class RunningAnalysisService : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "AnalysisEndpoints" + Guid.NewGuid().ToString("N"));
        private readonly Process _service;

        public RunningAnalysisService()
        {
            var exe = typeof(Symenex.DocumentAnalysis.StandAloneService.AnalysisEngineService).Assembly.Location;
            var shipped = Path.Combine(Path.GetDirectoryName(exe), "../../../../025_SymenexDocumentAnalysisStandAlon/bin/Debug");
            foreach (var file in new[] { "Store/DocumentAnalysis.sqlite", "Reports/default.xslt" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, file)));
                File.Copy(Path.Combine(shipped, file), Path.Combine(Dir, file));
            }
            _service = Process.Start(new ProcessStartInfo("mono-service", $"--no-daemon -d:\"{Dir}\" -l:\"{Dir}/lock\" \"{exe}\"") { UseShellExecute = false });
            for (var i = 0; i < 180 && !_service.HasExited; i++)
            {
                try { new HttpClient().GetStringAsync("http://localhost:8738/api/Settings/GetPulse").Wait(); return; }
                catch (AggregateException) { Thread.Sleep(1000); }
            }
        }

        // The 007 client, called as the add-in calls it.
        public Analysis Client() => new Analysis(new ApiConfiguration { ServerBaseAddress = "http://localhost:8738", ProductKey = "NO-KEY", CustomerId = "C1" }, () => new HttpClientHandler(), "en-US");

        public void Dispose()
        {
            if (!_service.HasExited) _service.Kill();
            _service.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }

    public class ServiceEndpointsTests : IClassFixture<RunningAnalysisService>
    {
        private readonly RunningAnalysisService _service;
        public ServiceEndpointsTests(RunningAnalysisService service) => _service = service;

        private List<string> Addendums(Analysis client) => client.GetAddendums<SettingsResponse>().Result.DictionaryEntries.Select(e => e.ResourceName).ToList();

        [Fact]
        public void SettingsReachTheNextAnalysisAndRoundTripThroughExportImportUpgrade()
        {
            var client = _service.Client();
            var acme = new DictionaryRequest { CategoryName = "Company names", ResourceType = "Ignore", Value = " Acme Widgets " };
            Assert.True(client.AddToDictionary(acme).Result > 0);

            // The rows PostXml's GetUserSettings reads for the engine once the key check passes.
            var store = new Store(Path.Combine(_service.Dir, "Store/DocumentAnalysis.sqlite"));
            var user = new UserData { Id = Environment.UserName + "|" + Environment.UserDomainName };
            Assert.Contains(store.GetAllAddendums(user), a => a.ResourceName == "Acme Widgets" && a.Category == "CompanyName" && a.ResourceType == "Ignore");

            var quotes = new DefinedTermSettingValue { Description = "Quotes", Value = "Single" };
            Assert.True(client.AddDefinedTermSettings(new List<DefinedTermSetting> { new DefinedTermSetting { Settings = new List<DefinedTermSettingValue> { quotes } } }).Result);
            Assert.Equal("Single", client.GetDefinedTermSettings<SettingsResponse>().Result.DefinedTermSettings.Single().Settings.Single().Value);

            string file, exported = client.ExportSettings().Result;
            Assert.Contains("<Value>Acme Widgets</Value>", exported);
            File.WriteAllText(file = Path.Combine(_service.Dir, "settings.xml"), exported);

            Assert.True(client.RemoveFromDictionary(acme).Result);
            Assert.DoesNotContain("Acme Widgets", Addendums(client));
            Assert.True(client.ImportSettings(file).Result);
            Assert.Contains("Acme Widgets", Addendums(client));

            File.WriteAllText(file, exported.Replace("Acme Widgets", "Acme Gadgets"));
            Assert.True(client.UpgradeSettings(file).Result);
            Assert.Equal(new[] { "Acme Gadgets" }, Addendums(client));
            Assert.NotEmpty(client.GetSettings<SettingsResponse>().Result.PhraseGroupLists);
        }

        // A bad request is answered with an error status, and mono-service goes on serving.
        [Fact]
        public void ABadRequestIsAnsweredWithAnErrorAndTheServiceGoesOn()
        {
            var http = new HttpClient { BaseAddress = new Uri("http://localhost:8738/api/") };
            var empty = http.PostAsync("Tokenize/PostXml", new StringContent("", Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.InternalServerError, empty.StatusCode);
            var json = http.PostAsync("Settings/ImportSettings", new StringContent("{}", Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.BadRequest, json.StatusCode);
            Assert.Contains("\"TimeStump\"", http.GetStringAsync("Settings/GetPulse").Result);
        }

        [Fact]
        public void GenerateReportReturnsADocxFromTheDefaultReport()
        {
            var report = _service.Client().GenerateReport(new ReportData
            {
                Header = new ReportDataHeader { ReportDocuments = new List<ReportDocument> { new ReportDocument { DocumentName = "Lease.docx" } } },
                ReportRows = new List<ReportDataRow> { new ReportDataRow { ReportGroup = "Defined terms", Category = "Unused", Text = "Premises", Counts = new List<CountByDocument> { new CountByDocument { Count = 2 } } } }
            }).Result;

            var text = new StreamReader(new ZipArchive(new MemoryStream(report)).GetEntry("word/document.xml").Open()).ReadToEnd();
            Assert.Contains("Document: Lease.docx", text);
            Assert.Contains("Unused: Premises (2)", text);
        }
    }
}
