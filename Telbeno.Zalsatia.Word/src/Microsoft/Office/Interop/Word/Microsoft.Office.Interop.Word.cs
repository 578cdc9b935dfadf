/*
 * Declares the slice of the Word COM object model that the add-in compiles against, as embedded
 * interop types that the TypeIdentifier attributes match to the real Word types at run time. The
 * delegates describe the signatures of Word application event handlers. The ComImport interfaces
 * declare a few properties each, and the runtime forwards every accessor to the COM object by its
 * DispId. Strings cross the boundary as BSTRs and object results as interface pointers.
 */
namespace Microsoft.Office.Interop.Word
{
	using System;
	using System.Collections;
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;

	/// <summary>
	/// Cancel is marked In and Out and passed by ref, so a value the handler assigns is copied back
	/// to the COM caller after the handler returns.
	/// </summary>
	[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents4_DocumentBeforeCloseEventHandler")]
	public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler([MarshalAs(UnmanagedType.Interface), In] Document Doc, [In, Out] ref bool Cancel);
	/// <summary>
	/// StartRecord and EndRecord are input-only integers, and as in the close handler only Cancel
	/// carries a value back out.
	/// </summary>
	[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents4_MailMergeBeforeMergeEventHandler")]
	public delegate void ApplicationEvents4_MailMergeBeforeMergeEventHandler([MarshalAs(UnmanagedType.Interface), In] Document Doc, [In] int StartRecord, [In] int EndRecord, [In, Out] ref bool Cancel);
	[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents4_ProtectedViewWindowDeactivateEventHandler")]
	public delegate void ApplicationEvents4_ProtectedViewWindowDeactivateEventHandler([MarshalAs(UnmanagedType.Interface), In] ProtectedViewWindow PvWindow);
	/// <summary>
	/// Both arguments arrive as COM interface pointers wrapped in runtime-callable wrappers rather
	/// than copied objects.
	/// </summary>
	[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents4_WindowActivateEventHandler")]
	public delegate void ApplicationEvents4_WindowActivateEventHandler([MarshalAs(UnmanagedType.Interface), In] Document Doc, [MarshalAs(UnmanagedType.Interface), In] Window Wn);
	[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents4_WindowSelectionChangeEventHandler")]
	public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler([MarshalAs(UnmanagedType.Interface), In] Selection Sel);
	/// <summary>
	/// Inheriting IEnumerable lets foreach walk the collection through the COM enumerator, while
	/// Count is a separate read-only dispatch call.
	/// </summary>
	[DefaultMember("Item"), Guid("0002096C-0000-0000-C000-000000000046"), TypeIdentifier]
	[ComImport]
	public interface Documents : IEnumerable
	{
		[DispId(2)]
		int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
	}
	[DefaultMember("Item"), Guid("000209A9-0000-0000-C000-000000000046"), TypeIdentifier]
	[ComImport]
	public interface InlineShapes : IEnumerable
	{
		/// <summary>
		/// Each read of Count is a fresh call into Word, so the value can differ between two reads
		/// in a loop.
		/// </summary>
		[DispId(1)]
		int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
	}
	[Guid("000209B7-0000-0000-C000-000000000046"), TypeIdentifier]
	[ComImport]
	public interface Options
	{
		/// <summary>
		/// The getter and the setter share one DispId, and COM tells them apart as property get and
		/// property put.
		/// </summary>
		[DispId(0x1b3)]
		bool CtrlClickHyperlinkToOpen { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b3)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b3)][param: In] set; }
	}
	[DefaultMember("Caption"), Guid("F743EDD0-9B97-4B09-89CC-77BE19B51481"), TypeIdentifier]
	[ComImport]
	public interface ProtectedViewWindow
	{
		/// <summary>
		/// The caption is marshaled as a BSTR in both directions, so assigning it sends a new
		/// string to Word.
		/// </summary>
		[DispId(0)]
		string Caption { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
	}
	[DefaultMember("Text"), Guid("00020975-0000-0000-C000-000000000046"), TypeIdentifier]
	[ComImport]
	public interface Selection
	{
		[DispId(0)]
		string Text { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// Start and End are separate properties, so changing both takes two COM calls.
		/// </summary>
		[DispId(3)]
		int Start { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)][param: In] set; }
		[DispId(4)]
		int End { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)][param: In] set; }
		[DispId(0x9c)]
		Hyperlinks Hyperlinks { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x9c)][return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(0x19b)]
		InlineShapes InlineShapes { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19b)][return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(0x3e8)]
		Application Application { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e8)][return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(0x3eb)]
		Document Document { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3eb)][return: MarshalAs(UnmanagedType.Interface)] get; }
	}
	[Guid("E1B4A968-3072-3060-B6B7-1A1356D45CA2"), TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdSaveOptions")]
	public enum WdSaveOptions
	{
		/// <summary>
		/// With no initializer this member takes the value 0, while the other two members are set
		/// explicitly to negative values.
		/// </summary>
		wdDoNotSaveChanges,
		wdSaveChanges = -1,
		wdPromptToSaveChanges = -2
	}
	[DefaultMember("Caption"), Guid("00020962-0000-0000-C000-000000000046"), TypeIdentifier]
	[ComImport]
	public interface Window
	{
		[DispId(0)]
		string Caption { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
	}
}
