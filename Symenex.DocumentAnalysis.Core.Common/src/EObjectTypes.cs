/*
 * Declares further shared enumerations for state, font styling, resources and tracked changes,
 * with no methods or state of their own. The [Flags] enums give each named bit its own power of
 * two so that states combine. The [DataContract] attributes make DataContractSerializer write
 * member names. Alias members reuse existing values and cannot be told apart at run time.
 */
using System;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
	[DataContract(Namespace = "http://www.symenex.example/2015/shared")]
	[Flags]
	public enum EGuiState
	{
		[EnumMember]
		None = 0,
		[EnumMember]
		Flagged = 1,
		[EnumMember]
		Hidden = 2,
		/// <summary>
		/// Keeping Read at 4 stops any new member from taking that bit, and the Obsolete attribute
		/// turns each use into a compiler warning.
		/// </summary>
		[Obsolete("Do not use, left only for compatibility with CC versions 4.3 and before.")]
		[EnumMember]
		Read = 4,
		[EnumMember]
		IgnoreAlways = 8,
		[EnumMember]
		ExternalDocument = 16,
		[EnumMember]
		Fixed = 32,// Do not move duplicated text
		[EnumMember]
		Deleted = 64,
		[EnumMember]
		Info = 128,
		[EnumMember]
		Risk = 256,
		[EnumMember]
		Users = 512,
		[EnumMember]
		RelatedDocuments = 1024,
		/// <summary>
		/// These aliases share bits: FromOtherDocument is 16, HiddenAlways is 8 and
		/// HiddenInDocument is 2, so setting one also sets its partner.
		/// </summary>
		FromOtherDocument = ExternalDocument,
		HiddenAlways = IgnoreAlways,
		HiddenInDocument = Hidden,
		[EnumMember]
		FirstReviewed = 2048,
		[EnumMember]
		LaterReviewed = 4096,
		[EnumMember]
		InDocLevelOnly = 8192
	}

	[DataContract]
	[Flags]
	public enum EFontStyle
	{
		[EnumMember]
		None = 0,
		[EnumMember]
		Italic = 1,
		[EnumMember]
		Bold = 2,
		/// <summary>
		/// Regular (4) is a bit of its own, separate from None (0), so a value with no bit set
		/// differs from one marked Regular; Normal is an alias of Regular.
		/// </summary>
		[EnumMember]
		Regular = 4,
		[EnumMember]
		BoundingBox = 8,
		[EnumMember]
		Dotted = 16,
		Normal = Regular
	}

	[DataContract]
	public enum EFontUnderlineStyle
	{
		[EnumMember]
		None,
		[EnumMember]
		Single,
		[EnumMember]
		Words,
		[EnumMember]
		Double,
		[EnumMember]
		Thick,
		[EnumMember]
		Dotted,
		[EnumMember]
		DottedHeavy,
		[EnumMember]
		Dash,
		[EnumMember]
		DashedHeavy,
		[EnumMember]
		DashLong,
		[EnumMember]
		DashLongHeavy,
		[EnumMember]
		DotDash,
		[EnumMember]
		DashDotHeavy,
		[EnumMember]
		DotDotDash,
		[EnumMember]
		DashDotDotHeavy,
		[EnumMember]
		Wave,
		[EnumMember]
		WavyHeavy,
		[EnumMember]
		WavyDouble,
		[EnumMember]
		Undefined,
		[EnumMember]
		FontOnly,
		[EnumMember]
		Hidden,
		WordNotUnderlined = None
	}

	[DataContract]
	public enum EResourceType
	{
		[EnumMember]
		Recognize,
		[EnumMember]
		Ignore
	}

	[DataContract]
	[Flags]
	public enum ETrackChanges
	{
		[EnumMember]
		None = 0,
		/// <summary>
		/// Delete, Insert and Comment combine; for example Delete | Insert is 3.
		/// </summary>
		[EnumMember]
		Delete = 1,
		[EnumMember]
		Insert = 2,
		[EnumMember]
		Comment = 4
	}

	[DataContract]
	public enum ETrackChangesView
	{
		[EnumMember]
		None,
		[EnumMember]
		Final,
		[EnumMember]
		Original,
		[EnumMember]
		ShowMarkup,
		[EnumMember]
		NoChanges,
		[EnumMember]
		Simple,
		[EnumMember]
		PreviewChanges,
		// Word 2013+ review views as the Word client names them: markup of the final or the
		// original text, and no markup (the final text).
		MarkIn = Final,
		MarkOut = Original,
		NoMarkups = Final
	}

	[DataContract]
	public enum EUpgrade
	{
		[EnumMember]
		UpgradeHeader
	}

}
