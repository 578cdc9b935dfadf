using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Symenex.DocumentAnalysis.DataLayer.Helpers;
using Xunit;

namespace Program.Tests
{
    public class DbUpgradeTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder, and
        /// Dispose deletes that folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dbup-" + Guid.NewGuid().ToString("N"));

        public DbUpgradeTests() => Directory.CreateDirectory(_root);

        public void Dispose() => Directory.Delete(_root, true);

        // Runs the real exe; returns its exit code and what it printed.
        private static (int Code, string Output) RunDbUpgrade(params string[] args)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(ScriptsHelper).Assembly.Location), "Symenex.DocumentAnalysis.DbUpgrade.exe");
            // Each argument is quoted so that a path containing spaces reaches the exe as a single
            // argument.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
                { UseShellExecute = false, RedirectStandardOutput = true };
            // Lets Mono resolve paths that differ in case or use backslashes.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                // The output is read to the end before waiting, so the child cannot block on a
                // full output pipe.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output);
            }
        }

        private static List<string> Column(string store, string sql)
        {
            var values = new List<string>();
            using (var c = new SQLiteConnection("Data Source=" + store))
            {
                c.Open();
                using (var cmd = new SQLiteCommand(sql, c))
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) values.Add(r.GetString(0));
            }
            return values;
        }

        [Fact]
        public void NewStoreGetsSchemaAndVersion_SecondRunHasNothingToDo()
        {
            var store = Path.Combine(_root, "new.sqlite");
            // A zero-length file opens as an empty SQLite database.
            File.WriteAllBytes(store, new byte[0]);

            var first = RunDbUpgrade(store);
            Assert.Equal(0, first.Code);
            Assert.StartsWith("OK", first.Output);
            Assert.Contains("Ran SQLite Update 1.0.sql", first.Output);
            var objects = Column(store, "SELECT name FROM sqlite_master");
            Assert.Contains("Resources", objects);
            Assert.Contains("EXE_MAPS", objects);
            Assert.Contains("CONTRACTS", objects);
            // Running from 1.0 up to 1.2 leaves a single history row that holds the final version.
            Assert.Equal(new[] { "1.2" }, Column(store, "SELECT VersionNumber FROM VersionHistory"));

            var second = RunDbUpgrade(store);
            Assert.Equal(0, second.Code);
            Assert.Contains("no update scripts to run", second.Output);
            // The second run adds no history row.
            Assert.Single(Column(store, "SELECT VersionNumber FROM VersionHistory"));

            // With no arguments the exe still exits 0.
            Assert.Equal(0, RunDbUpgrade().Code);
        }

        // A store at 1.1 gets 1.2 only: ScriptsHelper lists the scripts from the store's version on, SQLiteUpgrade skips 1.1's.
        [Fact]
        public void StoreAtAVersionDoesNotRerunThatVersionsScript()
        {
            var store = Path.Combine(_root, "at11.sqlite");
            File.WriteAllBytes(store, new byte[0]);
            // The second argument stops this first run at 1.1, which gives a store recorded at
            // that version.
            Assert.Equal(0, RunDbUpgrade(store, "1.1").Code);

            var result = RunDbUpgrade(store);

            Assert.Equal(0, result.Code);
            Assert.Equal("Ran SQLite Update 1.2.sql", Assert.Single(result.Output.Split('\n'), l => l.StartsWith("Ran")).Trim());
            Assert.Equal(new[] { "1.1", "1.2" }, Column(store, "SELECT VersionNumber FROM VersionHistory"));
        }

        [Fact]
        public void FailingScriptReportsFailedWithReasonAndExitCode1()
        {
            var store = Path.Combine(_root, "broken.sqlite");
            // Script 1.0 is the first one to run, so it is the one reported as failed.
            File.WriteAllText(store, "this is not a SQLite database, so the update script cannot run on it");

            var result = RunDbUpgrade(store);

            Assert.Equal(1, result.Code);
            Assert.StartsWith("FAILED", result.Output);
            Assert.Contains("Update script SQLite Update 1.0.sql failed: ", result.Output);
        }

        [Fact]
        public void ScriptsFromTheStoreVersionOnComeInVersionThenPartOrder()
        {
            var abbreviation = "T" + Guid.NewGuid().ToString("N");
            // A random abbreviation next to the test assembly keeps the real scripts untouched and
            // stops runs from clashing.
            var folder = Path.Combine(Path.GetDirectoryName(typeof(ScriptsHelper).Assembly.Location), "DatabaseResources", abbreviation, "UpdateScripts");
            Directory.CreateDirectory(folder);
            try
            {
                // The names are shuffled. "Part 10" must sort after "Part 2", so part numbers are
                // compared as numbers. 0.9 is below the store version and "SQL Update" is another
                // database type, so neither may be listed.
                foreach (var name in new[] { "SQLite Update 2.0.sql", "SQLite Update 1.1 Part 10.sql", "SQLite Update 1.0.sql", "SQLite Update 1.1 Part 2.sql",
                             "SQLite Update 0.9.sql", "SQLite Update 1.1 Part 1.sql", "SQL Update 1.5.sql" })
                    File.WriteAllText(Path.Combine(folder, name), string.Empty);

                var scripts = ScriptsHelper.GetScriptsBasedOnVersion("SQLite", 1.0, abbreviation).Select(ScriptsHelper.GetScriptName);

                Assert.Equal(new[] { "SQLite Update 1.0.sql", "SQLite Update 1.1 Part 1.sql", "SQLite Update 1.1 Part 2.sql", "SQLite Update 1.1 Part 10.sql", "SQLite Update 2.0.sql" }, scripts);
            }
            finally
            {
                // Deletes the abbreviation folder, which is the parent of UpdateScripts.
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }
}
