using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Core
{
	// Summary:
	//     _CustomXMLParts Interface 
	[Guid("000CDB09-0000-0000-C000-000000000046")]
	[ComImport]
	[TypeIdentifier]
	public interface _CustomXMLParts : _IMsoDispObj, IEnumerable
	{
		//
		// Summary:
		//     Returns an integer representing the number of objects in a collection and
		//     returns 0 if there are no objects in the collection.
		[DispId(1610809345)]
		int Count
		{
			// Read-only count; it is 0 for an empty collection.
			[DispId(1610809345)]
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
		//     a string, it specifies the name of a member of a collection.
		[DispId(0)]
		CustomXMLPart this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
		{
			// Index can be a position or a name, passed as a variant.
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		//
		// Summary:
		//     Creates a new customXML mapping using the supplied XML to populate it. You
		//     can optionally enforce a content contract (schema) on it.
		//
		// Parameters:
		//   XML:
		//     The XML to store in the data store.
		//
		//   SchemaCollection:
		//     The XML content contract (schema) that restricts the ability to remap elements.
		//
		// Returns:
		//     The added part.
		[DispId(1610809347)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CustomXMLPart Add([In][Optional][DefaultParameterValue("")][MarshalAs(UnmanagedType.BStr)] string XML, [In][Optional][MarshalAs(UnmanagedType.Struct)] object SchemaCollection);
		
		//
		// Summary:
		//     Selects a custom XML part collection based on its namespace URI.
		//
		// Parameters:
		//   NamespaceURI:
		//     The namespace URI of the part to return.
		//
		// Returns:
		//     The collection of selected custom XML parts.
		[DispId(1610809349)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		CustomXMLParts SelectByNamespace([In][MarshalAs(UnmanagedType.BStr)] string NamespaceURI);
	}
}
