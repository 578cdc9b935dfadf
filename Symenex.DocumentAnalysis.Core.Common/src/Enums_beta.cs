using System;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// None is 0, so a default value means no bracket.
    /// </summary>
    [DataContract]
    public enum EBracketType
    {
        [EnumMember] None = 0,
        [EnumMember] Parenthesis,
        [EnumMember] SquareBrackets,
        [EnumMember] CurlyBraces,
        [EnumMember] Chevron
    };


    /// <summary>
    /// UpperCase is 0, so an unset value reads as upper case rather than as unknown.
    /// </summary>
    [DataContract]
    public enum ECapitalization
    {
        [EnumMember] UpperCase = 0,
        [EnumMember] LowerCase,
        [EnumMember] Capitalized,
        [EnumMember] None = 3
    };


    [DataContract]
    public enum EDescriptionGroup
    {
        [EnumMember] Quotes,
        [EnumMember] Brackets,
        [EnumMember] Formats,
        [EnumMember] Capitalization,
        [EnumMember] PrecedingText,
        [EnumMember] FollowingText
    }


    /// <summary>
    /// The default 0 leaves the choice to the quality check rule.
    /// </summary>
    [DataContract]
    public enum EExpandRule
    {
        [EnumMember] QualityCheckRuleDependent = 0,
        [EnumMember] AlwaysAbbreviate,
        [EnumMember] AlwaysExpand,
        Default = QualityCheckRuleDependent,
        Normal = QualityCheckRuleDependent,
        Abbreviate = AlwaysAbbreviate,
        Expand = AlwaysExpand,
        [EnumMember] Insert = 3
    };


    /// <summary>
    /// Explicit numbers pin the codes: FieldCode is 1, 2 is skipped, Ref starts at 3 and the rest
    /// count up from there. Gaps at 76 and 86 come from the jumps to 77 and 87. Inserting a member
    /// in a run shifts every later value up to the next explicit one.
    /// </summary>
    [DataContract]
    public enum EFieldCode
    {
        [EnumMember] None = 0,
        [EnumMember] FieldCode,          // Returned when processing a FieldChar or FieldText object, but that isn't specific enough
        [EnumMember] Ref = 3,            // 3: REF
        [EnumMember] IndexEntry,         // XE
        [EnumMember] FootnoteRef,        // 5: FOOTREF
        [EnumMember] Set,                // 6: SET
        [EnumMember] If,                 // 7: IF
        [EnumMember] Index,              // 8: INDEX
        [EnumMember] TC,                 // 9: TC
        [EnumMember] StyleRef,           // 10: STYLEREF
        [EnumMember] RefDoc,             // 11: REFDOC
        [EnumMember] Seq,                // 12: SEQ
        [EnumMember] TOC,                // 13: TOC
        [EnumMember] Info,               // 14: INFO
        [EnumMember] Title,              // 15: TITLE
        [EnumMember] Subject,            // 16: SUBJECT - doesn't appear to be in ECMA-376 PDF
        [EnumMember] Author,             // 17: AUTHOR
        [EnumMember] KeyWord,            // 18: KEYWORDS
        [EnumMember] Comments,           // 19: COMMENTS
        [EnumMember] LastSavedBy,        // 20: LASTSAVEDBY
        [EnumMember] CreateDate,         // 21: CREATEDATE
        [EnumMember] SaveDate,           // 22: SAVEDATE
        [EnumMember] PrintDate,          // 23: PRINTDATE
        [EnumMember] RevisionNum,        // 24: REVNUM
        [EnumMember] EditTime,           // 25: EDITTIME
        [EnumMember] NumPages,           // 26: NUMPAGES
        [EnumMember] NumWords,           // 27: NUMWORDS
        [EnumMember] NumChars,           // 28: NUMCHARS
        [EnumMember] FileName,           // 29: FILENAME
        [EnumMember] Template,           // 30: TEMPLATE
        [EnumMember] Date,               // 31: DATE
        [EnumMember] Time,               // 32: TIME
        [EnumMember] Page,               // 33: PAGE
        [EnumMember] Expression,         // 34: = EXPRESSION
        [EnumMember] Quote,              // 35: QUOTE
        [EnumMember] Include,            // 36: INCLUDE - includes Word file in current doc
        [EnumMember] PageRef,            // 37: PAGEREF - 
        [EnumMember] Ask,                // 38: ASK - e.g. ASK Bookmark18 "What is your name?" or ASK custom-field-name "prompt" default-response-value \o
        [EnumMember] FillIn,             // 39: FILLIN - e.g. { FILLIN "What is your name?"   \d "Firstname Lastname"   \o }
        [EnumMember] Data,               // 40: DATA  
        [EnumMember] Next,               // 41: NEXT
        [EnumMember] NextIf,             // 42: NEXTIF
        [EnumMember] SkipIf,             // 43: SKIPIF
        [EnumMember] MergeRec,           // 44: MERGEREC
        [EnumMember] DDE,                // 45: DDE
        [EnumMember] DDEAuto,            // 46: DDEAUTO
        [EnumMember] Glossary,           // 47: GLOSSARY
        [EnumMember] Print,              // 48: PRINT
        [EnumMember] Formula,            // 49: = FORMULA
        [EnumMember] GoToButton,         // 50: GOTOBUTTON
        [EnumMember] MacroButton,        // 51: MACROBUTTON - e.g. { MACROBUTTON AcceptAllChangesInDoc Accept all changes in the document }
        [EnumMember] AutoNumOutline,     // 52: AUTONUMOUT
        [EnumMember] AutoNumLegal,       // 53: AUTONUMLGL
        [EnumMember] AutoNum,            // 54: AUTONUM
        [EnumMember] Import,             // 55: IMPORT
        [EnumMember] Link,               // 56: LINK
        [EnumMember] Symbol,             // 57: SYMBOL
        [EnumMember] Embed,              // 58: = EMBED
        [EnumMember] MergeField,         // 59: MERGEFIELD
        [EnumMember] UserName,           // 60: USERNAME
        [EnumMember] UserInitials,       // 61: USERINGINTIAL
        [EnumMember] UserAddress,        // 62: USERADDRESS
        [EnumMember] BarCode,            // 63: = BARCODE
        [EnumMember] DocVariable,        // 64: DOCVARIABLE
        [EnumMember] Section,            // 65: SECTION
        [EnumMember] SectionPages,       // 66: SECTIONPAGES
        [EnumMember] IncludePicture,     // 67: INCLUDEPICTURE
        [EnumMember] IncludeText,        // 68: INCLUDETEXT
        [EnumMember] FileSize,           // 69: FILESIZE
        [EnumMember] FormTextInput,      // 70: = FORMTEXT
        [EnumMember] FormCheckBox,       // 71: FORMCHECKBOX
        [EnumMember] NoteRef,            // 72: NOTEREF
        [EnumMember] TOA,                // 73: TOA
        [EnumMember] TA,                 // 74: TA
        [EnumMember] MergeSeq,           // 75: MERGESEQ
        [EnumMember] Private = 77,       // 77: PRIVATE
        [EnumMember] Database,           // 78: DATABASE
        [EnumMember] AutoText,           // 79: AUTOTEXT
        [EnumMember] Compare,            // 80: COMPARE
        [EnumMember] Addin,              // 81: ADDIN
        [EnumMember] Subscriber,         // 82: SUBSCRIBER
        [EnumMember] FormDropDown,       // 83: FORMDROPDOWN
        [EnumMember] Advance,            // 84: ADVANCE
        [EnumMember] DocProperty,        // 85: DOCPROPERTY
        [EnumMember] OCX = 87,           // 87: OCX
        [EnumMember] Hyperlink,          // 88: HYPERLINK
        [EnumMember] AutoTextList,       // 89: AUTOTEXTLIST
        [EnumMember] ListNum,            // 90: LISTNUM
        [EnumMember] HTMLActiveX,        // 91: HTMLACTIVEX
        [EnumMember] BidiOutline,        // 92: BIDIOUTLINE
        [EnumMember] AddressBlock,       // 93: ADDRESSBLOCK
        [EnumMember] GreetingLine,       // 94: GREETINGLINE
        [EnumMember] Shape,              // 95: SHAPE
        [EnumMember] Citation,           // 96: CITATION
        [EnumMember] Bibliography,       // 97: BIBLIOGRAPHY
        [EnumMember] MergeBarcode,       // 98: MERGEBARCODE
        [EnumMember] DisplayBarcode,     // 99: DISPLAYBARCODE
        /// <summary>
        /// Set far outside the contiguous range so it cannot collide with the numbered codes.
        /// </summary>
        [EnumMember] Seqence = 1012,     // 1012: Optimistically, this is "sequence" code
        [EnumMember] Custom = 9999,      // Custom field code--can't process it, so let the caller handle it
        /// <summary>
        /// Empty is -1 and so differs from None, which is 0.
        /// </summary>
        [EnumMember] Empty = -1,          // No field code detected. This can happen when processing a file saved by another application like Pandoc
        [EnumMember] EQ = 100,
        [EnumMember] MergeFormat = 101,
        [EnumMember] MasterTableOfContents = 102,
        [EnumMember] NumberingText = 103
    }


    [DataContract]
    public enum EFieldMarkType
    {
        [EnumMember] Start = 0,
        [EnumMember] End
    }


    /// <summary>
    /// Flags values are single bits, so effects combine; for example Superscript with SmallCaps is
    /// 0x14. New members need the next unused bit, 0x80.
    /// </summary>
    [DataContract]
    [Flags]
    public enum EFontEffect
    {
        [EnumMember] None = 0x0,
        [EnumMember] Strikethrough = 0x1,
        [EnumMember] DoubleStrikethrough = 0x2,
        [EnumMember] Superscript = 0x4,
        [EnumMember] Subscript = 0x8,
        [EnumMember] SmallCaps = 0x10,
        [EnumMember] AllCaps = 0x20,
        [EnumMember] Hidden = 0x40,
        [EnumMember] Emboss = 0x80,
        [EnumMember] Imprint = 0x100,
        [EnumMember] Outline = 0x200,
        [EnumMember] Shadow = 0x400,
        NoEffect = None,
        SubScript = Subscript,
        SuperScript = Superscript,
        Strike = Strikethrough,
        Dstrike = DoubleStrikethrough
    }


    [DataContract]
    public enum EFontRange
    {
        [EnumMember] Unknown = 0x0,
        [EnumMember] Minor = 0x1,
        [EnumMember] Major = 0x2
    }
}
