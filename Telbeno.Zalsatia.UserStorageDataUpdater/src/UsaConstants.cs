namespace Telbeno.Zalsatia.UserStorageDataUpdater
{
    class UsaConstants
    {
        /// <summary>
        /// Folder with slash = "\ZalsaRen"
        /// </summary>
        public const string ZalsaRenPathWithSlash = "\\ZalsaRen";

        /// <summary>
        /// Folder = "ZalsaRen"
        /// </summary>
        public const string ZalsaRenPath = "ZalsaRen";

        /// <summary>
        /// Folder with path = "\LMOLA"
        /// </summary>
        public const string ZalsatiaLaPath = "\\LMOLA";

        /// <summary>
        /// Folder for LMOLA in ZalsaRen = "\ZalsaRen\LMOLA"
        /// </summary>
        public const string ZalsaRenZalsatiaLaPath = "\\ZalsaRen\\LMOLA";

        /// <summary>
        /// Folder for LMOLA in ZalsaRen = "\ZalsaRen\LMOLA\"
        /// </summary>
        public const string ZalsaRenZalsatiaLaPathSlash = "\\ZalsaRen\\LMOLA\\";

        /// <summary>
        /// XML FileName constants
        /// </summary>
        public const string tokens = "tokens.xml";
        /// <summary>
        /// These file names are lower case because they are compared against lower-cased names;
        /// only userstorage is used by the shown code.
        /// </summary>
        public const string myfavorites = "myfavorites.xml";
        public const string userstorage = "userstorage.xml";
        public const string clientid = "clientid.xml";
        public const string commonclientdata = "commonclientdata.xml";
        public const string preferences = "preferences.xml";

        /// <summary>
        /// Rooted at the roaming application data folder; searched recursively for databases.
        /// </summary>
        public const string UserStorageAreaPath = "\\ZalsaRen\\LMOLA\\UserStorageArea";

        /// <summary>
        /// Appended to the application data path, so it must keep its leading backslash.
        /// </summary>
        public const string ZALSATIALogFile = "\\ZALSATIAUserSetup.log";

        /// <summary>
        /// Resolved against the program's base directory unless overridden by the first argument.
        /// </summary>
        public const string DatabaseScriptFile = "UserStorageDataUpdateScript.sql";
    }
}
