using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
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
    // The standalone service started as the README says: mono-service runs its ServiceBase, whose OnStart warms up
    // the engine and opens the REST API and the Coordinator. It runs from a folder of its own holding a copy of its
    // binaries, with the store and report its build ships, and a config that gives the REST API and the Coordinator
    // free ports, so that two runs on one machine do not clash.
    public sealed class RunningAnalysisService : IDisposable
    {
        /// <summary>
        /// A unique folder, so that two runs on one machine do not share files or the lock.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "AnalysisEndpoints" + Guid.NewGuid().ToString("N"));
        public readonly string BaseAddress;
        private readonly Process _service;

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public RunningAnalysisService()
        {
            var exe = typeof(Symenex.DocumentAnalysis.StandAloneService.AnalysisEngineService).Assembly.Location;
            // The store and report come from the standalone service's own build output, four
            // folders up from the test binaries.
            var shipped = Path.Combine(Path.GetDirectoryName(exe), "../../../../Symenex.DocumentAnalysis.StandAloneService/bin/Debug");
            var binaries = Path.GetDirectoryName(exe);
            // Copies every test binary with its subfolder path kept, then the two shipped files
            // under Store/ and Reports/.
            foreach (var file in Directory.GetFiles(binaries, "*", SearchOption.AllDirectories).Select(f => f.Substring(binaries.Length + 1))
                .Select(f => (from: Path.Combine(binaries, f), to: f)).Concat(new[] { "Store/DocumentAnalysis.sqlite", "Reports/default.xslt" }.Select(f => (from: Path.Combine(shipped, f), to: f))))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, file.to)));
                File.Copy(file.from, Path.Combine(Dir, file.to), true);
            }
            exe = Path.Combine(Dir, Path.GetFileName(exe));
            var config = XDocument.Load(exe + ".config");
            var addresses = config.Descendants("baseAddresses").Elements("add").Select(a => a.Attribute("baseAddress")).ToList();
            // Each base address gets its own port, taken from a probe listener that has just been
            // released.
            addresses.ForEach(a => a.Value = new UriBuilder(a.Value) { Port = FreePort() }.ToString());
            // Relies on the config's order: the first base address is the REST API and the second
            // is the Coordinator, which the service is told to use.
            config.Root.Element("appSettings").Add(new XElement("add", new XAttribute("key", "CoordinatorAddress"), new XAttribute("value", addresses[1].Value)));
            config.Save(exe + ".config");
            // UriBuilder's string ends in "/", so "api/..." is appended directly; Client() trims
            // that slash.
            BaseAddress = addresses[0].Value;
            // --no-daemon keeps the service as this child process so it can be killed; the lock
            // file sits in the run's own folder.
            var start = new ProcessStartInfo("mono-service", $"--no-daemon -d:\"{Dir}\" -l:\"{Dir}/lock\" \"{exe}\"") { UseShellExecute = false };
            _service = Process.Start(start);
            // Polls the pulse once a second for up to 180 tries, stopping early if the service
            // exits. The constructor never fails, so a service that does not start shows up as
            // failing tests.
            for (var i = 0; i < 180 && !_service.HasExited; i++)
            {
                try { new HttpClient().GetStringAsync(BaseAddress + "api/Settings/GetPulse").Wait(); return; }
                catch (AggregateException) { Thread.Sleep(1000); }
            }
        }

        // The Symenex.DocumentAnalysis.AnalysisClient client, called as the add-in calls it.
        public Analysis Client() => new Analysis(new ApiConfiguration { ServerBaseAddress = BaseAddress.TrimEnd('/'), ProductKey = "NO-KEY", CustomerId = "C1" }, () => new HttpClientHandler(), "en-US");

        public void Dispose()
        {
            if (!_service.HasExited) _service.Kill();
            // Waits for the exit before the folder is deleted, so no file is still held open.
            _service.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// One running service is shared by all tests in this class.
    /// </summary>
    public class ServiceEndpointsTests : IClassFixture<RunningAnalysisService>
    {
        private readonly RunningAnalysisService _service;
        public ServiceEndpointsTests(RunningAnalysisService service) => _service = service;

        // The README's start: the service answers its pulse and refuses an invalid product key.
        [Fact]
        public void ServiceStartsAnswersPulseAndRefusesAnInvalidProductKey()
        {
            var http = new HttpClient { BaseAddress = new Uri(_service.BaseAddress + "api/") };
            // "TimeStump" is spelled as the service writes it.
            Assert.Contains("\"TimeStump\"", http.GetStringAsync("Settings/GetPulse").Result);
            var request = new StringContent("{\"ProductKey\":\"NOT-A-VALID-KEY\",\"DocumentText\":\"<w:document/>\"}", Encoding.UTF8, "application/json");
            var answer = http.PostAsync("Tokenize/PostXml", request).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("\"IsSuccess\":false", answer);
            Assert.Contains("Invalid productKey", answer);
        }

        private List<string> Addendums(Analysis client) => client.GetAddendums<SettingsResponse>().Result.DictionaryEntries.Select(e => e.ResourceName).ToList();

        [Fact]
        public void SettingsReachTheNextAnalysisAndRoundTripThroughExportImportUpgrade()
        {
            var client = _service.Client();
            // The category is stored as "CompanyName" and the value is stored trimmed, as checked
            // against the store below.
            var acme = new DictionaryRequest { CategoryName = "Company names", ResourceType = "Ignore", Value = " Acme Widgets " };
            Assert.True(client.AddToDictionary(acme).Result > 0);

            // The rows PostXml's GetUserSettings reads for the engine once the key check passes.
            var store = new Store(Path.Combine(_service.Dir, "Store/DocumentAnalysis.sqlite"));
            // The service runs as this same user on this machine, so it builds the same id.
            var user = new UserData { Id = Environment.UserName + "|" + Environment.UserDomainName };
            Assert.Contains(store.GetAllAddendums(user), a => a.ResourceName == "Acme Widgets" && a.Category == "CompanyName" && a.ResourceType == "Ignore");

            var quotes = new DefinedTermSettingValue { Description = "Quotes", Value = "Single" };
            Assert.True(client.AddDefinedTermSettings(new List<DefinedTermSetting> { new DefinedTermSetting { Settings = new List<DefinedTermSettingValue> { quotes } } }).Result);
            Assert.Equal("Single", client.GetDefinedTermSettings<SettingsResponse>().Result.DefinedTermSettings.Single().Settings.Single().Value);

            // The settings are exported before the entry is removed, so the import can bring the
            // entry back.
            string file, exported = client.ExportSettings().Result;
            Assert.Contains("<Value>Acme Widgets</Value>", exported);
            File.WriteAllText(file = Path.Combine(_service.Dir, "settings.xml"), exported);

            Assert.True(client.RemoveFromDictionary(acme).Result);
            Assert.DoesNotContain("Acme Widgets", Addendums(client));
            Assert.True(client.ImportSettings(file).Result);
            Assert.Contains("Acme Widgets", Addendums(client));

            File.WriteAllText(file, exported.Replace("Acme Widgets", "Acme Gadgets"));
            Assert.True(client.UpgradeSettings(file).Result);
            // Upgrade replaces the entry rather than adding to it: only "Acme Gadgets" is left.
            Assert.Equal(new[] { "Acme Gadgets" }, Addendums(client));
            Assert.NotEmpty(client.GetSettings<SettingsResponse>().Result.PhraseGroupLists);
        }

        // A bad request is answered with an error status, and mono-service goes on serving.
        [Fact]
        public void ABadRequestIsAnsweredWithAnErrorAndTheServiceGoesOn()
        {
            var http = new HttpClient { BaseAddress = new Uri(_service.BaseAddress + "api/") };
            var empty = http.PostAsync("Tokenize/PostXml", new StringContent("", Encoding.UTF8, "application/json")).Result;
            // An empty body gets 500 and "{}" to ImportSettings gets 400; the pulse must still
            // answer after both.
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

            // The report is a .docx, which is a zip; its main part is word/document.xml.
            var text = new StreamReader(new ZipArchive(new MemoryStream(report)).GetEntry("word/document.xml").Open()).ReadToEnd();
            Assert.Contains("Document: Lease.docx", text);
            // A report row is rendered as "Category: Text (count)".
            Assert.Contains("Unused: Premises (2)", text);
        }
    }
}
