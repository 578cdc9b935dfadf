using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    public class UserStorageTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "usdu-" + Guid.NewGuid().ToString("N"));

        // Runs the real exe; under Mono its roaming folder (ApplicationData) is $XDG_CONFIG_HOME.
        private void RunMain(params string[] args)
        {
            Directory.CreateDirectory(Path.Combine(_root, "cfg"));
            // The updater is the exe this test assembly references. Each argument is quoted so
            // that paths containing spaces reach it intact.
            var psi = new ProcessStartInfo("mono", "\"" + typeof(Telbeno.Zalsatia.UserStorageDataUpdater.Logger).Assembly.Location + "\" "
                + string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false };
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_root, "cfg");
            // MONO_IOMAP=all lets Mono resolve paths regardless of case and backslashes.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // There is no timeout, so a hung updater hangs the test.
            using (var p = Process.Start(psi)) p.WaitForExit();
        }

        public void Dispose() => Directory.Delete(_root, true);

        private static List<string> Tables(string store)
        {
            var names = new List<string>();
            using (var c = new SQLiteConnection("Data Source=" + store))
            {
                c.Open();
                using (var cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type='table' ORDER BY name", c))
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) names.Add(r.GetString(0));
            }
            return names;
        }

        [Fact]
        public void FirstRunCopiesBundle_LaterRunKeepsUserStorageAndUpdatesStores()
        {
            // This is the area under the redirected roaming folder where the updater keeps the
            // user storage and the stores.
            string area = Path.Combine(_root, "cfg", "ZalsaRen", "LMOLA", "UserStorageArea");
            string userStorage = Path.Combine(area, "userstorage.xml");

            RunMain();
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZalsaRen", "LMOLA", "UserStorageArea", "userstorage.xml")),
                File.ReadAllText(userStorage));

            // The second run must keep this edited file, while still updating the empty store
            // placed in the area.
            File.WriteAllText(userStorage, "<UserStorage>mine</UserStorage>");
            string store = Path.Combine(area, "Jane.sdf");
            File.WriteAllBytes(store, new byte[0]);
            RunMain();

            Assert.Equal("<UserStorage>mine</UserStorage>", File.ReadAllText(userStorage));
            Assert.Contains("MyFavorites", Tables(store));
        }

        [Fact]
        public void Arguments_GiveScriptAndFolder_StatementsEndAtSemicolon_StoresFoundAtAnyDepth()
        {
            string folder = Path.Combine(_root, "stores");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            string deep = Path.Combine(folder, "sub", "a.sdf"), other = Path.Combine(folder, "b.db");
            File.WriteAllBytes(deep, new byte[0]);
            File.WriteAllBytes(other, new byte[0]);
            string script = Path.Combine(_root, "script.sql");
            // The second statement has no closing semicolon, so it is never run. The first
            // statement spans a line break and still runs.
            File.WriteAllText(script, "CREATE TABLE One\n(Id INTEGER);\nCREATE TABLE Two (Id INTEGER)\n");

            RunMain(script, folder);

            Assert.Equal(new[] { "One" }, Tables(deep));
            // Only the ".sdf" file is updated; the ".db" file in the same folder stays empty.
            Assert.Empty(Tables(other));
        }
    }
}
