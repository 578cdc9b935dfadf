namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
	using Helpers;
	using Loggers;
	using Microsoft.Office.Interop.Word;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Text;
	using AnalysisClient.Word;
	using Common;
	using Extensions;
	using ViewModels;

	/// <summary>
	/// Service class for ensuring the ranges of affected sources of a dash item.
	/// </summary>
	public class HyphenationFixService : FixService, IGenericFixService
	{
		private readonly Document _document;

		/// <summary>
		/// Initializes a new instance of the <see cref="HyphenationFixService" /> class.
		/// </summary>
		/// <param name="document">The document in which an anyword item lives.</param>
		/// <param name="dashboard">The view model for the dash.</param>
		public HyphenationFixService(Document document, DashboardViewModelBase dashboard) : base(document, dashboard)
		{
			_document = Document;
		}

		/// <summary>
		/// Fix a single element of content specifically and select the text in word that gets fixed.
		/// </summary>
		/// <param name="item">
		/// The dash item to which the particular element of content belons.
		/// </param>
		/// <param name="sourceToFix">
		/// The value of the content itself.
		/// </param>
		/// <param name="shouldSelectFix">
		/// A value indicating whether to select the range of text that corresponds to the fix in word.
		/// </param>
		/// <returns>
		/// The <see cref="FixResult" />.
		/// </returns>
		public FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix)
		{
			// Items with no fix count as fixed so batch processing continues past them.
			if (item.FixType == FixType.None)
			{
				// Hyphenation item does not have a fix.
				return FixResult.Fixed;
			}

			if (sourceToFix?.LazyRange?.Range == null)
			{
				return FixResult.Error;
			}

			string replacementText;
			// The markup at key 0 holds the replacement text; if it is missing, Error is returned
			// so the caller can try again later.
			if (!sourceToFix.FixMarkups.TryGetValue(0, out replacementText))
			{
				// Markup not yet retrieved from markup service
				// Try fixing the range another time.
				return FixResult.Error;
			}

			try
			{
				// Ensure the ranges of paragraphs of a fix.
				EnsureRangesForParagraphsAffectedByFix(sourceToFix, item.FixType);

				// Duplicate the range to avoid undesired effects on the underlying item's range.
				var fixRange = sourceToFix.LazyRange.Range.Duplicate;

				// Modify the document.
				var wasFixed = false;
				// The edit runs with screen updating paused so the user does not see each chunk
				// being replaced.
				AnalysisClient.Word.WordUtilities.ScreenUpdating.Stop(_document, () =>
				{
					wasFixed = ReplaceText(fixRange, replacementText);
				}, true);

				// A successful replace text operation yields a fixed state.
				if (wasFixed)
				{
					if (shouldSelectFix)
					{
						fixRange?.Select();
					}

					UpdateFixState(sourceToFix, item, fixRange);
				}

				return wasFixed ? FixResult.Fixed : FixResult.Skipped;
			}
			catch (Exception e)
			{
				AddinLogger.Instance.RecordException(e);
				return FixResult.Error;
			}
		}

		private bool ReplaceText(Range fixRange, string replacement)
		{
			try
			{
				// Sort out chunks in the range properties will change.
				var fullFields = fixRange.Fields;

				// The fix range is split into chunks of matching kind and formatting. Only space,
				// hyphen or compound chunks are rewritten, which keeps the formatting of each run.
				var chunks = fixRange.Characters.Cast<Range>().ToList();
				var replacementPosition = 0;
				while (chunks.Count > 0)
				{
					var chunkRange = GetNextDocumentChunk(chunks, fullFields);
					if (chunkRange == null)
					{
						// All characters are in one range of the same kind as the hyphen.
						break;
					}

					try
					{
						if (CanReplaceRangeText(chunkRange))
						{
							// Try changing the replacement to what it have to be.
							var currentRangeReplacement = GetReplacementForChunk(chunkRange, replacement, ref replacementPosition);

							var insertingText = new StringBuilder(currentRangeReplacement);
							if (TrySetRangeText(chunkRange, insertingText.ToString()))
							{
								AdjustRangesForInsertion(chunkRange);
							}
							else
							{
								return false;
							}
						}
						else
						{
						    // Skipped chunks still move the position forward, so the replacement
						    // stays lined up with the document text.
						    replacementPosition = replacementPosition + chunkRange.Text.Length;
						}

						var end = chunkRange.End;
						var remainingRange = fixRange.Duplicate;
						try
						{
							// What follows the processed chunk is rebuilt from fixRange, because
							// setting Text changes character ranges that were taken earlier.
							remainingRange.Start = end;
							if (remainingRange.Start < remainingRange.End)
							{
								chunks = remainingRange.Characters.Cast<Range>().ToList();
							}
							else
							{
								// We're in process of replacing the range of hyphen.
								// Remaining characters in the replacement have to be inserted in the document.
								if (replacementPosition < replacement.Length)
								{
									// This block is called when the replacement (soft hyphen) has more characters than in the fixRange.
									// It means range of hyphen characters in the document is shorter than the replacement text.
									if (TryInsertTextAfter(chunkRange, replacement.Substring(replacementPosition)))
									{
										AdjustRangesForInsertion(chunkRange);
										fixRange.End = chunkRange.End;
									}
									else
									{
										return false;
									}
								}
								chunks.Clear();

								// We changed characters range by changing the chunkRange text. Need to reset it.
								if (fixRange.End < end)
								{
									fixRange.End = end;
								}
							}
						}
						finally
						{
							// Interop range objects are released right away so COM references do
							// not pile up inside the loop.
							Marshal.ReleaseComObject(remainingRange);
						}
					}
					finally
					{
						Marshal.ReleaseComObject(chunkRange);
					}
				}

				return true;
			}
			catch (Exception e)
			{
				AddinLogger.Instance.RecordException(e);
				return false;
			}
		}

		/// <summary>
		/// Gets a substring of a replacement string with respect to the replacement position.
		/// </summary>
		/// <param name="chunkRange">The range of document chunk.</param>
		/// <param name="replacement">The text to replace.</param>
		/// <param name="replacementPosition">The position in the replacement string.
		/// The method will increment this variable by the chunk length.</param>
		/// <returns>A substring of the replacement string.</returns>
		private string GetReplacementForChunk(Range chunkRange, string replacement, ref int replacementPosition)
		{
			var result = string.Empty;

			// Compounds should be replaced with the length of their text.
			// Spaces or hyphens should be replaced with respect of the positions in the replacement text.
			if (IsCompound(chunkRange.Text)
				|| (IsSpaceOrHyphen(chunkRange.Text) && replacementPosition < replacement.Length && IsSpaceOrHyphen(replacement[replacementPosition].ToString())))
			{
				// Replace an empty space, empty paragraph or a compound with itself.
				var chunkTextLength = chunkRange.Text.Length;
				// Clipped so a chunk longer than the rest of the replacement does not go past its
				// end.
				result = replacementPosition + chunkTextLength < replacement.Length
					? replacement.Substring(replacementPosition, chunkTextLength)
					: replacement.Substring(Math.Min(replacementPosition, replacement.Length));
				replacementPosition = replacementPosition + chunkTextLength;
			}
			return result;
		}

		private bool TrySetRangeText(Range range, string replacement)
		{
            try
            {
                range.Text = replacement;
                return true;
            }
            catch(Exception e)
            {
                AddinLogger.Instance.RecordException(e);
                return false;
            }
		}

		private bool TryInsertTextAfter(Range range, string insert)
		{
            try
            {
                range.InsertAfter(insert);
			return true;
            }
            catch(Exception e)
            {
                AddinLogger.Instance.RecordException(e);
                return false;
            }
		}

		/// <summary>
		/// Determines whether the next range is a completely different document structure.
		/// </summary>
		/// <param name="nextCharacter">Range to consider.</param>
		/// <param name="firstCharacter">The first character in the chunk.</param>
		/// <param name="fields">All fields in the document text fix range.</param>
		/// <returns>A value indicating whether the next range is a different document structure.</returns>
		private bool IsChunkTransition(Range nextCharacter, Range firstCharacter, Fields fields)
		{
			// Formatting is compared with the first character of the chunk, not the previous one,
			// so each chunk has one formatting throughout.
			var currentFont = firstCharacter.Font;
			var nextFont = nextCharacter.Font;

			return 
				// Compounds should not be in the same chunk as spaces.
				StringHelper.IsPrivateUseAreaCharacter(nextCharacter.Text) ||

				// They should not be in the same chunk as empty characters either.
				StringHelper.IsHyphen(nextCharacter.Text) != StringHelper.IsHyphen(firstCharacter.Text) ||

				// Empty space should not be in the same chunk as hyphen(s).
				String.IsNullOrWhiteSpace(nextCharacter.Text) != String.IsNullOrWhiteSpace(firstCharacter.Text) ||

				// Hyphens should not be in the same chunk as control characters.
				nextCharacter.IsInFieldCode(fields) ||

				// Ranges which are not included in a shadow document, but only a markup are not included.
				nextCharacter.IsWithinVisibleMarkupOnly() ||

				// If there is any change in the next character.
				nextFont.Italic != currentFont.Italic ||
				nextFont.Underline != currentFont.Underline ||
				nextFont.Bold != currentFont.Bold ||
				nextFont.Size != currentFont.Size ||
				nextFont.Name != currentFont.Name ||
				nextFont.AllCaps != currentFont.AllCaps ||
				nextFont.Color != currentFont.Color ||
				nextCharacter.HighlightColorIndex != firstCharacter.HighlightColorIndex ||
				nextFont.StrikeThrough != currentFont.StrikeThrough ||
				nextFont.Superscript != currentFont.Superscript ||
				nextFont.Subscript != currentFont.Subscript;
		}

		/// <summary>
		/// Determines whether we can replace text of the chunk range.
		/// </summary>
		/// <param name="range">The range of one document chunk.</param>
		/// <returns>True if the range can be replaced, false otherwise.</returns>
		private bool CanReplaceRangeText(Range range)
		{
			// We can replace empty space ranges or compounds.
			if ((IsSpaceOrHyphen(range.Text) ||
				IsCompound(range.Text)) &&

				// Word version can return symbols:
				// For example: when using EquationEditor.
				!Symenex.Common.StringHelper.IsPrivateUseAreaCharacter(range.Text) &&

				// Do not modify the greek alphabet.
				range.Font.Name != "Symbol")
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the text is an empty space or any kind of hyphen.
		/// </summary>
		/// <param name="text">The text to consider.</param>
		/// <returns>True if the text is one character of this kind, false otherwise.</returns>
		private bool IsSpaceOrHyphen(string text)
		{
			return
				text != null &&

				// There will be one character.
				(
					StringHelper.IsHyphen(text) ||
					String.IsNullOrWhiteSpace(text));
		}

		/// <summary>
		/// An empty string counts as a compound, because All is true for an empty sequence.
		/// </summary>
		private bool IsCompound(string text)
		{
			return
				text != null &&
				text.All(x => !IsSpaceOrHyphen(x.ToString()));
		}

		/// <summary>
		/// Gets the next chunk of the document.
		/// </summary>
		/// <param name="characters">All the characters from the fix range.</param>
		/// <param name="fields">All fields in the document text fix range.</param>
		/// <returns>Valid word range of the document chunk or null.</returns>
		private Range GetNextDocumentChunk(List<Range> characters, Fields fields)
		{
			Range currentRange = null;
			var charsIndex = 0;
			if (charsIndex < characters.Count)
			{
				// Skip unusual ranges while yielding the current range.
				Range firstCharFromCurrentRange = null;
				// Leading characters that sit in field codes or exist only in visible markup are
				// skipped. If none are left, null is returned, which ends the caller's loop.
				while (firstCharFromCurrentRange == null && charsIndex < characters.Count)
				{
					var firstChar = characters[charsIndex++];
					if (!firstChar.IsWithinVisibleMarkupOnly() &&
                        !firstChar.IsInFieldCode(fields))
					{
						firstCharFromCurrentRange = firstChar;
					}
				}

				// If any range is included yield it and try to add characters to it.
				if (firstCharFromCurrentRange != null)
				{
					currentRange = firstCharFromCurrentRange.Duplicate;

					while (charsIndex < characters.Count)
					{
						// The character that causes a transition is consumed, but the caller
						// rebuilds the list from chunkRange.End, so that character starts the next
						// chunk.
						var nextCharacter = characters[charsIndex++];

						if (IsChunkTransition(nextCharacter, firstCharFromCurrentRange, fields))
						{
							break;
						}

						currentRange.End = nextCharacter.End;
					}
				}
			}
			return currentRange;
		}
	}
}
