/*
 * Runs a database upgrade from the command line: the first argument is a database file path, the
 * optional second is passed as the version to SQLiteUpgrade.Upgrade, and the outcome is printed as
 * OK or FAILED, then the upgrade's message, with exit code 0 or 1.
 */
using System;

namespace Symenex.DocumentAnalysis.DbUpgrade
{

    class Program
    {
        private enum ExitCode: int
        {
            Success = 0,
            Failure = 1
        }

        const string STATUS_OK = "OK";
        const string STATUS_FAILED = "FAILED";

        static void Main(string[] args)
        {

            // With no arguments it returns silently, so the process ends with exit code 0 and no
            // output.
            if (args == null || args.Length == 0)
            {
                return;
            }

            string dbFile = args[0];
            // Without a second argument, Upgrade receives an empty string as the version.
            string version = string.Empty;

            if (args.Length > 1)
            {
                version = args[1];
            }


            Symenex.DocumentAnalysis.DbUtility.SQLiteUpgrade upgrade = new Symenex.DocumentAnalysis.DbUtility.SQLiteUpgrade(dbFile);

            if (!upgrade.Upgrade(version))
            {
                Console.WriteLine(STATUS_FAILED);
                Console.Write(upgrade.Message);
                Environment.Exit((int)ExitCode.Failure);
                return;
            }


            Console.WriteLine(STATUS_OK);
            Console.Write(upgrade.Message);
            Environment.Exit((int)ExitCode.Success);
        }
    }
}
