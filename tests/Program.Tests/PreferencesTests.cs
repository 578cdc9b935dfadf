using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Preferences.ViewModel;
using Telbeno.ZALSATIA.Manager.Client;
using Xunit;
using ZalsatiaServices;
using Preferences = Telbeno.Zalsatia.Helper.Preferences;

namespace Program.Tests
{
    // User preferences load/save: a preferences page writes its values, the manager posts them to
    // the (stand-in) Zalsatia service and keeps them locally; a later load gets them back.
    public class PreferencesTests : IDisposable
    {
        private const string Defaults = "<preferences><getciteddocs><defaultformat value=\"Bluebook\" />"
            + "<onlyshownegativesignalsGCD value=\"False\" /><donotshowsignalsGCD value=\"False\" /></getciteddocs>"
            + "<citationformat><useIdInShortFormatCitation value=\"True\" /><PartyNameInBold value=\"False\" /></citationformat>"
            + "<tableofauthorities /></preferences>";

        private readonly ZalsatiaServicesServer _server;

        public PreferencesTests()
        {
            // The add-in's roaming folder (user preferences, tokens) under Mono, if not set up yet.
            if (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") == null)
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N")));
            _server = new ZalsatiaServicesServer();
            ZalsatiaRibbonJobsTests.Setting("ServiceUrl", _server.BaseUrl);
            new SecurityManager().AuthenticateUser("jane", null);
            // The defaults as the service sends them; the user starts from them.
            Preferences.Current.SavePreferences(new UserPreferenceDataResponse { DefaultPreferenceXml = Defaults, UserPreferenceXml = Defaults }, false, false);
        }

        public void Dispose() => _server.Dispose();

        private static GetCitedViewModel Page() => new GetCitedViewModel(new XElement("configuration", Preferences.Current.UserPreferencesElement));

        [Fact]
        public void SavedPreference_IsReloadedLocally_AndFromTheService()
        {
            GetCitedViewModel page = Page();
            Assert.False(page.ShowNegativeSignalsOnly);
            Assert.True(page.GCDShowSignals);
            page.ShowNegativeSignalsOnly = true;
            page.GCDShowSignals = false;
            Assert.True(page.SaveSettings(Preferences.Current.UserPreferencesElement));
            Assert.True(new UserPreferenceManager().SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString()));

            // Reopening the dialog reloads what was saved, not the defaults.
            Preferences.Current.ResetPreferences();
            Assert.True(Preferences.Current.OnlyShowNegativeSignalsGCD);

            // A machine without the local file gets the defaults, then the service's copy.
            File.Delete(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + Preferences.UserPreferencesFileName);
            Preferences.Current.ResetPreferences();
            Assert.False(Preferences.Current.OnlyShowNegativeSignalsGCD);
            Assert.NotNull(new UserPreferenceManager().GetUserPreferenceFromDb());
            Assert.True(Preferences.Current.OnlyShowNegativeSignalsGCD);
            Assert.True(Preferences.Current.DoNotShowSignalsGCD);
            page = Page();
            Assert.True(page.ShowNegativeSignalsOnly);
            Assert.False(page.GCDShowSignals);
        }

        // "Use Id." is kept inverted: a stored True means the page shows it off, and saving inverts it back.
        [Fact]
        public void CitationFormat_UseIdIsStoredInverted_PartyNameBoldAsIs()
        {
            var page = new CitationFormatViewModel(new XElement("configuration", Preferences.Current.UserPreferencesElement));
            Assert.False(page.UseIdInShortFormCitation);
            Assert.False(page.MakePartyNameBold);
            page.UseIdInShortFormCitation = true;
            page.MakePartyNameBold = true;
            Assert.True(page.SaveSettings(Preferences.Current.UserPreferencesElement));
            Assert.Equal("False", (string)Preferences.Current.UseIdInShortFormCitation.Attribute("value"));

            page = new CitationFormatViewModel(new XElement("configuration", Preferences.Current.UserPreferencesElement));
            Assert.True(page.UseIdInShortFormCitation);
            Assert.True(page.MakePartyNameBold);
        }

        // The module list could not be fetched (no module service here): OK keeps the modules the user chose before.
        [Fact]
        public void ModulePages_NotLoaded_KeepSavedModules()
        {
            XElement prefs = Preferences.Current.UserPreferencesElement;
            prefs.Add(new XElement("lpaformsmodules", new XElement("checkbox", new XAttribute("value", "contracts"), "Contracts")),
                new XElement("practiceadvicemodules", new XElement("checkbox", new XAttribute("value", "tax"), "Tax")));

            Assert.True(new FormsViewModel(new XElement("configuration", prefs)).SaveSettings(prefs));
            Assert.True(new PracticeAdviceViewModel(new XElement("configuration", prefs)).SaveSettings(prefs));

            Assert.Equal("Contracts", (string)prefs.Element("lpaformsmodules").Element("checkbox"));
            Assert.Equal("Tax", (string)prefs.Element("practiceadvicemodules").Element("checkbox"));
        }

        // The search page was opened but its source list never built: OK keeps the saved search tab.
        [Fact]
        public void SearchPage_NotBuilt_KeepsSavedSearch()
        {
            XElement prefs = Preferences.Current.UserPreferencesElement;
            prefs.Add(new XElement("search", new XElement("searchtab", new XAttribute("contenttype", "Cases"), new XAttribute("highlevelcontenttype", "Telbeno Advance®"))));

            new SearchViewModel(new XElement("configuration", prefs)).SaveSettings(prefs);

            Assert.Equal("Cases", Preferences.Current.SearchTab.ContentType);
        }
    }
}
