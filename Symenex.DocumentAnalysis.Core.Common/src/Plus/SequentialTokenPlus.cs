/*
 * Extends the language processor's sequential token with document layout data: section, story
 * line, paragraph offsets, table cell, numbering, font, tabs, bookmarks and field codes.
 * DataMember members are serialized under the contract name TokenPlus, with default values omitted
 * and some renamed (StoryLineNumber becomes StoryLine). IgnoreDataMember members, such as group
 * ids and matched text versions, live only in memory. Read-only properties build display strings
 * from the collections. MergeTo extends base merging so the merged token takes this token's
 * end-side layout values.
 */
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ISequentialToken = Symenex.NaturalLanguageProcessor.ISequentialToken;

namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    [DataContract(Name = "TokenPlus", Namespace = "http://schemas.vendor.example/2015/shared")]
    public class SequentialTokenPlus : SequentialToken, ISequentialTokenPlus
    {
        /// <summary>
        /// Backing field for TableCell, so that each change goes through the setter that keeps the
        /// InTableContent category in step.
        /// </summary>
        private TableCell _tableCell;

        [DataMember(EmitDefaultValue = false)] public int SectionIndex { get; set; }

        [DataMember(EmitDefaultValue = false)] public EStoryType StoryType { get; set; }

        [DataMember(Name = "StoryLine", EmitDefaultValue = false)]
        public int StoryLineNumber { get; set; }

        [DataMember(Name = "StoryLineEnd", EmitDefaultValue = false)]
        public int StoryLineNumberEnd { get; set; }

        [DataMember(EmitDefaultValue = false)] public Anchor Anchor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public TableCell TableCell
        {
            get { return _tableCell; }
            set
            {
                // The reference check skips category work when the same cell object is assigned
                // again; assigning null removes the category, and assigning any cell adds it.
                if (!ReferenceEquals(_tableCell, value))
                {
                    _tableCell = value;
                    if (_tableCell == null)
                    {
                        RemoveCategories("InTableContent");
                    }
                    else
                    {
                        AddCategories("InTableContent");
                    }
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public NumberingElement NumberingElement { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public NumberingElement ListNumElement { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public NumberingElement ReferenceElement { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public ETrackChanges TrackChanges { get; set; }

        [DataMember(Name = "Offset", EmitDefaultValue = false)]
        public int ParagraphCharacterOffset { get; set; }

        [DataMember(Name = "OffsetEnd", EmitDefaultValue = false)]
        public int ParagraphCharacterOffsetEnd { get; set; }

        [DataMember(EmitDefaultValue = false)] public List<Tab> Tabs { get; set; }

        [DataMember(EmitDefaultValue = false)] public Symbol Symbol { get; set; }

        public string SymbolUnicodeValue
        {
            get
            {
                // A four-character hex value that starts with F gets that F replaced by 0, for
                // example F041 becomes 0041; with no symbol, or a null hex value, the token text
                // is returned instead.
                string value = Symbol?.HexValue;
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Length == 4 && value[0] == 'F')
                    {
                        value = $"0{value.Substring(1)}";
                    }
                }
                return value ?? Text;
            }
        }

        [DataMember(EmitDefaultValue = false)] public Indent Indent { get; set; }
        [DataMember(EmitDefaultValue = false)] public EJustfication Justification { get; set; }
        [DataMember(EmitDefaultValue = false)] public HashSet<EFieldCode> FieldCodes { get; set; }

        public string FieldCodesCommaDelimited
        {
            get
            {
                // A null or empty set gives an empty string; otherwise the enum names are joined
                // with a comma and a space, in the set's enumeration order.
                if (FieldCodes == null || FieldCodes.Count == 0)
                {
                    return string.Empty;
                }
                var sb = new StringBuilder();
                foreach (var fieldCode in FieldCodes)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(fieldCode);
                }
                return sb.ToString();
            }
        }

        [DataMember(EmitDefaultValue = false)] public EFontEffect FontEffect { get; set; }
        [DataMember(EmitDefaultValue = false)] public EFontStyle FontStyle { get; set; }
        [DataMember(EmitDefaultValue = false)] public EFontUnderlineStyle FontUnderlineStyle { get; set; }
        [DataMember(EmitDefaultValue = false)] public int FontSize { get; set; }
        [DataMember(EmitDefaultValue = false)] public string FontColor { get; set; }
        [DataMember(EmitDefaultValue = false)] public string FontHighlight { get; set; }
        [DataMember(EmitDefaultValue = false)] public int LineSentenceIndex { get; set; }
        [DataMember(EmitDefaultValue = false)] public Dictionary<string, Bookmark> Bookmarks { get; set; }

        /// <summary>
        /// Maps a group id to a set of integer positions.
        /// </summary>
        [IgnoreDataMember]
        public Dictionary<string, HashSet<int>> GroupIds { get; set; }
        [IgnoreDataMember]
        public Dictionary<int, GroupSequence> GroupPosition { get; set; }

        [IgnoreDataMember] public int MultiTokenOverlapLength { get; set; }

        [IgnoreDataMember] public List<string> ParentResults { get; set; }

        /// <summary>
        /// Writes each group as its key followed by its positions, with groups separated by a bar
        /// and two spaces; groups a {1,2} and b {3} give a,1,2|  b,3.
        /// </summary>
        public string GroupIdsString
        {
            get
            {
                if (GroupIds == null )
                {
                    return string.Empty;
                }
                var sbGroups = new StringBuilder();
                foreach (var groupId in GroupIds)
                {
                    var sb = new StringBuilder();
                    foreach (var positions in groupId.Value)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(',');
                        }
                        sb.Append(positions);
                    }
                    if (sbGroups.Length > 0)
                    {
                        sbGroups.Append("|  ");
                    }
                    sbGroups.Append(groupId.Key);
                    sbGroups.Append(',');
                    sbGroups.Append(sb);
                }
                return sbGroups.ToString();
            }
        }


        /// <summary>
        /// Factory that returns a fresh instance typed as the base token interface.
        /// </summary>
        public static ISequentialToken CreateSequentialTokenPlus()
        {
            return new SequentialTokenPlus();
        }

        [DataMember(EmitDefaultValue = false)] public int WhiteSpaceBeforeCount { get; set; }
        [DataMember(EmitDefaultValue = false)] public int WhiteSpaceAfterCount { get; set; }

        [DataMember(EmitDefaultValue = false)] public int TabBeforeCount { get; set; }
        [DataMember(EmitDefaultValue = false)] public int TabAfterCount { get; set; }

        [IgnoreDataMember]
        public bool IsHyperlink { get; set; }

        public void MergeTo(IToken token, bool keepExistingCategories)
        {
            // The text is read before the base merge runs, so the prefix used below is the
            // target's text as it was before merging.
            var oldToken = token.Text;
            base.MergeTo(token, keepExistingCategories);
            if (token is ISequentialTokenPlus tokenPlus)
            {
                // The merged token ends where this token ends, so the trailing tab and whitespace
                // counts, end offset and end story line are copied from this token, while the
                // start-side values stay.
                tokenPlus.TabAfterCount = TabAfterCount;
                tokenPlus.WhiteSpaceAfterCount = WhiteSpaceAfterCount;
                tokenPlus.ParagraphCharacterOffsetEnd = ParagraphCharacterOffsetEnd;
                tokenPlus.StoryLineNumberEnd = StoryLineNumberEnd;
                if (TextMatchedVersions != null && TextMatchedVersions.Count > 0)
                {
                    // Each of this token's matched versions is prefixed with the target's earlier
                    // text, so target text New and version York give NewYork; when there are no
                    // versions, the target's own versions are left as they were.
                    tokenPlus.TextMatchedVersions = TextMatchedVersions.Select(x => oldToken + x).ToList();
                    tokenPlus.WithMultipleVersion = WithMultipleVersion;
                }

            }
        }

        [IgnoreDataMember]
        public Dictionary<string, Bookmark> BookmarksFromPreviousParagraphMark { get; set; }

        /// <summary>
        /// Set together with TextMatchedVersions by MergeTo.
        /// </summary>
        [IgnoreDataMember]
        public bool WithMultipleVersion { get; set; }


        [IgnoreDataMember]
        public List<string> TextMatchedVersions { get; set; }
    }
}
