/*
 * Declares the shared enumerations that the document-analysis code passes between components.
 * There are no methods, fields or state here, only sets of named values. Enums marked [Flags] give
 * their named bits distinct powers of two, so values combine with | and are tested with & or
 * HasFlag. The other enums number their members from 0 in declaration order unless a value is
 * given. Enums marked [DataContract] take part in DataContractSerializer contracts, which write
 * the [EnumMember] name rather than the number. Several enums declare alias members that reuse
 * another member's value, so the two names cannot be told apart at run time.
 */
using System;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
	#region RegEx

	/// <summary>
	/// Members have no explicit values, so they are numbered 0 to 15 in declaration order;
	/// inserting or reordering a member shifts the number of every later one.
	/// </summary>
	public enum ETokenComparerPlusIdMap
	{
		CareAboutWhiteSpaceBefore,
		WhiteSpaceBeforeMustMatchThis,
		CareAboutWhiteSpaceAfter,
		WhiteSpaceAfterMustMatchThis,
		Optional,
		NotCategories,
		IsWildcard,
		Categories,
		Texts,
		MustContainBothCategoryAndText,
		Sequence,
		EnforcedCategories,
		EnforcedFontEffect,
		EnforcedFontStyle,
		EnforcedFontUnderlineStyle,
		EnforcedJustfication
	}

	#endregion //RegEx

	#region ProperPhrase

	/// <summary>
	/// Each setting other than None owns one bit, from 0x1 up to 0x2000, so any mix fits in one
	/// int; for example CaseCorrection | MatchCase is 0x9, and None (0) means no bit is set.
	/// </summary>
	[Flags]
	public enum EProperPhraseSetting
	{
		/// <summary>
		/// Just report and no format change.
		/// </summary>
		None = 0x00000000,
		CaseCorrection = 0x00000001,
		FormatCorrection = 0x00000002,
		SpacingCorrection = 0x00000004,

		MatchCase = 0x00000008,
		MatchFormat = 0x00000010,
		MatchSpacing = 0x00000020,
		Bold = 0x40,
		BoldIgnoreCaps = 0x80,
		Italics = 0x100,
		ItalicsIgnoreCaps = 0x200,
		Spacing = 0x400,
		SpacingIgnoreCaps = 0x800,
		Capitalization = 0x1000,
		Formatting = 0x2000
	}

	#endregion // ProperPhrase

	#region Enumerations

	/// <summary>
	/// Serialized by member name through the [EnumMember] attributes; Import is 0 and therefore the
	/// default value.
	/// </summary>
	[DataContract]
	public enum EImportExport
	{
		[EnumMember]
		Import,
		[EnumMember]
		Export
	}

	/// <summary>
	/// Preference preference data type enumeration.
	/// </summary>
	[DataContract]
	public enum EPreferenceDataType
	{
		/// <summary>
		/// Members are numbered from 0 in order, so Pattern (0) is the default value and None sits
		/// in the middle at 9; a test for an unset value has to compare against None explicitly.
		/// </summary>
		Pattern,
		Title,
		Graphics,
		Addendum,
		MasterList,
		MasterListAbbr,
		PhraseGroupList,
		PhraseGroup,
		PhraseValue,
		None,
		Word,
		EnforceIgnore,
		TermType
	}

	/// <summary>
	/// The valid reference symbol identifiers.
	/// </summary>
	[Flags]
	public enum ERefSwitch
	{
		/// <summary>
		/// Value 0x2 is left unassigned between F and H, so each named switch keeps its own bit;
		/// None and Invalid both equal 0, which HasFlag reports as present in any value.
		/// </summary>
		None = 0x0,
		F = 0x1,
		H = 0x4,
		N = 0x8,
		P = 0x10,
		R = 0x20,
		T = 0x40,
		W = 0x80,
		Mergeformat = 0x100,
		Star = 0x200,
		D = 0x400,
		Caps = 0x800,
		FirstCap = 0x1000,
		Upper = 0x2000,
		Lower = 0x4000,
		ALPHABETIC = 0x8000,
		alphabetic = 0x10000,
		Arabic = 0x20000,
		CardText = 0x40000,
		DollarText = 0x80000,
		Hex = 0x100000,
		OrdText = 0x200000,
		Ordinal = 0x400000,
		Roman = 0x800000,
		Charformat = 0x1000000,
		fullPathNotIncludingTheItem = 0x2000000,
		NumberedItemNormalContext = 0x4000000,
		/// <summary>
		/// The aliases below reuse existing bits: SuppressNonDigitNonDelimiterText and
		/// SuppressTheAboveNumberInRelativeContext are both T (0x40), so setting either sets the
		/// other, and ToString on such a value may print any of the names that share it.
		/// </summary>
		SeparatorAndNumberingPrefix = D,
		FormatAll = Mergeformat,
		UpdateRef = H,
		ParagraphNumber = N,
		RelativeContext = R,
		SuppressNonDigitNonDelimiterText = T,
		SuppressTheAboveNumberInRelativeContext = T,
		Invalid = None
	}

	/// <summary>
	/// QuoteType
	/// </summary>
	[DataContract]
	public enum EQuoteType
	{
		/// <summary>
		/// None is 0, the default when no quote type has been assigned.
		/// </summary>
		[EnumMember]
		None,
		[EnumMember]
		Single,
		[EnumMember]
		Double
	}

	#endregion //Enumerations

	#region Output Generation

	[DataContract]
	public enum EJustfication
	{
		/// <summary>
		/// Left is 0 and Unknown is the last member at 6, so default(EJustfication) is Left rather
		/// than Unknown.
		/// </summary>
		[EnumMember]
		Left,
		[EnumMember]
		Right,
		[EnumMember]
		Center,
		[EnumMember]
		Both,
		[EnumMember]
		Start,
		[EnumMember]
		End,
		[EnumMember]
		Unknown
	}

	public enum ESortName
	{
		Document,
		Frequency,
		Text,
		Category,
		ByRiskThenOccurrence,
		NumTimesEncountered
	}

	public enum ESortOrder
	{
		Asc,
		Desc,
		Descending
	}

	[DataContract]
	public enum EStoryType
	{
		/// <summary>
		/// Main through StoryRangeOther are numbered 0 to 16 in declaration order.
		/// </summary>
		[EnumMember]
		Main,
		[EnumMember]
		Endnote,
		[EnumMember]
		Footnote,
		[EnumMember]
		HeaderEven,
		[EnumMember]
		HeaderPrimary,
		[EnumMember]
		HeaderFirstPage,
		[EnumMember]
		FooterEven,
		[EnumMember]
		FooterPrimary,
		[EnumMember]
		FooterFirstPage,
		[EnumMember]
		Unknown,
		[EnumMember]
		AllStoryTypes,
		[EnumMember]
		None,
		[EnumMember]
		FootnoteSeparator,
		[EnumMember]
		FootnoteContinuationSeparator,
		[EnumMember]
		EndnoteSeparator,
		[EnumMember]
		EndnoteContinuationSeparator,
		[EnumMember]
		StoryRangeOther,
		/// <summary>
		/// These aliases add no new values: MainText, HeaderOdd, HeaderFirst, FooterOdd and
		/// FooterFirst equal Main, HeaderPrimary, HeaderFirstPage, FooterPrimary and
		/// FooterFirstPage.
		/// </summary>
		MainText = Main,
		HeaderOdd = HeaderPrimary,
		HeaderFirst = HeaderFirstPage,
		FooterOdd = FooterPrimary,
		FooterFirst = FooterFirstPage,
		[EnumMember]
		Figure
	}

	[DataContract]
	public enum EStyleType
	{
		[EnumMember]
		Paragraph,
		[EnumMember]
		ParagraphProperty,
		[EnumMember]
		Table,
		[EnumMember]
		Character,
		[EnumMember]
		None
	}

	[DataContract]
	[Flags]
	public enum ETextFormatting
	{
		/// <summary>
		/// Bold, Italic and Underline use separate bits, so Bold | Underline is 5, and None (0)
		/// means no formatting bit is set.
		/// </summary>
		[EnumMember]
		None = 0,
		[EnumMember]
		Bold = 1,
		[EnumMember]
		Italic = 2,
		[EnumMember]
		Underline = 4
	}

	[DataContract]
	public enum ETextType
	{
		[EnumMember]
		Preceding,
		[EnumMember]
		Following
	}

	#endregion

	#region Numbering and Definition

	/// <summary>
	/// This must be flags to enable setting and retrieving individual
	/// or combined types.
	///
	/// This should ideally not be used by either OpenXmlDocument or MacroEngine
	/// in that changes in Numbering patterns should be reflected back into this
	/// enumeration
	/// </summary>
	[DataContract]
	[Flags]
	public enum ENumberingPatternType
	{
		/// <summary>
		/// No member has the value 0, so default(ENumberingPatternType) has no name and
		/// HasFlag(Unknown) is false for it. A case bit combines with a kind bit; for example Alpha
		/// | Uppercase is 0x22.
		/// </summary>
		[EnumMember]
		Unknown = 0x00000001,
		[EnumMember]
		Alpha = 0x00000002,
		[EnumMember]
		AlphaNumeric = 0x00000004, // Invalid numbering pattern combination, currently unused
		[EnumMember]
		Numeric = 0x00000008,
		[EnumMember]
		Roman = 0x00000010,
		[EnumMember]
		Uppercase = 0x00000020,
		[EnumMember]
		Lowercase = 0x00000040,
		[EnumMember]
		Mixedcase = 0x00000080,
		[EnumMember]
		Ordinal = 0x00000100,
		[EnumMember]
		Cardinal = 0x00000200,
		[EnumMember]
		LeadingZeros = 0x00000400,
		[EnumMember]
		Symbol = 0x00000800
	}

	[DataContract]
	public enum ENumberingObjectType
	{
		[EnumMember]
		None,
		[EnumMember]
		NumberingList,
		[EnumMember]
		NumberingTyped,
		[EnumMember]
		ListNumList,
		[EnumMember]
		ListNumTyped,
		[EnumMember]
		ReferenceList,
		[EnumMember]
		ReferenceTyped,
		[EnumMember]
		ListNumFromAnotherDocument,
		/// <summary>
		/// ListNumField is an alias of ListNumList (3) and adds no value of its own.
		/// </summary>
		ListNumField = ListNumList,
		[EnumMember]
		Auto,
		[EnumMember]
		Text
	}

	#endregion // Numbering and Definition


	#region General Terms

	/// <summary>
	/// MasterCategory
	/// Category name used for grouping
	/// </summary>
	[DataContract]
	public enum EMasterCategory
	{
		[EnumMember]
		DefinedTerms,
		[EnumMember]
		InconsistentNumbering,
		[EnumMember]
		InconsistentPhrases,
		[EnumMember]
		IncompleteItems,
		[EnumMember]
		References,
		[EnumMember]
		EditingMistakes,
	}

	/// <summary>
	/// ERiskObjectType
	/// </summary>
	public enum ERiskObjectType
	{
		Child,
		Parent,
		Both,
		NotDefined,
		Unknown,
		OCCURRENCE
	}

	[DataContract]
	[Flags]
	public enum EGroup
	{
		/// <summary>
		/// Each group after None owns one power-of-two bit from 1 to 16384, so a set of groups fits
		/// in one int; for example Definitions | References is 12.
		/// </summary>
		[EnumMember]
		None = 0,
		[EnumMember]
		Specifics = 1,
		[EnumMember]
		Ubnd = 2,
		[EnumMember]
		Definitions = 4,
		[EnumMember]
		References = 8,
		[EnumMember]
		Numbering = 16,
		[EnumMember]
		Legislation = 32,
		[EnumMember]
		Skeep = 64,
		[EnumMember]
		CommonTerms = 128,
		[EnumMember]
		EditingMistakes = 256,
		[EnumMember]
		IncompleteItems = 512,
		[EnumMember]
		InconsistentPhrases = 1024,
		[EnumMember]
		ProcessingUnbounded = 2048,
		[EnumMember]
		ProcessingDefinition = 4096,
		[EnumMember]
		ProcessingSpecific = 8192,
		[EnumMember]
		Auto = 16384
	}

	/// <summary>
	/// ESettingGroup
	/// </summary>
	[DataContract]
	public enum ESettingGroup
	{
		[EnumMember]
		Specifics,
		[EnumMember]
		CommonTerms,
		[EnumMember]
		ReferenceIssues,
		[EnumMember]
		DefinitionIssues,
		[EnumMember]
		DefinitionFormats,
		[EnumMember]
		ImportExport,
		[EnumMember]
		Upgrade
	}

	/// <summary>
	/// ETitleType
	/// </summary>
	[DataContract(Namespace = "http://www.symenex.example/2015/shared")]
	public enum ETitleType
	{
		/// <summary>
		/// The explicit contract Namespace fixes the XML namespace these names are serialized
		/// under, so changing it changes the serialized form.
		/// </summary>
		[EnumMember]
		Info,
		[EnumMember]
		Risk,
		[EnumMember]
		Action,
		[EnumMember]
		InfoNoRisk,
		[EnumMember]
		Abbreviations,
		[EnumMember]
		Report,
		[EnumMember]
		Percentage,
		[EnumMember]
		ETitleMarkDocument,
		[EnumMember]
		Markdocument
	}

	#endregion //General Terms

	[DataContract]
	public enum EProductType
	{
		/// <summary>
		/// None is 0 and the named products start at 4, with 5 skipped, so casting 1 to 3 or 5
		/// gives an unnamed value; renaming a member changes its serialized form, while renumbering
		/// changes what integer casts produce.
		/// </summary>
		[EnumMember]
		None,
		[EnumMember]
		DocXtools = 4,
		[EnumMember]
		ContractCompanion = 6,
		[EnumMember]
		ContractCompanionSimple = 7,
		[EnumMember]
		LitigationCompanion = 8,
		[EnumMember]
		AbbrCompanion = 9,
		[EnumMember]
		WritingCompanion = 10,
		[EnumMember]
		Wordengine = 11,
		[EnumMember]
		Unknown = 12,
		[EnumMember]
		AppRiskWord = 13,
		[EnumMember]
		AppRiskWord2015 = 14,
		[EnumMember]
		iForensics = 15,
		[EnumMember]
		AppRiskWord365 = 16
	}

	[DataContract]
	public enum ELoaRule
	{
		[EnumMember]
		QualityCheckRuleDependent, // Use QC rule
		[EnumMember]
		AlwaysExclude, // Always excluded
		[EnumMember]
		AlwaysInclude, // Always included
		/// <summary>
		/// The aliases carry no [EnumMember] of their own and share values with the three members
		/// above: Default is 0, Omit is 1 and Include is 2.
		/// </summary>
		Default = QualityCheckRuleDependent,
		Include = AlwaysInclude,
		Omit = AlwaysExclude
	}

	/// <summary>
	/// EResultGroupingType
	/// There are serveral different ways to group results, this is it
	/// </summary>
	public enum EResultGroupingType
	{
		/// <summary>
		/// Pass through MicroEngines
		/// </summary>
		Text,
		/// <summary>
		/// Reference Issue categories
		/// </summary>
		Instance,
		/// <summary>
		/// Reference Issue categories
		/// </summary>
		InstanceChildrenNotNecessary,
		/// <summary>
		/// From here on the members have no documentation and no explicit values, so each number
		/// depends on position; inserting a member shifts all later values.
		/// </summary>
		TextInMostPopularForm,
		/// <summary>
		/// Versions
		/// </summary>
		TextIgnoreFinalDot,
		/// <summary>
		/// Reference Issue categories
		/// </summary>
		InstanceChildrenNotNecessaryParentGuiState,
		IgnoreInOutputGeneration,
		/// <summary>
		/// Reference Issue categories
		/// </summary>
		InstanceWithUniqueParentsText,
		EditingMistakes,
		Hierarchy,
		BySequenceNumber,
		BySubcategory,
		DontIndex,
		Grouped,
		InconsistentUsage,
		InstanceGuiOnParent,
		InstanceSoft,
		InstanceTextSemanticTrim,
		MacroGroup,
		None,
		NumberingInstances,
		ParentChildDocument,
		ReferenceAuto,
		Regular,
		SameStart,
		SectionReference,
		SingleForGroup,
		TableEntry,
		TaggedMatch,
		TextEditMaker,
		TextSource,
		TypedToa,
		Undefined,
		Ungrouped,
		VariantsNoMismatch
	}
}
