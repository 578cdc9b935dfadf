/*
 * Groups fixed string keys, flag values and names in one static class so callers compare against
 * the same literal text. No member holds state or logic. Each is a compile-time constant, so its
 * value is copied into every assembly that uses it, and a changed value takes effect there only
 * after that assembly is rebuilt.
 */
namespace BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper
{
    public static class AutoUpdaterConstants
    {
        public const string VERSIONUPDATE = "versionupdate";
        public const string EXPIRYDATE = "expirydate";
        public const string STATUS = "Status";
        /// <summary>
        /// The update-type values are digit strings, not numbers, so they must be compared as text;
        /// "1" here is also the value of VCMCall and VCMOUTPUTVAL, so a string equal to "1" matches
        /// all three.
        /// </summary>
        public const string UPDATETYPEONE = "1";
        public const string UPDATETYPETWO = "2";
        public const string UPDATETYPETHREE = "3";
        public const string UPDATETYPEFOUR = "4";
        public const string VERSIONERROR = "versionerror";
        public const string VERSIONMESSAGE = "versionmessage";
        public const string DOWNLOADURL = "versionupdateurl";
        public const string VERSIONData = "versiondata";
        public const string UPDATE = "Update";
        public const string MANDATORYUPGRADETYPE = "mandatoryUpgradeType";
        public const string RELEASEDATE = "releaseDate";
        public const string UPDATETYPE = "INFORMATION";
        public const string UPDATETYPEWARNING = "WARNING";
        public const string UPDATETYPERROR = "ERROR";
        public const string InstallationUrlField = "installationUrlField";
        public const string VCMCall = "1";
        public const string BISCall = "2";
        public const string SHAREDVCMCall = "3";
        public const string BISVERSION = "VersionData";
        /// <summary>
        /// Held as the text "true" while UPDATEVAL below is a bool, so each must be compared with a
        /// value of its own type.
        /// </summary>
        public const string BISSTATUS = "true";
        public const string VCMOUTPUTVAL = "1";
        public const string BISOUTPUTVAL = "2";
        public const bool UPDATEVAL = true;
        public const string DOWNLOAD32URL = "download32Url";
        public const string DOWNLOAD64URL = "download64Url";
        /// <summary>
        /// Held as the string "200", so it matches text, not an integer.
        /// </summary>
        public const string SUCCESS = "200";
        public const string MANDATORYUPGRADE = "mandatoryUpgrade";
        public const string UPGRADEAVALABLE = "Y";
        public const string UPGRADEURL = "installationUrl";
        public const string MAJORVERSION = "applicationMajorVersion";
        public const string MINORVERSION = "applicationMinorVersion";
        public const string VCMRESPONSEXML = "AutoUpdaterNotifier.xml";
        public const string XMLNAMESPACE = "http://services.updates.example/shared/versionconfigurationmanager/1";
    }
}
