using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Program.Tests
{
    public class ServiceTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // The standalone service started as the README says: mono-service runs its ServiceBase, whose
        // OnStart warms up the engine and opens the REST API and the Coordinator. It runs in a folder
        // of its own, with an empty store file where the config's SQLiteStore points, from a copy of
        // its binaries whose config gives the REST API and the Coordinator free ports.
        [Fact]
        public void ServiceStartsAnswersPulseAndRefusesAnInvalidProductKey()
        {
            var exe = typeof(Symenex.DocumentAnalysis.StandAloneService.AnalysisEngineService).Assembly.Location;
            var dir = Path.Combine(Path.GetTempPath(), "AnalysisService" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Store"));
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(exe))) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            exe = Path.Combine(dir, Path.GetFileName(exe));
            var config = XDocument.Load(exe + ".config");
            var addresses = config.Descendants("baseAddresses").Elements("add").Select(a => a.Attribute("baseAddress")).ToList();
            addresses.ForEach(a => a.Value = new UriBuilder(a.Value) { Port = FreePort() }.ToString());
            config.Root.Element("appSettings").Add(new XElement("add", new XAttribute("key", "CoordinatorAddress"), new XAttribute("value", addresses[1].Value)));
            config.Save(exe + ".config");
            string baseAddress = addresses[0].Value;
            File.WriteAllBytes(Path.Combine(dir, "Store", "DocumentAnalysis.sqlite"), new byte[0]);
            var psi = new ProcessStartInfo("mono-service", $"--no-daemon -d:\"{dir}\" -l:\"{dir}/service.lock\" \"{exe}\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var service = Process.Start(psi))
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                service.BeginOutputReadLine();
                service.BeginErrorReadLine();
                try
                {
                    string pulse = null;
                    for (var i = 0; i < 180 && pulse == null && !service.HasExited; i++)
                    {
                        try { pulse = client.GetStringAsync(baseAddress + "api/Settings/GetPulse").Result; }
                        catch (AggregateException) { Thread.Sleep(1000); }
                    }
                    Assert.NotNull(pulse);
                    Assert.Contains("\"TimeStump\"", pulse);

                    var request = new StringContent("{\"ProductKey\":\"NOT-A-VALID-KEY\",\"DocumentText\":\"<w:document/>\"}", Encoding.UTF8, "application/json");
                    var answer = client.PostAsync(baseAddress + "api/Tokenize/PostXml", request).Result.Content.ReadAsStringAsync().Result;
                    Assert.Contains("\"IsSuccess\":false", answer);
                    Assert.Contains("Invalid productKey", answer);
                }
                finally
                {
                    if (!service.HasExited) service.Kill();
                    service.WaitForExit();
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
