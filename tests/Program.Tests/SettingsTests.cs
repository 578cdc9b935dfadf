using System;
using System.Data.SQLite;
using System.IO;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.DataLayer.Helpers;
using Symenex.DocumentAnalysis.DataLayer.Implementations;
using Xunit;

namespace Program.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// The {0} slot sits first inside DictionaryRequest, so each test decides whether an Id
        /// element is present and whether something unexpected follows it.
        /// </summary>
        private const string Settings =
            "<UserSettings><DefinedTermSettings><DefinedTermSetting><Settings>"
            + "<DefinedTermSettingValue><Description>Quotes</Description><Value>Double</Value></DefinedTermSettingValue>"
            + "</Settings></DefinedTermSetting></DefinedTermSettings><Addendums><DictionaryRequest>{0}"
            + "<CategoryName>CompanyName</CategoryName><ResourceType>Recognize</ResourceType><Value>Acme Pty Ltd</Value>"
            + "</DictionaryRequest></Addendums></UserSettings>";

        private readonly string _file = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".sqlite");
        private readonly SQLite _store;

        public SettingsTests()
        {
            // The store starts as an empty file; the update script below then builds the whole
            // schema inside it.
            File.WriteAllBytes(_file, new byte[0]);
            _store = new SQLite(_file);
            var bin = Path.GetDirectoryName(typeof(SettingsHelper).Assembly.Location);
            // The script is read from the build output folder next to the SettingsHelper assembly,
            // so it must be copied there on build.
            _store.RunScript(File.ReadAllText(Path.Combine(bin, "DatabaseResources", "CC", "UpdateScripts", "SQLite Update 1.0.sql")));
            // The lookup rows the settings name.
            using (var c = new SQLiteConnection("Data Source=" + _file))
            {
                c.Open();
                foreach (var row in new[] { "DefinedTermDescriptionGroups(Description)", "Categories(CategoryName)", "ResourceTypes(ResourceTypeName)" })
                    using (var cmd = new SQLiteCommand("INSERT INTO " + row + " VALUES(@v)", c))
                    {
                        // The value is picked by the table name's prefix, so a new lookup table
                        // starting with "Def" or "Cat" would silently get the wrong value.
                        cmd.Parameters.AddWithValue("@v", row.StartsWith("Def") ? "Quotes" : row.StartsWith("Cat") ? "CompanyName" : "Recognize");
                        cmd.ExecuteNonQuery();
                    }
            }
        }

        public void Dispose() => File.Delete(_file);

        [Fact]
        public void ExportedSettingsImportAndUpgradeIntoAnotherUserUnchanged()
        {
            var alice = new UserData { Id = "alice" };
            var bob = new UserData { Id = "bob" };
            Assert.True(SettingsHelper.Import(string.Format(Settings, "<Id>0</Id>"), _store, alice));
            var exported = SettingsHelper.ExportAsString(_store, alice);
            Assert.Contains("<Value>Acme Pty Ltd</Value>", exported);

            // Upgrade reads a stream, so the exported text is re-encoded as UTF-8. Bob's export
            // must then match Alice's character for character.
            Assert.True(SettingsHelper.Upgrade(new MemoryStream(Encoding.UTF8.GetBytes(exported)), _store, bob));
            Assert.Equal(exported, SettingsHelper.ExportAsString(_store, bob));
        }

        [Theory]
        [InlineData("")]                       // Id is required by the schema
        [InlineData("<Id>0</Id><Extra/>")]     // an element the settings do not have
        public void SettingsThatBreakTheSchemaAreRefused(string idPart)
        {
            Assert.False(SettingsHelper.Import(string.Format(Settings, idPart), _store, new UserData { Id = "carol" }));
        }
    }
}
