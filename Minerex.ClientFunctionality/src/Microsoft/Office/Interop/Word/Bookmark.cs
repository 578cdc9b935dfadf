/*
 * Declares a COM interface for a Word bookmark that exposes its name, range, start, story type and
 * deletion. The runtime dispatches each member to the COM object by the DispId shown.
 */
namespace Microsoft.Office.Interop.Word {
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// TypeIdentifier makes this an embedded interop type, so it is matched to other copies of the
    /// interface by this Guid rather than by assembly.
    /// </summary>
    [ComImport()]
    [Guid("00020968-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    [DefaultMember("Name")]
    public interface Bookmark {
        
        [DispId(0)]
        string Name {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(1)]
        Range Range {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Start is the only writable member. Reads and writes both go through dispatch ID 3.
        /// </summary>
        [DispId(3)]
        int Start {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [param: In]
            set;
        }
        
        [DispId(6)]
        WdStoryType StoryType {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
            get;
        }
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete();
    }
}
