using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    // Summary:
    //     Represents the default settings for languages, such as the user interface
    //     language, the language for a Help file, and the language for a particular
    //     installation.
    [Guid("000C0353-0000-0000-C000-000000000046")]
    [ComImport]
    [TypeIdentifier]
    public interface LanguageSettings : _IMsoDispObj
    {
        //
        // Summary:
        //     Returns or sets the default language ID.
        //
        // Parameters:
        //   Id:
        //     An MsoAppLanguageID item.
        [IndexerName("LanguageID")]
        [DispId(1)]
        int this[[In] MsoAppLanguageID Id]
        {
            // Read-only: this indexer has no setter, even though its summary mentions setting.
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }
}
