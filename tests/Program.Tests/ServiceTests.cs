using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

namespace Program.Tests
{
    public class ServiceTests
    {
        private const string BaseAddress = "http://localhost:8738/"; // the service entry of the exe's App.config

        // The standalone service started as the README says: mono-service runs its ServiceBase, whose
        // OnStart warms up the engine and opens the REST API and the Coordinator. It runs in a folder
        // of its own, with an empty store file where the config's SQLiteStore points.
        [Fact]
        public void ServiceStartsAnswersPulseAndRefusesAnInvalidProductKey()
        {
            var exe = typeof(Symenex.DocumentAnalysis.StandAloneService.AnalysisEngineService).Assembly.Location;
            var dir = Path.Combine(Path.GetTempPath(), "AnalysisService" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Store"));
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
                        try { pulse = client.GetStringAsync(BaseAddress + "api/Settings/GetPulse").Result; }
                        catch (AggregateException) { Thread.Sleep(1000); }
                    }
                    Assert.NotNull(pulse);
                    Assert.Contains("\"TimeStump\"", pulse);

                    var request = new StringContent("{\"ProductKey\":\"NOT-A-VALID-KEY\",\"DocumentText\":\"<w:document/>\"}", Encoding.UTF8, "application/json");
                    var answer = client.PostAsync(BaseAddress + "api/Tokenize/PostXml", request).Result.Content.ReadAsStringAsync().Result;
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
