/*
 * Records per-position metadata while a WordprocessingML body is streamed with an XmlReader,
 * writing into caller-owned maps keyed by paragraph index and then by character index within that
 * paragraph. Bookmark starts wait in an open-bookmark map until their matching end. Text added in
 * the meantime is tagged with every open bookmark, and since AddBookmarkInfo reads sb.Length as
 * the first index of the new text, it must run before that text is appended. Each w:sectPr is read
 * in turn, and a section copies from the one before any header or footer it lacks. The section map
 * is then collapsed so each part points to the first section that uses it. Smaller helpers handle
 * field code spans, tracked changes, footnote and endnote anchors, list level counters and LISTNUM
 * instructions on the same kind of maps.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.XmlParser.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Symenex.XmlParser
{
	public partial class XmlParserData : IDisposable
	{
		/// <summary>
		/// Appends the follower's current top field to the caller's list.
		/// </summary>
		private static void AddField(List<Field> taFieldCodes, FieldCodesFollower fieldCodesFollower)
		{
			taFieldCodes.Add(fieldCodesFollower.TopField);
		}

		/// <summary>
		/// Returns true only when all of these hold: the value is appended at the very end of sb (i
		/// equals its length), sb is not empty and ends in a digit, and value is exactly two
		/// characters, starts with a letter and appears in PosessiveSuffixes. For example, with sb
		/// "12", i 2 and value "th", the result depends only on whether "th" is in that set.
		/// </summary>
		private static bool IsPossessiveSuffix(StringBuilder sb, string value, int i)
		{
			bool ret = false;
			int len = sb.Length;
			if (i == len && char.IsLetter(value[0]) && sb.Length > 0 && char.IsDigit(sb[sb.Length - 1]) && value.Length == 2 && (PosessiveSuffixes.Contains(value)))
			{
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// Treats a run as a hyperlink when the flag is set or when either the theme color or the
		/// run style id equals "hyperlink" ignoring case; a null value is compared as empty, so it
		/// never matches.
		/// </summary>
		private static bool GetHyperlinkState(bool boolExplicitHyperlink, string stringRStyleId, string themeColor)
		{
			return (boolExplicitHyperlink || string.Compare("hyperlink", (themeColor ?? string.Empty), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare("hyperlink", (stringRStyleId ?? string.Empty), StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <summary>
		/// Maps each character index in the half-open range [characterIndexStart,
		/// characterIndexEnd) to the note id; a start at or past the end adds nothing.
		/// </summary>
		private static void MapFootnoteEndnoteId(Dictionary<EStoryType, Dictionary<string, Dictionary<int, HashSet<int>>>> mapAnchors, EStoryType storyTypeFootnoteEndnoteReference, string footnoteEndnoteId, int paragraphIndex, int characterIndexStart, int characterIndexEnd)
		{
			for (int characterIndex = characterIndexStart; characterIndex < characterIndexEnd; characterIndex++)
			{
				MapFootnoteEndnoteId(mapAnchors, storyTypeFootnoteEndnoteReference, footnoteEndnoteId, paragraphIndex, characterIndex);
			}
		}
		/// <summary>
		/// Builds the nested levels (story type, then note id, then paragraph) on demand and adds
		/// the character index to a set, so recording the same position twice has no effect.
		/// </summary>
		private static void MapFootnoteEndnoteId(Dictionary<EStoryType, Dictionary<string, Dictionary<int, HashSet<int>>>> mapAnchors, EStoryType storyTypeFootnoteEndnoteReference, string stringEndnoteId, int paragraphIndex, int characterIndex)
		{
			if (!mapAnchors.ContainsKey(storyTypeFootnoteEndnoteReference))
			{
				mapAnchors.Add(storyTypeFootnoteEndnoteReference, new Dictionary<string, Dictionary<int, HashSet<int>>>());
			}
			if (!mapAnchors[storyTypeFootnoteEndnoteReference].ContainsKey(stringEndnoteId))
			{
				mapAnchors[storyTypeFootnoteEndnoteReference][stringEndnoteId] = new Dictionary<int, HashSet<int>>();
			}
			if (!mapAnchors[storyTypeFootnoteEndnoteReference][stringEndnoteId].ContainsKey(paragraphIndex))
			{
				mapAnchors[storyTypeFootnoteEndnoteReference][stringEndnoteId][paragraphIndex] = new HashSet<int>();
			}
			mapAnchors[storyTypeFootnoteEndnoteReference][stringEndnoteId][paragraphIndex].Add(characterIndex);
		}

		/// <summary>
		/// Closes the bookmark named by w:id and stores the open bookmarks at the position where it
		/// ends. The paragraph and character indexes are local copies, so the adjustments below
		/// never reach the caller.
		/// </summary>
		private static void ProcessBookmarkEnd(XmlReader xmlReader, Dictionary<int, string> mapParagraphsText, Dictionary<int, Dictionary<int, Dictionary<string, Bookmark>>> mapBookmarks, int intParagraphCount, int paragraphsCharacterIndex, Dictionary<string, Bookmark> bookmarkMap, bool inParagraph, bool inTable)
		{
			string stringId = xmlReader.GetAttribute("w:id");
			if (string.IsNullOrEmpty(stringId))
			{
				throw new Exception(Resources.CORRUPTED_DOCUMENT_NEEDS_RESAVE);
			}
			Bookmark b = null;
			// An end whose id has no open start is ignored.
			if (!bookmarkMap.TryGetValue(stringId, out b)) return;
			// Inside a table, an end that falls at the start of a later paragraph, or outside any
			// paragraph, is moved back to a paragraph that has text.
			if (inTable && b.ParagraphIndexStart != intParagraphCount && intParagraphCount > 0)
			{
				if (!inParagraph || paragraphsCharacterIndex == 0)
				{
					// Steps back one paragraph at a time and points at the last character before
					// that paragraph's final character. It stops at the first paragraph where that
					// index is above zero, at paragraph 0, or once it passes below the bookmark's
					// start paragraph.
					while (intParagraphCount > 0 && b.ParagraphIndexStart <= intParagraphCount)
					{
						intParagraphCount--;
						paragraphsCharacterIndex = mapParagraphsText[intParagraphCount].Length - 1;
						if (paragraphsCharacterIndex > 0) break;
					}
				}
			}
			// The end is reported after the last bookmarked character, so it is moved back by one
			// unless the bookmark is empty. For example, a start at paragraph 3, character 2 with
			// an end at paragraph 3, character 7 is stored at character 6, while an end at
			// paragraph 3, character 2 stays at 2.
			if (paragraphsCharacterIndex > 0)
			{
				if (b.CharacterIndex != paragraphsCharacterIndex || b.ParagraphIndexStart != intParagraphCount)
				{
					paragraphsCharacterIndex--;
				}
			}
			CreateMapsBookmarksSlot(mapBookmarks, intParagraphCount, paragraphsCharacterIndex);
			// Every bookmark still open is recorded at this end position, not just the one
			// closing, and entries already present for a key are kept.
			foreach (var kvp in bookmarkMap)
			{
				int bookmarkStartParagraphIndex = kvp.Value.ParagraphIndexStart;
				// When the end lands on character 0 and an open bookmark began in another
				// paragraph whose text is a single character, that bookmark is stored at character
				// 0 of its start paragraph instead.
				if (paragraphsCharacterIndex == 0 && bookmarkStartParagraphIndex != intParagraphCount && mapParagraphsText.ContainsKey(bookmarkStartParagraphIndex) && (mapParagraphsText[bookmarkStartParagraphIndex].Length == 1))
				{
					if (mapParagraphsText[bookmarkStartParagraphIndex].Length == 1)
					{
						CreateMapsBookmarksSlot(mapBookmarks, bookmarkStartParagraphIndex, 0);
					}
					if (!mapBookmarks[bookmarkStartParagraphIndex][0].ContainsKey(kvp.Key))
					{
						mapBookmarks[bookmarkStartParagraphIndex][0][kvp.Key] = kvp.Value;
					}
				}
				else if (!mapBookmarks[intParagraphCount][paragraphsCharacterIndex].ContainsKey(kvp.Key))
				{
					mapBookmarks[intParagraphCount][paragraphsCharacterIndex][kvp.Key] = kvp.Value;
				}
			}
			// Removing the bookmark only after the loop keeps it in the entries written above.
			bookmarkMap.Remove(stringId);
		}
		/// <summary>
		/// Opens a bookmark at the given position. A missing id is treated as a corrupted document,
		/// a missing name becomes empty, and a later start with the same id replaces the open
		/// entry.
		/// </summary>
		private static void ProcessBookmarkStart(XmlReader xmlReader, int paragraphIndex, int characterIndex, Dictionary<string, Bookmark> bookmarkMap, IBookmarksHelper bookmarksHelper)
		{
			string bookmarkId = xmlReader.GetAttribute("w:id");
			if (string.IsNullOrEmpty(bookmarkId))
			{
				throw new Exception(Resources.CORRUPTED_DOCUMENT_NEEDS_RESAVE);
			}
			string rawName = xmlReader.GetAttribute("w:name");
			string name = rawName ?? string.Empty;
			Bookmark b = new Bookmark()
			{
				Id = bookmarkId,
				Name = bookmarksHelper.Decrypt(name),
				ParagraphIndexStart = paragraphIndex,
				CharacterIndex = characterIndex
			};
			// The raw name is kept only when the helper's output differs from it, and in that case
			// the bookmark is flagged as decrypted.
			if (string.Compare(name, b.Name, StringComparison.InvariantCulture) != 0)
			{
				b.Decrypted = true;
				b.RawName = rawName;
			}
			bookmarkMap[b.Id] = b;
		}

		/// <summary>
		/// Maps each header or footer part path to the lowest section index that uses it, together
		/// with the story type it has there.
		/// </summary>
		private static void UpdateMapDocumentSection(Dictionary<string, Tuple<int, EStoryType>> mapDocumentSection, Dictionary<int, Dictionary<EStoryType, string>> tmpMapSectionIndexStoryTypes)
		{
			// The sections are walked in index order; a section without headers or footers has
			// no entry, so the indexes may have gaps.
			List<int> rawSectionIndexes = tmpMapSectionIndexStoryTypes.Keys.ToList();
			rawSectionIndexes.Sort();
			foreach (int sectionIndex in rawSectionIndexes)
			{
				Dictionary<EStoryType, string> fileByStoryType;
				if (!tmpMapSectionIndexStoryTypes.TryGetValue(sectionIndex, out fileByStoryType)) continue;
				foreach (KeyValuePair<EStoryType, string> kvp in fileByStoryType)
				{
					string docVPath = kvp.Value;
					EStoryType storyType = kvp.Key;
					Tuple<int, EStoryType> t;
					// Sections are visited in ascending order, so an existing entry always comes
					// from an earlier section and is not overwritten.
					if (!mapDocumentSection.TryGetValue(docVPath, out t))
					{
						mapDocumentSection[docVPath] = new Tuple<int, EStoryType>(sectionIndex, storyType);
					}
				}
			}
		}

		/// <summary>
		/// Reads one w:sectPr element and records its header and footer parts under sectionIndex,
		/// then advances sectionIndex. An empty or non-element node returns at once, leaving
		/// sectionIndex unchanged.
		/// </summary>
		private static bool Process_sectPr(XmlReader xmlReader, bool boolBreak, Dictionary<int, Dictionary<EStoryType, string>> tmpMapSectionIndexStoryTypes, Dictionary<string, string> mapHeaderFooterDocument, ref int sectionIndex)
		{
			// Once the element is read the result is false; the incoming boolBreak is returned
			// only on this early exit.
			if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement) return boolBreak;
			bool boolTitlePage = false;
			bool boolEvenOdd = false;
			string stringType = string.Empty;
			string stringRId = string.Empty;
			string stringVPath = string.Empty;

			boolBreak = false;
			while (xmlReader.Read())
			{
				boolBreak = false;
				EStoryType storyType = EStoryType.Unknown;
				switch (xmlReader.Name)
				{
					case "w:sectPr":
						break;
					case "w:headerReference":
						{
							if (xmlReader.NodeType != XmlNodeType.Element) break;
							stringType = xmlReader.GetAttribute("w:type");
							stringRId = xmlReader.GetAttribute("r:id");
							// A relationship id that is not in the map leaves stringVPath null, so
							// the reference is skipped further down.
							mapHeaderFooterDocument.TryGetValue(stringRId, out stringVPath);
							storyType = EStoryType.Unknown;
							switch (stringType)
							{
								case "first": storyType = EStoryType.HeaderFirstPage; break;
								case "even": storyType = EStoryType.HeaderEven; break;
								case "default": storyType = EStoryType.HeaderPrimary; break;
							}
							break;
						}
					case "w:footerReference":
						{
							if (xmlReader.NodeType != XmlNodeType.Element) break;
							stringType = xmlReader.GetAttribute("w:type");
							stringRId = xmlReader.GetAttribute("r:id");
							mapHeaderFooterDocument.TryGetValue(stringRId, out stringVPath);
							storyType = EStoryType.Unknown;
							switch (stringType)
							{
								case "first": storyType = EStoryType.FooterFirstPage; break;
								case "even": storyType = EStoryType.FooterEven; break;
								case "default": storyType = EStoryType.FooterPrimary; break;
							}
							break;
						}
					case "w:titlePg":
						{
							if (xmlReader.NodeType != XmlNodeType.Element) break;
							boolTitlePage = true;
							break;
						}
					case "w:evenAndOddHeaders":
						{
							if (xmlReader.NodeType == XmlNodeType.Element)
							{
								boolEvenOdd = true;
							}
							break;
						}
				}
				// The first closing w:sectPr ends the section, and at that point the missing parts
				// are inherited.
				if (xmlReader.Name == "w:sectPr" && xmlReader.NodeType == XmlNodeType.EndElement)
				{
					// Section 0 has nothing to inherit from. For later sections, first-page parts
					// are copied from the previous section only with w:titlePg, even parts only
					// with w:evenAndOddHeaders, and default parts always.
					if (sectionIndex > 0)
					{
						Dictionary<EStoryType, string> mapFileNameByStoryType;
						if (!tmpMapSectionIndexStoryTypes.TryGetValue(sectionIndex, out mapFileNameByStoryType))
						{
							// No reference in this section was recorded, so each allowed type is
							// copied from the previous section if that section has it. Inherited
							// entries are themselves inherited by the next section, so a part can
							// carry forward through several sections.
							if (boolTitlePage)
							{
								AddEntryToMapSectionIndexStoryTypesIfPreviousExists(EStoryType.HeaderFirstPage, tmpMapSectionIndexStoryTypes, sectionIndex, sectionIndex - 1, EStoryType.Unknown);
								AddEntryToMapSectionIndexStoryTypesIfPreviousExists(EStoryType.FooterFirstPage, tmpMapSectionIndexStoryTypes, sectionIndex, sectionIndex - 1, EStoryType.Unknown);
							}
							if (boolEvenOdd)
							{
								AddEntryToMapSectionIndexStoryTypesIfPreviousExists(EStoryType.HeaderEven, tmpMapSectionIndexStoryTypes, sectionIndex, sectionIndex - 1, EStoryType.Unknown);
								AddEntryToMapSectionIndexStoryTypesIfPreviousExists(EStoryType.FooterEven, tmpMapSectionIndexStoryTypes, sectionIndex, sectionIndex - 1, EStoryType.Unknown);
							}
							// The previous default part is also inherited as this section's
							// default header or footer.
							AddEntryToMapSectionIndexStoryTypesIfPreviousExists(EStoryType.HeaderPrimary, tmpMapSectionIndexStoryTypes, sectionIndex, sectionIndex - 1, EStoryType.Unknown);
							AddEntryToMapSectionIndexStoryTypesIfPreviousExists(EStoryType.FooterPrimary, tmpMapSectionIndexStoryTypes, sectionIndex, sectionIndex - 1, EStoryType.Unknown);
						}
						else
						{
							// Only the types this section did not declare are copied. For example,
							// if section 0 has default header A and section 1 declares only a
							// first-page header B with w:titlePg, section 1 keeps B and gets A as
							// its default header.
							if (boolTitlePage)
							{
								AddPreviousEntryToMapSectionIndexStoryTypesIfIsNoSectionValue(mapFileNameByStoryType, EStoryType.HeaderFirstPage, tmpMapSectionIndexStoryTypes, sectionIndex, EStoryType.Unknown);
								AddPreviousEntryToMapSectionIndexStoryTypesIfIsNoSectionValue(mapFileNameByStoryType, EStoryType.FooterFirstPage, tmpMapSectionIndexStoryTypes, sectionIndex, EStoryType.Unknown);
							}
							if (boolEvenOdd)
							{
								AddPreviousEntryToMapSectionIndexStoryTypesIfIsNoSectionValue(mapFileNameByStoryType, EStoryType.HeaderEven, tmpMapSectionIndexStoryTypes, sectionIndex, EStoryType.Unknown);
								AddPreviousEntryToMapSectionIndexStoryTypesIfIsNoSectionValue(mapFileNameByStoryType, EStoryType.FooterEven, tmpMapSectionIndexStoryTypes, sectionIndex, EStoryType.Unknown);
							}
							// A default header or footer missing from the section is inherited too.
							AddPreviousEntryToMapSectionIndexStoryTypesIfIsNoSectionValue(mapFileNameByStoryType, EStoryType.HeaderPrimary, tmpMapSectionIndexStoryTypes, sectionIndex, EStoryType.Unknown);
							AddPreviousEntryToMapSectionIndexStoryTypesIfIsNoSectionValue(mapFileNameByStoryType, EStoryType.FooterPrimary, tmpMapSectionIndexStoryTypes, sectionIndex, EStoryType.Unknown);
						}
					}
					// The counter advances once per completed section, and it is shared with the
					// caller by ref.
					sectionIndex++;
					boolBreak = true;
				}
				else
				{
					// storyType is reset on each read, so only the iteration that reads a
					// reference element records it, and reference types other than first, even and
					// default stay Unknown and are dropped.
					switch (storyType)
					{
						case EStoryType.HeaderFirstPage:
						case EStoryType.HeaderEven:
						case EStoryType.HeaderPrimary:
						case EStoryType.FooterFirstPage:
						case EStoryType.FooterEven:
						case EStoryType.FooterPrimary:
							{
								if (storyType != EStoryType.Unknown && !string.IsNullOrEmpty(stringVPath))
								{
									AddEntryToMapSectionIndexStoryTypes(tmpMapSectionIndexStoryTypes, sectionIndex, storyType, stringVPath);
								}

								break;
							}
					}
				}

				if (boolBreak)
				{
					boolBreak = false;
					break;
				}
			}
			return boolBreak;
		}
		/// <summary>
		/// Copies the previous section's part for a type only when the given section map lacks it;
		/// the alternate type is tested only when the main type is Unknown.
		/// </summary>
		private static void AddPreviousEntryToMapSectionIndexStoryTypesIfIsNoSectionValue(Dictionary<EStoryType, string> fileByStoryType, EStoryType headerFooterStoryType, Dictionary<int, Dictionary<EStoryType, string>> tmpMapSectionIndexStoryTypes, int sectionIndex, EStoryType headerFooterStoryTypeAlternate = EStoryType.Unknown)
		{
			EStoryType storyTypeToTest = (headerFooterStoryType == EStoryType.Unknown ? headerFooterStoryTypeAlternate : headerFooterStoryType);
			if (!fileByStoryType.ContainsKey(storyTypeToTest))
			{
				int prevSectionIndex = sectionIndex - 1;
				AddEntryToMapSectionIndexStoryTypesIfPreviousExists(headerFooterStoryType, tmpMapSectionIndexStoryTypes, sectionIndex, prevSectionIndex, EStoryType.Unknown);
			}
		}
		/// <summary>
		/// Does nothing when the previous section or its entry for the type is missing. Otherwise
		/// it stores that path under the current section, using the alternate type as the key when
		/// one is given.
		/// </summary>
		private static void AddEntryToMapSectionIndexStoryTypesIfPreviousExists(EStoryType headerFooterStoryType, Dictionary<int, Dictionary<EStoryType, string>> tmpMapSectionIndexStoryTypes, int sectionIndex, int previousSectionIndex, EStoryType headerFooterStoryTypeAlternate = EStoryType.Unknown)
		{
			string prevVPath;
			Dictionary<EStoryType, string> fileByStoryType;
			if (tmpMapSectionIndexStoryTypes.TryGetValue(previousSectionIndex, out fileByStoryType) && fileByStoryType.TryGetValue(headerFooterStoryType, out prevVPath))
			{
				AddEntryToMapSectionIndexStoryTypes(tmpMapSectionIndexStoryTypes, sectionIndex, (headerFooterStoryTypeAlternate == EStoryType.Unknown ? headerFooterStoryType : headerFooterStoryTypeAlternate), prevVPath);
			}
		}
		/// <summary>
		/// Creates the section's entry on demand and sets the path for the type, so a second
		/// reference of the same type in one section replaces the first.
		/// </summary>
		private static void AddEntryToMapSectionIndexStoryTypes(Dictionary<int, Dictionary<EStoryType, string>> tmpMapSectionIndexStoryTypes, int sectionIndex, EStoryType headerFooterStoryType, string fileName)
		{
			Dictionary<EStoryType, string> fileByStoryType;
			if (!tmpMapSectionIndexStoryTypes.TryGetValue(sectionIndex, out fileByStoryType))
			{
				tmpMapSectionIndexStoryTypes[sectionIndex] = new Dictionary<EStoryType, string>();
				fileByStoryType = tmpMapSectionIndexStoryTypes[sectionIndex];
			}
			fileByStoryType[headerFooterStoryType] = fileName;
		}

		/// <summary>
		/// Ensures empty nested dictionaries exist for the paragraph and character position, and
		/// leaves existing ones untouched.
		/// </summary>
		private static void CreateMapsBookmarksSlot(Dictionary<int, Dictionary<int, Dictionary<string, Bookmark>>> mapBookmarks, int intParagraphCount, int paragraphsCharacterIndex)
		{
			if (!mapBookmarks.ContainsKey(intParagraphCount))
			{
				mapBookmarks[intParagraphCount] = new Dictionary<int, Dictionary<string, Bookmark>>();
			}
			if (!mapBookmarks[intParagraphCount].ContainsKey(paragraphsCharacterIndex))
			{
				mapBookmarks[intParagraphCount][paragraphsCharacterIndex] = new Dictionary<string, Bookmark>();
			}
		}

		/// <summary>
		/// Marks every counter below the element's level as reset (-1) for its adjusted list key.
		/// Levels are keyed by their number as a string.
		/// </summary>
		private static void ResetNumIdsLevelCounters(Dictionary<string, Dictionary<string, int>> listCounters, NumberingElement numberingElement)
		{
			string numId = GetAbstractNumIdAdjusted(numberingElement);
			Dictionary<string, int> levelListCounters;
			if (listCounters.TryGetValue(numId, out levelListCounters))
			{
				// Stops at the first deeper level that has no counter. For example, with Ilvl 1
				// and counters for "2", "3" and "5", levels 2 and 3 are reset and 5 is left alone
				// because "4" is missing.
				for (int i = numberingElement.Ilvl + 1; i < 10; i++)
				{
					int deeperListCounter;
					if (!levelListCounters.TryGetValue(i.ToString(), out deeperListCounter)) break;
					levelListCounters[i.ToString()] = -1;
				}
			}
		}

		/// <summary>
		/// Tags the reader's current node value as the text about to be appended.
		/// </summary>
		private static void AddBookmarkInfo(XmlReader xmlReader, Dictionary<int, Dictionary<int, Dictionary<string, Bookmark>>> mapBookmarks, Dictionary<string, Bookmark> bookmarkMap, int intParagraphCount, StringBuilder sb)
		{
			AddBookmarkInfo(xmlReader.Value, mapBookmarks, bookmarkMap, intParagraphCount, sb);
		}
		/// <summary>
		/// Tags each position the new text will take with the open bookmarks. With sb.Length 4 and
		/// text "abc", these are positions 4, 5 and 6.
		/// </summary>
		private static void AddBookmarkInfo(string addedText, Dictionary<int, Dictionary<int, Dictionary<string, Bookmark>>> mapBookmarks, Dictionary<string, Bookmark> bookmarkMap, int intParagraphCount, StringBuilder sb)
		{
			if (bookmarkMap.Count > 0)
			{
				// A snapshot of the open bookmarks, keyed by id, so bookmarks closed later do not
				// disappear from these positions.
				Dictionary<string, Bookmark> clonedBookmarkMap = new Dictionary<string, Bookmark>();
				foreach (var item in bookmarkMap.Values)
				{
					if (item != null)
					{
						clonedBookmarkMap[item.Id] = item;
					}
				}
				if (!mapBookmarks.ContainsKey(intParagraphCount))
				{
					mapBookmarks.Add(intParagraphCount, new Dictionary<int, Dictionary<string, Bookmark>>());
				}
				// The bound is sb.Length plus the text length, so sb must not have grown yet when
				// this runs.
				for (int i = sb.Length; i < sb.Length + addedText.Length; i++)
				{
					if (!mapBookmarks[intParagraphCount].ContainsKey(i))
					{
						// Every new position from one call shares this one snapshot instance, so
						// merging later into any of them changes all of them.
						mapBookmarks[intParagraphCount][i] = clonedBookmarkMap;
					}
					else
					{
						// A position that already has bookmarks gets the open ones merged in, with
						// an open bookmark replacing any entry of the same key.
						Dictionary<string, Bookmark> tmpBoomarkMap = mapBookmarks[intParagraphCount][i];
						foreach (var kvp in bookmarkMap)
						{
							tmpBoomarkMap[kvp.Key] = kvp.Value;
						}
					}
				}
			}
		}
		/// <summary>
		/// Links each character in the half-open range [start, end) of the paragraph to the same
		/// field set instance. A position that already has a set keeps it.
		/// </summary>
		private static void MarkFieldCodeText(Dictionary<int, Dictionary<int, HashSet<FieldInfo>>> mapFieldCodeText, HashSet<FieldInfo> fieldCodes, int intParagraphCount, int start, int end)
		{
			if (!mapFieldCodeText.ContainsKey(intParagraphCount))
			{
				mapFieldCodeText.Add(intParagraphCount, new Dictionary<int, HashSet<FieldInfo>>());
			}
			for (int characterIndex = start; characterIndex < end; characterIndex++)
			{
				if (!mapFieldCodeText[intParagraphCount].ContainsKey(characterIndex))
				{
					mapFieldCodeText[intParagraphCount].Add(characterIndex, fieldCodes);
				}
			}
		}

		/// <summary>
		/// Returns whether the follower is in a tracked change and, if so, records the change kind
		/// at the current end of sb. Because Add throws on a duplicate key, this may run only once
		/// per character position in a paragraph.
		/// </summary>
		private static bool MarkTrackChanges(Dictionary<int, Dictionary<int, ETrackChanges>> mapTrackChanges, TrackChangesFollower trackChangesFollower, int intParagraphCount, StringBuilder sb)
		{
			bool ret = trackChangesFollower.Attributes != null && trackChangesFollower.Attributes.TrackChange != ETrackChanges.None;
			if (ret)
			{
				if (!mapTrackChanges.ContainsKey(intParagraphCount))
				{
					mapTrackChanges.Add(intParagraphCount, new Dictionary<int, ETrackChanges>());
				}
				mapTrackChanges[intParagraphCount].Add(sb.Length, trackChangesFollower.GetETrackChangeBasedOnStack());
			}
			return ret;
		}

		/// <summary>
		/// Adds the character index to the paragraph's set, creating the set on first use;
		/// duplicates are ignored.
		/// </summary>
		private static void AddElement(Dictionary<int, HashSet<int>> map, int intParagraphCount, int intParagraphCharacterIndex)
		{
			if (!map.ContainsKey(intParagraphCount))
			{
				map.Add(intParagraphCount, new HashSet<int>());
			}
			map[intParagraphCount].Add(intParagraphCharacterIndex);
		}

		/// <summary>
		/// Ignore Node
		/// </summary>
		private static void IgnoreNode(XmlReader xmlReader)
		{
			// For a non-empty element, reads forward to its matching end tag and leaves the reader
			// on it. Nested elements of the same name are counted so that an inner close does not
			// end the skip. Empty elements and other node types are left where they are.
			string str = xmlReader.Name;
			if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
			{
				int intDepth = 1;
				while (xmlReader.Read())
				{
					bool boolBreak = false;
					if (xmlReader.Name == str)
					{
						if (xmlReader.NodeType == XmlNodeType.EndElement)
						{
							intDepth--;
							if (intDepth == 0)
							{
								boolBreak = true;
							}
						}
						else if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
						{
							intDepth++;
						}
					}
					if (boolBreak)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// DecodeListNumDefinition
		/// 
		/// IE: Dynamic Numbering fields are implemented as LISTNUM.
		/// "LISTNUM" { [ List Name ] | "NumberDefault" | "OutlineDefault" } [ \l <level> ] 
		/// [ \s <startAtValue> ]
		/// Values are treated as case insensitive 
		/// Parameter
		/// Arguments
		/// Definition
		/// [List Name] | "NumberDefault" | "OutlineDefault"
		/// Specifies the List for which the LISTNUM field will generate its value.
		/// \l <level>
		/// Specifies that numbering then will occur at the desired outline“level.”
		/// \s <startAtValue>
		/// Specifies that the numbering value from which numbering should start.
		/// There are seven levels available, numbered zero (0) through six (6). Level zero (0) is the default unless the \l switch is used.
		/// </summary>
		public static NumberingElement DecodeListNumDefinition(string stringListNum)
		{
			// Fills a new reference-list element from the instruction text and returns it.
			NumberingElement referenceElement = new NumberingElement(ENumberingObjectType.ReferenceList, -1);
			DecodeListNumDefinition(referenceElement, stringListNum);
			return referenceElement;
		}
		/// <summary>
		/// Parses the switches of a LISTNUM instruction into the element's list name, level and
		/// start value.
		/// </summary>
		private static void DecodeListNumDefinition(NumberingElement numberingElement, string stringListNum)
		{
			// The first seven characters after trimming are removed by length rather than matched,
			// so the text must begin with the field keyword. Parts are then split at each
			// backslash.
			stringListNum = stringListNum.Trim().Remove(0, "Listnum".Length);
			// split at backslash which is the separator for all parameters
			string[] stringParts = stringListNum.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			// which parameters does it have?
			for (int i = 0; i < stringParts.Length; i++)
			{
				string stringPart = stringParts[i].Trim();
				if (stringPart.Length == 0)
				{
					continue;
				}
				if (stringPart[0] == Characters.QuoteDblOpen && stringPart[stringPart.Length - 1] == Characters.QuoteDblClose)
				{
					// list name written encapsuled with " "
					numberingElement.ListNumListName = stringPart.Replace('"', ' ').Trim();
				}
				else
				{
					// separate between names
					string[] stringSubParts = stringParts[i].Replace('"', ' ').Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					// check list values of each name
					for (int j = 0; j < stringSubParts.Length; j++)
					{
						string stringSubPart = stringSubParts[j].Trim();
						// A token starting with "l" in either case is a level switch. This applies
						// when another token follows it, or when it is the last token and has
						// exactly two characters, as in "l5".
						if ((stringSubPart.StartsWith("l", StringComparison.OrdinalIgnoreCase) && j < (stringSubParts.Length - 1)) ||
						   (stringSubPart.StartsWith("l", StringComparison.OrdinalIgnoreCase) && j == (stringSubParts.Length - 1) && stringSubPart.Length == 2))
						{
							// the next key value pair is "index" - number
							string stringSubPartNextValue = string.Empty;
							// A two-character token carries its value itself, and any longer or
							// shorter one takes the next token as its value.
							if (stringSubPart.Length == 2)
							{
								// the value of the key "index" is attached (does have no whitespace between the value an the key "index"): l5
								stringSubPartNextValue = (stringSubPart.Substring(1));
							}
							else
							{
								// the value of the key "index" stands in the next element of the array: l 5
								// the next element belongs to this key value pair - therefore count several element as one element
								stringSubPartNextValue = stringSubParts[j + 1].Trim();
							}
							int index = 0;
							// Levels in the field are 1-based and are stored 0-based, and a value
							// that does not parse or is below 1 gives "0". For example, "\l 3"
							// splits into "l" and "3" and stores "2".
							if (int.TryParse(stringSubPartNextValue, out index) && index > 0)
							{
								index--;
								j++;
							}
							numberingElement.ListNumLevel = index.ToString();
						}
						else if (stringSubPart.StartsWith("s") && j < (stringSubParts.Length - 1))
						{
							// the next key value pair is "start at" - number
							string stringSubPartNextValue = stringSubParts[j + 1].Trim();
							// Same pattern for the start value, except that "s" is matched
							// case-sensitively. For example, "\s 5" stores "5", and a value that
							// is not positive stores "0".
							int startAt = 0;
							if (int.TryParse(stringSubPartNextValue, out startAt) && startAt > 0)
							{
								// valid result
								// the next element belongs to this key value pair - therefore count several element as one element
								j++;
							}
							// When the next token parsed, it was consumed above; otherwise it is
							// examined again as its own token.
							numberingElement.ListNumStartAt = startAt.ToString();
						}
						else if (!stringSubPart.StartsWith("*") && !stringSubPart.StartsWith("MERGEFORMAT"))
						{
							// just a name
							numberingElement.ListNumListName = stringSubPart;
						}
					}
				}
			}
		}
        /// <summary>
        /// DecodeReferenceDefinition
        /// REF Field [REF Bookmark_name [Switches]]
        /// </summary>
        private static void DecodeReferenceDefinition(NumberingElement referenceElement, string stringRef)
        {
            // Parsing is delegated to the string overload, and its switch and bookmark name are
            // copied onto the element.
            DecodeReferenceDefinitionResult result = DecodeReferenceDefinition(stringRef);
            referenceElement.RefSwitch = result.RefSwitch;
            referenceElement.RefBookmark = result.RefBookmark;
        }
    }
}
