using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.Properties
{
    /// <summary>
    /// Specify how ReSharper should deal the type as used for the purpose of validation.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>No usage of the type detected, warning is output for originating entities.</summary>
        None = 0,

        /// <summary>Reading access to the collection items is detected</summary>
        Read = 1,

        /// <summary>Methods known to modify the collection, as well as the assignment to the collection typed entity is detected.</summary>
        ModifyExistingContent = 2,

        /// <summary>New elements are detected to be inserted into the collection.</summary>
        UpdatedContent = ModifyExistingContent | 4, // 0x00000006
    }
}
