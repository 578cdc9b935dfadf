using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
	//
	// Summary:
	//     Represents a border of an object.
	[DefaultMember("Visible")]
	[Guid("0002093B-0000-0000-C000-000000000046")]
	[ComImport]
	[TypeIdentifier]
	public interface Border
	{
		//
		// Summary:
		//     True if the border is visible.
		[DispId(0)]
		bool Visible
		{
			// This is the default member, so the border object itself reads and sets visibility.
			[DispId(0)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[DispId(0)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			set;
		}

		//
		// Summary:
		//     The border line style. Read/write. WdLineStyle.
		[DispId(3)]
		WdLineStyle LineStyle
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			set;
		}
	}

	/// <summary>
	/// Indexed by WdBorderType; shading indexes are listed in the summary but return a Border here.
	/// </summary>
	[Guid("0002093C-0000-0000-C000-000000000046")]
	[ComImport]
	[TypeIdentifier]
	public interface Borders : IEnumerable
	{
		//
		// Summary:
		//     Returns a shading or border object for an item in a collection. Valid indexes
		//     are wdShadingHorizontal and wdShadingVertical for shading; and wdBorderTop,
		//     wdBorderLeft, wdBorderBottom, wdBorderRight, wdBorderHorizontal, wdBorderVertical,
		//     wdBorderDiagonalDown, and wdBorderDiagonalUp for borders.
		[DispId(0)]
		Border this[[In] WdBorderType Index]
		{
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}

	/// <summary>
	/// Range is the default member; the cell range includes the end-of-cell mark.
	/// </summary>
	[Guid("0002094E-0000-0000-C000-000000000046")]
	[DefaultMember("Range")]
	[ComImport]
	[TypeIdentifier]
	public interface Cell
	{
		//
		// Summary:
		//     Returns a Range object that represents the portion of the document that is
		//     contained within the specified cell in the table, plus the paragraph mark
		//     at the end of the cell.
		[DispId(0)]
		Range Range
		{
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Returns an integer representing the row position of a cell in a table. Read-only
		//     Long.
		[DispId(4)]
		int RowIndex
		{
			// Row and column positions are counted from 1.
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Returns an integer representing the column position of a cell in a table.
		//     Read-only Long.
		[DispId(5)]
		int ColumnIndex
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Returns a Row object representing the row that contains the cell. Read-only.
		[DispId(102)]
		Row Row
		{
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Returns the next cell in the appropriate direction. Read-only Cell object.
		[DispId(103)]
		Cell Next
		{
			[DispId(103)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Returns a Borders collection that represents the borders of a table, row,
		//     column, or cell. Read-only.
		[DispId(1100)]
		Borders Borders
		{
			// The Borders property can also be set, not only read.
			[DispId(1100)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[DispId(1100)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}

		//
		// Summary:
		//     Selects a table or a row, column, or cell in a table.
		[DispId(65535)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Select();

		//
		// Summary:
		//     Combines two or more table cells into a single cell.
		//
		// Parameters:
		//   MergeTo:
		//     Cell that is to be included in the merge.
		[DispId(204)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Merge([In][MarshalAs(UnmanagedType.Interface)] Cell MergeTo);
	}

	/// <summary>
	/// Indexed by an int position counted from 1, as WordLoaTable.Add does with Cells[1] and
	/// Cells[2].
	/// </summary>
	[ComImport]
	[Guid("0002094A-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface Cells : IEnumerable
	{
		//
		// Summary:
		//     Returns an integer representing the number of objects in a collection and
		//     returns 0 if there are no objects in the collection.
		[DispId(2)]
		int Count
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Returns an object in a collection.
		//
		// Parameters:
		//   Index:
		//     Required variant. The member of the collection to return. If Index is an
		//     integer, it specifies the position of a member of a collection. If it is
		//     a string, it specifies the name of a member of a collection. When used with
		//     the Tables collection, the index can also be ::wdLastCell and ::wdFirstCell
		[DispId(0)]
		Cell this[[In] int Index]
		{
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Combines two or more table cells into a single cell.
		[DispId(204)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Merge();
	}

    //
    // Summary:
    //     Represents a bookmark in the specified document. Bookmarks are markers that
    //     identify a range of text or a position in a document.
    [DefaultMember("Name")]
    [Guid("00020968-0000-0000-C000-000000000046")]
    [ComImport]
    [TypeIdentifier]
    public interface Bookmark
    {
        //
        // Summary:
        //     Returns or sets the bookmark name.
        [DispId(0)]
        string Name
        {
            // Name can only be read here; this declaration has no setter.
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        //
        // Summary:
        //     Returns a Range object that represents the bookmark text.
        [DispId(1)]
        Range Range
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        //
        // Summary:
        //     Returns True if the bookmark marks the insertion point instead of text or
        //     items.
        [DispId(2)]
        bool Empty
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        //
        // Summary:
		//     Returns or sets the starting character position of the range that is marked
        //     with the specified bookmark.
        [DispId(3)]
        int Start
        {
            // Start and End are character positions in the document and can both be set, which
            // moves the bookmark.
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        //
        // Summary:
		//     Returns or sets the ending character position of the range that is marked
        //     with the specified bookmark.
        [DispId(4)]
        int End
        {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }


        //
        // Summary:
        //     Selects the specified containing item.
        [DispId(65535)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Select();

        //
        // Summary:
        //     Deletes a Bookmark object.
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Delete();
    }

    //
    // Summary:
    //     The collection of bookmarks in the specified document.
    [Guid("00020967-0000-0000-C000-000000000046")]
    [ComImport]
    [TypeIdentifier]
    public interface Bookmarks : IEnumerable
    {
        //
        // Summary:
        //     Returns an enumerator that can iterate through a collection.
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		IEnumerator GetEnumerator();

        //
        // Summary:
        //     Returns an integer representing the number of objects in a collection and
        //     returns 0 if there are no objects in the collection.
        [DispId(2)]
        int Count
        {
            // Whether hidden bookmarks are included depends on ShowHidden.
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        //
        // Summary:
        //     Returns or sets a value that determines whether bookmarks that are hidden
        //     are included in the collection returned by the Bookmarks property.
        [DispId(4)]
        bool ShowHidden
        {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        //
        // Summary:
        //     Returns an object in a collection.
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Bookmark Item([In][MarshalAs(UnmanagedType.Struct)] ref object Index);

        //
        // Summary:
        //     Adds a new bookmark at the specified location.
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
		Bookmark Add([In][MarshalAs(UnmanagedType.BStr)] string Name, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Range);

        //
        // Summary:
        //     Determines whether the specified bookmark exists.
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool Exists([In][MarshalAs(UnmanagedType.BStr)] string Name);
    }


}

namespace Microsoft.Office.Interop.Word
{
	/// <summary>
	/// Delegate for the window selection change event, which receives the new Selection.
	/// </summary>
	[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents2_WindowSelectionChangeEventHandler")]
	public delegate void ApplicationEvents2_WindowSelectionChangeEventHandler([In][MarshalAs(UnmanagedType.Interface)] Selection Sel);

	/// <summary>
	/// Has the same signature as the ApplicationEvents2 version, declared for the
	/// ApplicationEvents4 event interface.
	/// </summary>
	[TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents4_WindowSelectionChangeEventHandler")]
	public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler([In] [MarshalAs(UnmanagedType.Interface)] Selection Sel);
}
