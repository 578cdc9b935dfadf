namespace BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities
{
    /// <summary>
    /// Constants
    /// </summary>
    public static class UtilitiesConstant
    {
        #region Strings

        #region Config Params

        /// <summary>
        /// Username
        /// </summary>
        public const string USERNAME = "UserName";

        /// <summary>
        /// Password
        /// </summary>
        public const string PASSWORD = "Password";

        /// <summary>
        /// CookieDomainUrl
        /// </summary>
        public const string COOKIEDOMAINURL = "CookieDomainUrl";

        /// <summary>
        /// LNRMCookieName
        /// </summary>
        public const string RMCOOKIENAME = "LNRMCookieName";

        /// <summary>
        /// FileName
        /// </summary>
        public const string FILENAME = "FileName";

        /// <summary>
        /// DefaultClientID
        /// </summary>
        public const string DEFAULTCLIENTID = "DefaultClientID";

        /// <summary>
        /// descPermId
        /// </summary>
        public const string DESCPERMID = "descPermId";

        /// <summary>
        /// FeatureId
        /// </summary>
        public const string FEATUREID = "FeatureId";

        /// <summary>
        /// dot
        /// </summary>
        public const string dot = ".";

        /// <summary>
        /// ApplicationTokenNode
        /// </summary>
        public const string ApplicationTokenNode = "ApplicationToken";


        /// <summary>
        /// SessionTokenNode
        /// </summary>
        public const string SessionTokenNode = "SessionToken";

        /// <summary>
        /// RequestToken1
        /// </summary>
        public const string RequestToken1 = "<rt:requestToken xmlns:rt=\"http://services.zalsaren.com/xmlschema/request-token/1\"><transactionID>";

        /// <summary>
        /// RequestToken2
        /// </summary>
        public const string RequestToken2 = "</transactionID><sequence>1</sequence><featurePermID></featurePermID><clientID>{0}</clientID><cpmFeatureCode></cpmFeatureCode><billBackString descriptionPermId=\"{1}\">{2}</billBackString><contextualFeaturePermID>{3}</contextualFeaturePermID></rt:requestToken>";

        /// <summary>
        /// for Header
        /// </summary>
        public const string ApplicationHeader = "X-BRALATRA-Application";

        /// <summary>
        /// SessionHeader
        /// </summary>
        public const string SessionHeader = "X-BRALATRA-Session";

        /// <summary>
        /// AppTokenPath
        /// </summary>
        public const string ApplicationTokenPath = "AppTokenPath";

        /// <summary>
        /// for
        /// </summary>
        public const string For = "for";

        /// <summary>
        /// Product display name
        /// </summary>
        public const string ZALSATIA = "Contoso® for Microsoft Office®";

        /// <summary>
        /// LOGFILE
        /// </summary>
        public const string LOGFILENAME = "LogFile";

        /// <summary>
        /// DIRPATH
        /// </summary>
        public const string DIRPATH = "DirPath";

        /// <summary>
        /// DOWNLOADDIRECTORY
        /// </summary>
        public const string DOWNLOADDIRECTORY = "DownloadPath";

        /// <summary>
        /// Regpath32
        /// </summary>
        public const string REGISTRYAPPPATH32 = "Regpath32";

        /// <summary>
        /// Regpath64
        /// </summary>
        public const string REGISTRYAPPPATH64 = "Regpath64";

        /// <summary>
        /// Name
        /// </summary>
        public const string APPNAME = "Name";

        /// <summary>
        /// AppID
        /// </summary>
        public const string APPID = "AppID";

        /// <summary>
        /// Version
        /// </summary>
        public const string APPVERSION = "Version";

        /// <summary>
        /// ServiceUrl
        /// </summary>
        public const string SERVICEURL = "ServiceUrl";

        /// <summary>
        /// AppType
        /// </summary>
        public const string APPTYPE = "AppType";

        /// <summary>
        /// DownloadPath
        /// </summary>
        public const string DOWNLOADPATH = "DownloadPath";

        /// <summary>
        /// ApplicationBit
        /// </summary>
        public const string APPLICATIONBIT = "ApplicationBit";

        /// <summary>
        /// CheckforUpdate
        /// </summary>
        public const string ISCHECKFORUPDATE = "CheckforUpdate";

        /// <summary>
        /// ProdIds
        /// </summary>
        public const string PRODID = "ProdIds";

        /// <summary>
        /// AppXML
        /// </summary>
        public const string AUTOUPDATERXML = "AppXML";

        /// <summary>
        /// AppDetails
        /// </summary>
        public const string APPDETAILS = "AppDetails";

        /// <summary>
        /// AppliedApps
        /// </summary>
        public const string APPLIED = "AppliedApps";

        /// <summary>
        /// NetworkFile
        /// </summary>
        public const string NETWORKFILE = "NetworkFile";

        /// <summary>
        /// MaxSize
        /// </summary>
        public const string MAXSIZE = "MaxSize";

        /// <summary>
        /// AppTokenPath
        /// </summary>
        public const string APPTOKENPATH = "AppTokenPath";

        /// <summary>
        /// UpdaterFrequencyCheck
        /// </summary>
        public const string UPDATERFREQUENCYCHECK = "UpdaterFrequencyCheck";

        /// <summary>
        /// UpdaterFrequencyTime
        /// </summary>
        public const string UPDATERFREQUENCYTIME = "UpdaterFrequencyTime";

        /// <summary>
        /// ConfigXMLPath
        /// </summary>
        public const string CONFIGXMLPATH = "ConfigXMLPath";
        /// <summary>
        /// true
        /// </summary>
        public const string isTrue = "true";
        /// <summary>
        /// false
        /// </summary>
        public const string isfalse = "false";
        /// <summary>
        /// Value
        /// </summary>
        public const string ConfigValue = "Value";       
        /// <summary>
        /// DataStore
        /// </summary>
        public const string DataStore = "DataStore";
        /// <summary>
        /// SingleValueItem
        /// </summary>
        public const string SingleValueItem = "SingleValueItem";
        /// <summary>
        /// Name
        /// </summary>
        public const string ConfigName = "Name";
        /// <summary>
        /// configuration
        /// </summary>
        public const string ConfigRoot = "configuration";
        /// <summary>
        /// x86
        /// </summary>
        public const string APP32BIT = "x86";
        /// <summary>
        /// ,
        /// </summary>
        public const string COMMASYMBOL = ",";
        /// <summary>
        /// Y
        /// </summary>
        public const string APPLIEDOPTION = "Y";
        /// <summary>
        /// |
        /// </summary>
        public const string PIPESYMBOL = "|";
        /// <summary>
        /// X_LN_CALLER
        /// </summary>
        public const string X_LN_CALLER = "X-BRALATRA-Caller";
        /// <summary>
        /// VCMUrl
        /// </summary>
        public const string VCMUrl = "VCMUrl";
        /// <summary>
        /// ?ver=
        /// </summary>
        public const string VEREQ = "?ver=";
        /// <summary>
        /// 1
        /// </summary>
        public const string VCMSTATUS = "1";  
        /// <summary>
        /// VCM EndPoint
        /// </summary>
        public const string VCMUPGRADEURLPATH = "/VersionControlService/VersionControlService/Version?Filters=";
        /// <summary>
        /// BISUrl
        /// </summary>
        public const string BISUrl = "BISUrl";
        /// <summary>
        /// ApplicationMajorVersion
        /// </summary>
        public const string ApplicationMajorVersion = "ApplicationMajorVersion:"; 
        /// <summary>
        /// ApplicationMinorVersion
        /// </summary>

        public const string ApplicationMinorVersion = "ApplicationMinorVersion:";
        /// <summary>
        /// BIS PRODID
        /// </summary>
        public const string BISID = "85";
        /// <summary>
        /// ZALSATIA PRODID
        /// </summary>
        public const string LMOID = "83";

        /// <summary>
        /// Header text
        /// </summary>
        public const string VIEWUPDATEHEADER = "Review available updates";

        /// <summary>
        /// Header text
        /// </summary>
        public const string CHECKUPDATEHEADER = "Check for new updates";

        /// <summary>
        /// Header text
        /// </summary>
        public const string OPTIONSHEADER = "Options";

        /// <summary>
        /// Header text
        /// </summary>
        public const string EXITHEADER = "Exit";

        /// <summary>
        /// Auto Updater
        /// </summary>
        public const string AutoUpdater = "AutoUpdater";
        /// <summary>
        /// baseUrl
        /// </summary>
        public const string baseUrl = "baseUrl";
        /// <summary>
        /// Log entry path
        /// </summary>
        public const string InstrumentLogUrl = "/logentry";
        /// <summary>
        /// Log entry list path
        /// </summary>
        public const string InstrumentLogsUrl = "/logentrylist";
        /// <summary>
        /// Error path
        /// </summary>
        public const string InstrumentErrorUrl = "/error";
        /// <summary>
        /// Logger service path
        /// </summary>
        public const string LoggerService = "/LoggerService";
        /// <summary>
        /// AuthName
        /// </summary>
        public const string UserId = "AuthName";
        /// <summary>
        /// AuthPassword
        /// </summary>
        public const string UserPwd = "AuthPassword";
        /// <summary>
        /// Request header
        /// </summary>
        public const string RequestHeader = "X-BRALATRA-Request";
        /// <summary>
        /// Application token header
        /// </summary>
        public const string ApplicationTokenHeader = "X-BRALATRA-Application";
        /// <summary>
        /// Session token header
        /// </summary>
        public const string SessionTokenHeader = "X-BRALATRA-Session";
        /// <summary>
        /// Retrieve options header
        /// </summary>
        public const string RetrieveHeader = "X-BRALATRA-RetrieveOptions";
        /// <summary>
        /// ZalsatiaVersion
        /// </summary>
        public const string ZalsatiaVersionHeader = "ZalsatiaVersion";
        /// <summary>
        /// SharedVCMUrl
        /// </summary>
        public const string SharedVCMUrl = "SharedVCMUrl";
        /// <summary>
        /// Shared key
        /// </summary>
        public const string SHAREDKEY = "<SHARED_KEY>";
        /// <summary>
        /// Salt
        /// </summary>
        public const string BYTESTRING = "<SALT_VALUE>";
        /// <summary>
        /// +
        /// </summary>
        public const string PLUS = "+";

        /// <summary>
        /// Space
        /// </summary>
        public const string Space = " ";

        /// <summary>
        /// HTTP POST
        /// </summary>
        public const string HttpPost = "POST";

        /// <summary>
        /// text/xml
        /// </summary>
        public const string TEXTXML = "text/xml";

        /// <summary>
        /// AutoUpdater folder path
        /// </summary>
        public const string AutoUpaterFolderPath = @"ZalsaRen\AutoUpdater";  

        #endregion

        #endregion  //end of constants
    }
}
