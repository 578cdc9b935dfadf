using System;
using System.IO;
using System.Linq;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Microsoft.Office.Interop.Word;
using Minerex.ClientFunctionality;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Preferences;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.ZALSATIA.Manager.Client;
using Xunit;
using ZalsatiaServices;
using Preferences = Telbeno.Zalsatia.Helper.Preferences;

namespace Program.Tests
{
    // What the add-in's version check, analysis and table of authorities get from the Zalsatia services stand-in for what they send.
    public class ZalsatiaServicesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
        private readonly ZalsatiaServicesServer _server;

        public ZalsatiaServicesTests()
        {
            if (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") == null)
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(_folder);
            _server = new ZalsatiaServicesServer(_folder);
            ZalsatiaRibbonJobsTests.Setting("ServiceUrl", _server.BaseUrl);
            new SecurityManager().AuthenticateUser("jane", null);
            string prefs = File.ReadAllText("Data/ZalsatiaJobs/preferences.xml").Replace("<preferences>",
                "<preferences><backgroundfeatures><checkbox value=\"citation\"/><checkbox value=\"company\"/><checkbox value=\"judge\"/></backgroundfeatures>");
            Preferences.Current.SavePreferences(new UserPreferenceDataResponse { DefaultPreferenceXml = prefs, UserPreferenceXml = prefs }, false, false);
        }

        public void Dispose() => _server.Dispose();

        // The version check on the tab: refused below the service's minimum version, passed at it.
        [Fact]
        public void VersionCheck_RefusesAVersionBelowTheMinimum()
        {
            Version mine = typeof(VCMManager).Assembly.GetName().Version;
            File.WriteAllText(Path.Combine(_folder, "MinimumVersion.txt"), mine.Major + "." + (mine.Minor + 1));
            bool passedBelow = PreferencesDialogHelper.ExecuteGetVcmOnTabClick();
            File.WriteAllText(Path.Combine(_folder, "MinimumVersion.txt"), mine.Major + "." + mine.Minor);
            Assert.False(passedBelow);
            Assert.True(PreferencesDialogHelper.ExecuteGetVcmOnTabClick());
        }

        // Analyze companies: the brief's company is an entity placed at each place it stands; the judge is not asked for.
        [Fact]
        public void AnalyzeCompanies_GetsTheCompaniesOfTheBrief()
        {
            Document doc = new DocumentClass();
            doc.Content.Text = "Acme Widgets Inc. relies on Roe v. Wade, 410 U.S. 113 (1973) (Justice Blackmun). Acme Widgets Inc. lost.";
            var window = new WordWindow(doc, doc.ActiveWindow, null) { Context = new Context() };
            var cites = new FindDTCitations().Execute(doc, window.TelbenoDocument, DocumentOperation.AnalyzeBackgroundCompany, new ProgressFormViewModel());
            Context context = new AnalyzeManager().Analyze(MinerexServiceClient.CitationsAndEntites, window.Context, window.TelbenoDocument, cites);
            Entity acme = context.Entities.Single();
            Assert.Equal("Acme Widgets Inc.", acme.Display);
            Assert.Equal(new[] { 0, 81 }, acme.Offsets.Select(o => o.Position));
        }

        // Table of authorities: "Brown v. Board of Education" keeps its name, and the heading the user made, with
        // the case moved under it, stays in the next analysis (the user layout the add-in sends).
        [Fact]
        public void TableOfAuthorities_KeepsTheCaseNameAndTheUsersLayout()
        {
            Document doc = new DocumentClass();
            doc.Content.Text = "See Brown v. Board of Education, 347 U.S. 483 (1954); Roe v. Wade, 410 U.S. 113 (1973); 42 U.S.C. § 1983.";
            var toa = new DirectTOA(doc);
            toa.Analyze(null, false, new ProgressFormViewModel());
            var brown = toa.TOA_List.Single(h => h.Item1 == "Cases").Item2.Single(e => e.entry_text == "<i>Brown v. Board of Education</i>, 347 U.S. 483 (1954)");
            toa.AddTOAHeading("Landmark Cases");
            toa.MoveTOACitation(brown, "Landmark Cases");
            toa.Analyze(null, false, new ProgressFormViewModel());
            Assert.Equal(new[] { "Cases", "Statutes", "Landmark Cases" }, toa.get_toa_heading_list());
            Assert.Equal(new[] { brown.entry_text }, toa.get_toa_entry_by_heading("Landmark Cases"));
        }
    }
}
