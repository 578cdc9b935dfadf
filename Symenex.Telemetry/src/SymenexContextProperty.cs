/*
 * Declares the telemetry context property names as an enum with no explicit values, so each
 * member's number follows declaration order, from WordVersion at 0 to InstallType at 34.
 */
namespace Symenex.Telemetry
{
    /// <summary>
    /// Member names are sent as property keys, so they must stay stable.
    /// </summary>
    public enum SymenexContextProperty
    {
        WordVersion,
        OSLanguage,
        WordLanguage,
        OSVersion,
        LicenseKey,
        RibbonOption,
        RibbonCustomPath,
        DocXtoolsVersion,
        WordBitness,
        WindowsUser,
        ScreenResolution,
        AuthenticatedId,
        ApplicationVersion,
        ServerLocation,
        CustomerId,
        FileHash,
        OutlookVersion,
        ApplicationName,
        InstallationType,
        ProcessBitness,
        ProductType,
        OfficeVersion,
        EnglishLocale,
        Language,
        OperatingSystemVersion,
        UserName,
        /// <summary>
        /// Username differs from UserName only in letter case, so a case-insensitive key match
        /// cannot tell these apart.
        /// </summary>
        Username,
        UserId,
        UserEmail,
        UserAccountEmail,
        AddinVersion,
        Environment,
        ProductKey,
        RibbonPath,
        InstallType
    }
}
