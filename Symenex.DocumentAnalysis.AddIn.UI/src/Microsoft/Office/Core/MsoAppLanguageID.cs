using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    //
    // Summary:
    //     Specifies the type of application language setting.
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoAppLanguageID")]
    public enum MsoAppLanguageID : int
    {
        //
        // Summary:
        //     The user's installation language.
        msoLanguageIDInstall = 1,
        //
        // Summary:
        //     The user's language in the user interface (UI).
        msoLanguageIDUI = 2,
        //
        // Summary:
        //     The user's language in Help.
        msoLanguageIDHelp = 3,
        //
        // Summary:
        //     The language currently in use.
        msoLanguageIDExeMode = 4,
        //
        // Summary:
        //     The language previously installed.
        msoLanguageIDUIPrevious = 5
    }
}
