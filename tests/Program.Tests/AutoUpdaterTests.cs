using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Threading;
using System.Xml.Linq;
using AutoUpdateServices;
using BRALATRA.ZALSATIA.AutoUpdater.Client.UI.ViewModel;
using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation;
using BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests
{
    // The updater reads its settings once per AppDomain and keeps singletons: each test runs it in a
    // fresh AppDomain with its own config, against the stand-in services. Installed: 83 A 5.2, 85 B 3.0, 90 C 1.0 (paused).
    public class AutoUpdaterTests : IDisposable
    {
        /// <summary>
        /// The unique name is the AppData folder, the DirPath and the registry path under Software,
        /// so concurrent or leftover runs never share state.
        /// </summary>
        private readonly string rel = @"\AutoUpdaterTests\" + Guid.NewGuid().ToString("N");
        private readonly string dir;
        private UpdateServer server;

        public AutoUpdaterTests()
        {
            // The registry path keeps its backslashes, and only the file path uses the platform
            // separator.
            dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + rel.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            server?.Dispose();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The defaults make A newer than its installed 5.2 and C newer than its installed 1.0,
        /// while B stays level.
        /// </summary>
        private AppDomain Start(string latestA = "5.3", string latestC = "2.0")
        {
            string products = "";
            foreach (string[] p in new[] { new[] { "A", latestA }, new[] { "B", "3.0" }, new[] { "C", latestC } })
            {
                File.WriteAllText(Path.Combine(dir, p[0] + ".msi"), "installer " + p[0] + " " + p[1]);
                // The SessionToken's userPermIdUrn is the UserId the instrumentation entry is
                // expected to carry.
                File.WriteAllText(Path.Combine(dir, p[0] + ".xml"), "<T><ApplicationToken>APP-" + p[0] + "</ApplicationToken><SessionToken><![CDATA[<s><userPermIdUrn>user-1</userPermIdUrn></s>]]></SessionToken></T>");
                products += "<product applicationToken='APP-" + p[0] + "' version='" + p[1] + "' installer='" + p[0] + ".msi'/>";
            }
            File.WriteAllText(Path.Combine(dir, "products.xml"), "<products>" + products + "</products>");
            server = new UpdateServer(Path.Combine(dir, "products.xml"));
            string config = Path.Combine(dir, "updater.config");
            // MaxSize is copied from the updater's shipped config, so the tests run under the same
            // limit.
            File.WriteAllText(config, string.Format(@"<configuration><appSettings><add key='VCMUrl' value='{0}'/><add key='baseUrl' value='{0}'/>
<add key='Regpath64' value='Software{1}'/><add key='DirPath' value='{1}'/><add key='LogFile' value='\updater.log'/><add key='DownloadPath' value='{1}\Downloads'/><add key='MaxSize' value='{2}'/></appSettings></configuration>",
                server.BaseUrl, rel, ConfigurationManager.OpenExeConfiguration(typeof(ViewUpdateViewModel).Assembly.Location).AppSettings.Settings["MaxSize"].Value)); // as shipped
            AppDomain domain = AppDomain.CreateDomain("updater", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // Install is static and runs in the new domain, so the folder reaches it through
            // domain data.
            domain.SetData("dir", dir);
            domain.DoCallBack(Install);
            return domain;
        }

        private static void Install()
        {
            // Columns are key name, product, installed version and CheckforUpdate. C is installed
            // with checking off.
            foreach (string[] p in new[] { new[] { "83", "A", "5.2", "true" }, new[] { "85", "B", "3.0", "true" }, new[] { "90", "C", "1.0", "false" } })
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ConfigurationManager.AppSettings["Regpath64"] + "\\" + p[0]))
                {
                    key.SetValue("Name", "Product " + p[1]); key.SetValue("Version", p[2]); key.SetValue("CheckforUpdate", p[3]);
                    key.SetValue("ApplicationBit", "x64"); key.SetValue("AppTokenPath", Path.Combine((string)AppDomain.CurrentDomain.GetData("dir"), p[1] + ".xml"));
                }
            }
        }

        private T Run<T>(AppDomain domain, CrossAppDomainDelegate body, Func<bool> until = null)
        {
            // With no condition SpinUntil returns at once. Otherwise it waits up to 15 s and then
            // reads the result either way.
            try { domain.DoCallBack(body); SpinWait.SpinUntil(until ?? (() => true), 15000); return (T)domain.GetData("result"); }
            finally
            {
                // The key is deleted from inside the domain so its own Regpath64 is read. Passing
                // false means a missing key does not throw.
                domain.DoCallBack(() => Registry.CurrentUser.DeleteSubKeyTree(ConfigurationManager.AppSettings["Regpath64"], false));
                AppDomain.Unload(domain);
            }
        }

        private static void Result(object value) => AppDomain.CurrentDomain.SetData("result", value);

        /// <summary>
        /// Sorting by ProdID gives a stable string. No products gives "".
        /// </summary>
        private static string List(IEnumerable<ProductInfo> products) => string.Join(";", products.OrderBy(p => p.ProdID).Select(p => p.ProdID + " " + p.Version));

        private static ViewUpdateViewModel ViewModel()
        {
            ViewUpdateViewModel vm = ViewUpdateViewModel.GetInstance;
            vm.UpdateTooltip += (o, e) => { };
            return vm;
        }

        [Fact]
        public void CheckForUpdates_DownloadsNewerVersionAndViewUpdatesListsIt()
        {
            string[] r = Run<string[]>(Start(), () =>
            {
                ViewUpdateViewModel vm = ViewModel();
                vm.CheckForUpdateAvailable();
                vm.UpdateTaskbarIcon(); // as the View Updates window does
                Result(new[] { List(vm.Products), File.ReadAllText(vm.Products[0].DownLoadpath), vm.Tooltip, vm.GetLabel });
            });
            // Only A is listed: B is level and C is not checked.
            Assert.Equal(new[] { "83 5.3", "installer A 5.3", "Download Complete", "Apply updates to: " }, r);
        }

        [Fact]
        public void Options_ChangeWhichProductsAreChecked()
        {
            string[] r = Run<string[]>(Start(), () =>
            {
                ViewUpdateViewModel vm = ViewModel();
                vm.CheckForUpdateAvailable();
                ProductViewModel options = new ProductViewModel();
                options.Products.Single(p => p.ProdID == "83").CheckForUpdate = false;
                options.Products.Single(p => p.ProdID == "90").CheckForUpdate = true;
                options.ApplyOptions();
                string listed = List(vm.Products) + "|" + vm.Tooltip;
                vm.CheckForUpdateAvailable();
                Result(new[] { listed, List(vm.Products), string.Join(",", new ProductViewModel().Products.OrderBy(p => p.ProdID).Select(p => p.ProdID + "=" + p.CheckForUpdate)) });
            });
            // Applying options empties the list and resets the tooltip. The next check finds only
            // C, and the new choices persist for a new ProductViewModel.
            Assert.Equal(new[] { "|Up to Date", "90 2.0", "83=False,85=True,90=True" }, r);
        }

        [Theory]
        [InlineData("5.3", true)]
        [InlineData("5.10", true)]
        [InlineData("6.0", true)]
        [InlineData("5.2", false)]
        [InlineData("4.9", false)]
        public void Update_IsFoundOnlyForNewerVersion(string latest, bool found)
        {
            string r = Run<string>(Start(latest), () => Result(List(new AutoUpdaterVCM().GetProductUpdateDetails())));
            Assert.Equal(found ? "83 " + latest : "", r);
        }

        [Fact]
        public void Check_WhenServiceIsDown_FailsAndResetsTooltip()
        {
            AppDomain domain = Start();
            // With the server gone, each check fails with WebException.
            server.Dispose();
            string r = Run<string>(domain, () =>
            {
                ViewUpdateViewModel vm = ViewModel();
                try { vm.CheckForUpdateAvailable(); Result("no error"); }
                catch (WebException) { Result("WebException " + vm.Tooltip); }
            });
            Assert.Equal("WebException Up to Date", r);
        }

        [Fact]
        public void Checks_KeepEveryLogEntry()
        {
            AppDomain domain = Start();
            server.Dispose();
            Run<object>(domain, () =>
            {
                ViewUpdateViewModel vm = ViewModel();
                // Each attempt catches its own failure, so both run and both log.
                for (int i = 0; i < 2; i++) try { vm.CheckForUpdateAvailable(); } catch (WebException) { } // as two timer ticks do
            });
            // One "EventName" line per failed check. The second must not overwrite the first.
            Assert.Equal(2, File.ReadLines(Path.Combine(dir, "updater.log")).Count(l => l.StartsWith("EventName")));
        }

        [Fact]
        public void MenuClick_ReachesInstrumentationLogger()
        {
            // As the tray menu's click handler does for this header.
            Run<object>(Start(), () => Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData("AutoUpdater:Check for new updates", null, null, null, null, null, null, null)),
                () => server.LogEntries.Count > 0);
            XElement entry = Assert.Single(server.LogEntries);
            Assert.Equal(new[] { "AutoUpdater:Check for new updates", "user-1", "AutoUpdater" }, new[] { "Functionality", "UserId", "AppType" }.Select(n => (string)entry.Element(n)));
        }

        [Theory]
        [InlineData("CheckUpdate", "Check for new updates")]
        [InlineData("viewupdate", "Review available updates")]
        [InlineData("OptionsMenuItem", "Options")]
        [InlineData("Exit", "Exit")]
        public void MenuHeaders_AreTheTextsTheClickHandlerSwitchesOn(string resource, string header)
        {
            ResourceManager resources = new ResourceManager("BRALATRA.ZALSATIA.AutoUpdater.Client.UI.Properties.Resources", typeof(ViewUpdateViewModel).Assembly);
            // The click handler matches on these header texts, so changing a resource text changes
            // which action runs.
            Assert.Equal(header, resources.GetString(resource));
        }
    }
}
