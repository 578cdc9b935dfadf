/*
 * Copies the application's bundled ZalsaRen\LMOLA files into the user's roaming profile, then runs
 * a SQL script against every .sdf database under the user storage area, logging each step through
 * Logger. Main picks one of two copy paths. When the profile's ZalsaRen folder is missing, it
 * creates the folders and copies without overwriting. When the folder exists, it overwrites every
 * file except userstorage.xml, which is copied only if absent. Subfolders of the source LMOLA are
 * mirrored one level deep, and its top-level files are copied after them. Main then passes each
 * database file and the script path to RunScript, which splits the script into statements at lines
 * ending in a semicolon.
 */
using System.Data.SqlServerCe;
using System.IO;
using System.Data.Common;

namespace Telbeno.Zalsatia.UserStorageDataUpdater
{
    class Program
    {        
        static void Main(string[] args)
        {
            try
            {
                Logger.LogMessage("Starting Copy Process at" + System.DateTime.Now.ToString());

                // appPath appends "ZalsaRen" with no separator because BaseDirectory normally ends
                // with one. GetFolderPath returns no trailing separator, so dataPath uses the
                // constant that starts with a backslash.
                string appPath = System.AppDomain.CurrentDomain.BaseDirectory + "ZalsaRen";
                string dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenPathWithSlash;
                Logger.LogMessage("Application Directory = " + appPath);
                Logger.LogMessage("Telbeno Directory = " + dataPath);
                
                string appFileName = string.Empty;
                string dataFileName = string.Empty; ;

                Logger.LogMessage("Looking for " + dataPath);
                // Whether the profile's ZalsaRen folder exists decides the copy mode: when it is
                // missing, files are copied with overwrite off; when it exists, files are
                // refreshed.
                if (!Directory.Exists(dataPath))
                {
                    Logger.LogMessage(dataPath + " was not found.");
                    // The source folders are listed before any destination folder is created. A
                    // missing source LMOLA folder throws here, and the outer catch then skips both
                    // the copying and the database update.
                    string[] lmolaAppFolders = Directory.GetDirectories(appPath + UsaConstants.ZalsatiaLaPath);

                    Logger.LogMessage("Creating " + dataPath );
                    Directory.CreateDirectory(dataPath);

                    Logger.LogMessage("Creating " + dataPath + UsaConstants.ZalsatiaLaPath);
                    Directory.CreateDirectory(dataPath + UsaConstants.ZalsatiaLaPath);

                    foreach (string appFolder in lmolaAppFolders)
                    {
                        Logger.LogMessage(appFolder);
                        try
                        {
                            string[] appFiles = Directory.GetFiles(appFolder);

                            // The last path segment is the subfolder name, so
                            // "...\ZalsaRen\LMOLA\Forms" gives "Forms", which is recreated under
                            // the profile's ZalsaRen\LMOLA.
                            string[] splitAppFolder = appFolder.Split('\\', '/');

                            if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + splitAppFolder[splitAppFolder.Length - 1]))
                            {
                                Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + splitAppFolder[splitAppFolder.Length - 1]);
                            }

                            foreach (string appFile in appFiles)
                            {
                                Logger.LogMessage(appFile);
                                appFileName = System.IO.Path.GetFileName(appFile);
                                // The second argument starts with a rooted profile path, so
                                // Path.Combine ignores appFile and returns only the destination,
                                // for example "<AppData>\ZalsaRen\LMOLA\Forms\a.xml".
                                dataFileName = Path.Combine(appFile, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + splitAppFolder[splitAppFolder.Length - 1] + "\\" + appFileName);
                                // With overwrite off, an existing target makes File.Copy throw,
                                // which ends this folder's loop; the catch below logs the error
                                // and the next folder is still processed.
                                File.Copy(appFile, dataFileName, false);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Logger.LogMessage("Error Copying files from " + appFolder + " folder");
                            Logger.LogException(ex);
                        }
                    }
                    // Top-level files of the source LMOLA folder go directly into the profile's
                    // ZalsaRen\LMOLA, after the subfolders are done, under their own try so a
                    // failure here still lets the database update run.
                    try
                    {
                        string[] lmolaAppFiles = Directory.GetFiles(appPath + UsaConstants.ZalsatiaLaPath);
                        foreach (string appFile in lmolaAppFiles)
                        {
                            Logger.LogMessage(appFile);
                            appFileName = System.IO.Path.GetFileName(appFile);
                            dataFileName = Path.Combine(appFile, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + appFileName);
                            File.Copy(appFile, dataFileName, false);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger.LogMessage("Error Copying files from " + appPath + "\\LMOLA folder");
                        Logger.LogException(ex);
                    }
                }
                else
                {
                    Logger.LogMessage(dataPath + " was found. Getting all folders");
                    string[] lmolaAppFolders = Directory.GetDirectories(appPath + UsaConstants.ZalsatiaLaPath);

                    Logger.LogMessage("Looking for " + dataPath + UsaConstants.ZalsatiaLaPath);
                    if (!Directory.Exists(dataPath + UsaConstants.ZalsatiaLaPath))
                    {
                        Logger.LogMessage("Creating folder");
                        Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPath);
                    }
                    Logger.LogMessage(dataPath + UsaConstants.ZalsatiaLaPath + " was found.");

                    foreach (string lmolaAppFolder in lmolaAppFolders)
                    {
                        // This branch has no per-folder try, so any listing or copy failure jumps
                        // to the outer catch and skips the database update.
                        string[] dataFiles = Directory.GetFiles(lmolaAppFolder);
                        string[] splitAppFolder = lmolaAppFolder.Split('\\', '/');
                        if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + splitAppFolder[splitAppFolder.Length - 1]))
                        {
                            Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + splitAppFolder[splitAppFolder.Length - 1]);
                        }

                        foreach (string appFile in dataFiles)
                        {
                            Logger.LogMessage(appFile);
                            appFileName = System.IO.Path.GetFileName(appFile);
                            dataFileName = Path.Combine(appFile, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + splitAppFolder[splitAppFolder.Length - 1] + "\\" + appFileName);

                            // The name is lower-cased before comparing, so "UserStorage.xml" also
                            // matches. That file is left alone once it exists in the profile,
                            // while every other file is overwritten.
                            if (appFileName.ToLower() != UsaConstants.userstorage)
                                File.Copy(appFile, dataFileName, true);
                            else if (!File.Exists(dataFileName))
                                File.Copy(appFile, dataFileName, true);
                        }
                    }

                    string[] lmolaAppFiles = Directory.GetFiles(appPath + UsaConstants.ZalsatiaLaPath);
                    foreach (string appFile in lmolaAppFiles)
                    {
                        Logger.LogMessage(appFile);
                        appFileName = System.IO.Path.GetFileName(appFile);
                        dataFileName = Path.Combine(appFile, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.ZalsaRenZalsatiaLaPathSlash + appFileName);
                        // Top-level LMOLA files are always overwritten in this mode, including any
                        // named userstorage.xml.
                        File.Copy(appFile, dataFileName, true);
                    }
                }

                Logger.LogMessage("Finished File Copy: ");

                {
                    #region Update UserStorageSdf Database
                    // By default the script file sits next to the executable and the storage path
                    // is the profile's ZalsaRen\LMOLA\UserStorageArea; the first and second
                    // command-line arguments override them, in that order.
                    string databaseScriptFile = System.AppDomain.CurrentDomain.BaseDirectory + UsaConstants.DatabaseScriptFile;
                    string userStoragePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + UsaConstants.UserStorageAreaPath;

                    Logger.LogMessage("User Storage Area: " + userStoragePath);

                    if (args != null)
                    {
                        if (args.Length > 0)
                        {
                            databaseScriptFile = args[0];
                        }
                        if (args.Length > 1)
                        {
                            userStoragePath = args[1];
                        }
                    }

                    Logger.LogMessage("Database Script File: " + databaseScriptFile);
                    Logger.LogMessage("User Storage Area: " + userStoragePath);

                    // If the storage folder is absent, no script runs and Main only logs the
                    // finish.
                    if (Directory.Exists(userStoragePath))
                    {
                        // The search includes subfolders, so every .sdf file at any depth gets the
                        // same script.
                        string[] fileArray = Directory.GetFiles(userStoragePath, "*.sdf", System.IO.SearchOption.AllDirectories);

                        foreach (string fileName in fileArray)
                        {
                            Logger.LogMessage(fileName);
                            // GetFullPath turns a relative script argument into an absolute path
                            // against the current directory, so every database is run against the
                            // same file.
                            RunScript(fileName, System.IO.Path.GetFullPath(databaseScriptFile));
                        }
                    }
                    #endregion
                    
                }
            }
            catch( System.Exception ex )
            {
                Logger.LogException(ex);
            }
            Logger.LogMessage("Finished Copy Process at " + System.DateTime.Now.ToString());
        }

        private static void RunScript(string fileName, string databaseScriptFile)
        {
            Logger.LogMessage(fileName);
            // A database file that no longer exists is skipped after its name is logged.
            if (File.Exists(fileName))
            {
                Logger.LogMessage(fileName);
                // The path is quoted so that spaces in profile paths do not break the SQL Server
                // Compact connection string.
                string connectString = "DataSource=\"" + fileName + "\"";

                Logger.LogMessage("Connect String: " + connectString);
                
                using (SqlCeConnection connection = new SqlCeConnection(connectString))
                {
                    Logger.LogMessage("Connected to database");
                    connection.Open();
                    Logger.LogMessage("Database opened");

                    StreamReader theReader = new StreamReader(databaseScriptFile);
                    string strCommand = string.Empty;
                    string txtLine = theReader.ReadLine();

                    // Lines accumulate until one ends in a semicolon after trimming trailing
                    // blanks. For "UPDATE T" followed by "SET X = 1;", the command sent is "
                    // UPDATE T SET X = 1;". Text after the last semicolon-ending line is never
                    // executed.
                    while (txtLine != null)
                    {

                        strCommand = strCommand + " " + txtLine;
                        if (txtLine.TrimEnd().EndsWith(";"))
                        {
                            SqlCeCommand cmd = connection.CreateCommand();
                            cmd.CommandText = strCommand;

                            // ExecuteReader runs the statement, and the empty block only disposes
                            // the reader, so any returned rows are discarded. A failing statement
                            // throws out of RunScript into Main's outer catch, so later statements
                            // and later databases are not processed.
                            using (DbDataReader reader = cmd.ExecuteReader())
                            { }

                            // Only the line that closed the statement is logged, not the whole
                            // command.
                            Logger.LogMessage(txtLine);
                            strCommand = string.Empty;
                        }

                        txtLine = theReader.ReadLine();
                    }

                    theReader.Close();
                                        
                }
             }
        }
    }
}
