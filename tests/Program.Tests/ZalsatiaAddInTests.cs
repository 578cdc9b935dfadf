using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Word;
using Xunit;
using ZalsatiaServices;
using ApplicationFactory = Microsoft.Office.Tools.Word.ApplicationFactory;

namespace Program.Tests
{
    // The Telbeno Zalsatia add-in (Telbeno.Zalsatia.Word) on the stand-in Word: its start-up, and ribbon jobs fired through the ribbon callbacks.
    public class ZalsatiaAddInTests : IDisposable
    {
        private static readonly string[] WordEvents = { "WindowActivate", "DocumentBeforeClose", "WindowSelectionChange", "MailMergeBeforeMerge", "ProtectedViewWindowDeactivate" };
        private static readonly ApplicationClass Word = new ApplicationClass();
        private static WordAddIn addIn;
        private static WordRibbon ribbon;
        private readonly ZalsatiaServicesServer _server = new ZalsatiaServicesServer();

        public ZalsatiaAddInTests()
        {
            if (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") == null)
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid().ToString("N")));
            ZalsatiaRibbonJobsTests.Setting("ServiceUrl", _server.BaseUrl);
            // Globals take one add-in per domain: the first test starts it, on a brief with a case cite.
            if (addIn == null)
            {
                object brief = Path.Combine(Path.GetDirectoryName(typeof(ZalsatiaAddInTests).Assembly.Location), "Data", "ZalsatiaAddIn", "brief.xml");
                Word.Documents.Open(ref brief);
                addIn = new WordAddIn(new ApplicationFactory(Word), null);
                addIn.Start();
                ribbon = (WordRibbon)addIn.RequestRibbon();
                ribbon.RibbonLoad(new RibbonUIClass());
            }
            new SecurityManager().AuthenticateUser("jane", null);
        }

        public void Dispose() => _server.Dispose();

        private static RibbonControlClass Control(string id) => new RibbonControlClass(id, Word.ActiveWindow);

        private static bool Handles(string wordEvent) =>
            (((Delegate)typeof(ApplicationClass).GetField(wordEvent, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Word))?.GetInvocationList() ?? new Delegate[0]).Any(d => d.Target == addIn);

        [Fact]
        public void Start_AttachesWordEventsServesTheAdaptationsRibbonAndDisablesWhatTheUserIsNotEntitledTo()
        {
            Assert.All(WordEvents, e => Assert.True(Handles(e), e));

            var config = TelbenoConfiguration.TelbenoConfigurationInstance;
            var ui = XDocument.Parse(ribbon.GetCustomUI("Microsoft.Word.Document"));
            Assert.Equal("RibbonLoad", (string)ui.Root.Attribute("onLoad"));
            Assert.Contains(ui.Descendants(), e => (string)e.Attribute("id") == "btnWordRake");
            // Only the adaptations shipped with a ribbon file get a ribbon.
            var adaptation = config.Adaptation;
            config.Adaptation = TelbenoAdaptation.Korea;
            try { Assert.Null(ribbon.GetCustomUI("Microsoft.Word.Document")); }
            finally { config.Adaptation = adaptation; }

            Assert.False(new SecurityManager().UserEntitlement.DocTools); // the service grants nothing
            foreach (var id in new[] { "btnPermanentHyperlink", "btnDTPaneTOA", "btnDTPaneCQ" })
                Assert.False(ribbon.GetShepardsToolsGroupEnabled(Control(id)), id);
            Assert.False(ribbon.GetWordRakeToolsGroupEnabled(Control("btnWordRake")));
            Assert.False(ribbon.ContractCompanionGetEnabled(Control("button_ShowSummary")));
        }

        [Fact]
        public void About_ForASignedInUser_OpensTheConfiguredAboutPage()
        {
            // What the sign-in form does once the service took the user: keep the user id and entitlement.
            Telbeno.Zalsatia.Preferences.PreferencesDialogHelper.Current.ExecuteUpdateEntitlement("jane");
            // The page ConfigManager.xml names is opened through the shell (Process.Start), which has no browser here.
            var ex = Assert.Throws<System.ComponentModel.Win32Exception>(() => ribbon.OnAboutClick(Control("btnAbout")));
            Assert.Contains("Process.Start", ex.StackTrace);
        }
    }
}
