/*
 * Rewrites the letter case of a Word range so it matches a target string. ProcessString splits the
 * range into chunks of non-whitespace, visible, non-field-code characters with identical
 * formatting. ConformCharacters compares each chunk against the target, sharing a running target
 * position through a ref parameter. Letters must match ignoring case, and non-letters are accepted
 * without comparison; any other difference, or running out of target text, throws
 * ArgumentException. Screen updating is off for the whole pass and restored in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;

namespace Symenex.DocumentAnalysis.AddIn.UI.AutoConform
{
	internal class CapitalizationConformer : IConformer
	{
		private readonly string _conformToString;
		private const string ConformMismatchError = "Can't conform range - text mismatch";

		public CapitalizationConformer(string conformToString)
		{
			_conformToString = conformToString;
		}

		public string GetUndoLabel()
		{
			return Properties.Resources.AutoConformCapitalizationUndoLabel;
		}

		/// <summary>
		/// Nothing needs preparing; apart from the target string, no state is kept between calls.
		/// </summary>
		public void Init(Range range) { }

		public void ProcessSingleChar(Range range)
		{
			ProcessString(range);
		}

		public void ProcessString(Range range)
		{
			try
			{
				range.Document.Application.ScreenUpdating = false;
				var fields = range.Fields;
				var chars = range.Characters.Cast<Range>().ToList();
				var conformPosition = 0;
				// After each chunk the character list is rebuilt from the text that follows it,
				// because GetNextDocumentChunk always scans from the start of the list and
				// replacements may have shifted positions.
				while (chars.Count > 0)
				{
					var chunkRange = GetNextDocumentChunk(chars, fields);
					if (chunkRange == null)
					{
						// When no chunk is left, only trailing whitespace in the target may remain
						// unmatched; anything else means the document text is shorter than the
						// target.
						if (conformPosition < _conformToString.TrimEnd().Length)
						{
							throw new ArgumentException(ConformMismatchError);
						}
						else
						{
							break;
						}
					}
					else
					{
						try
						{
							var endChunkPosition = ConformCharacters(chunkRange, _conformToString, ref conformPosition);
							var remainingRange = range.Duplicate;
							try
							{
								remainingRange.Start = endChunkPosition;
								if (remainingRange.Start < remainingRange.End)
								{
									chars = remainingRange.Characters.Cast<Range>().ToList();
								}
								else
								{
									chars.Clear();
									// If the edits moved the chunk's end past the range, the range
									// is widened to cover it.
									if (range.End < endChunkPosition)
									{
										range.End = endChunkPosition;
									}
								}
							}
							finally
							{
								Marshal.ReleaseComObject(remainingRange);
							}
						}
						finally
						{
							Marshal.ReleaseComObject(chunkRange);
						}
					}
				}
			}
			finally
			{
				range.Document.Application.ScreenUpdating = true;
			}
		}

		private int ConformCharacters(Range chunkRange, string conformToString, ref int conformPosition)
		{
			Range replacementRange = null;
			var sentencewWord = chunkRange.Duplicate;
			try
			{
				// The marker sits one character past the chunk end, so Word shifts it as the text
				// before it is replaced. Subtracting the count Move actually advanced (zero at the
				// end of the document) turns its start back into the chunk's end after the edits,
				// which is the value returned.
				object collapseEnd = WdCollapseDirection.wdCollapseEnd;
				sentencewWord.Collapse(ref collapseEnd);
				object unit = WdUnits.wdCharacter;
				object n1 = 1;
				var originalStartOffset = sentencewWord.Move(ref unit, ref n1);
				unit = WdUnits.wdCharacter;
				object n = 1;
				sentencewWord.MoveEnd(ref unit, ref n);

				// Chunks never contain whitespace, so target whitespace before the chunk is
				// skipped.
				while (conformPosition < conformToString.Length &&
						char.IsWhiteSpace(conformToString[conformPosition]))
				{
					conformPosition++;
				}
				var chunkText = chunkRange.Characters;
				var replacementStarted = false;
				var replacementStringBuilder = new StringBuilder();

				foreach (Range dChar in chunkText)
				{
					if (conformPosition >= conformToString.Length)
					{
						throw new ArgumentException(ConformMismatchError);
					}

					var docChar = dChar.Text[0];
					var anyLetters = (char.IsLetter(docChar) || char.IsLetter(conformToString[conformPosition]));
					if (!anyLetters ||
						char.ToLower(docChar) == char.ToLower(conformToString[conformPosition]))
					{
						// Consecutive characters that differ only in case are gathered into one
						// range and written with a single Text assignment. For example, document
						// "who" against target "WHO" becomes one replacement, while "Who" against
						// "WHO" replaces only "ho".
						var replacementChar = _conformToString[conformPosition++];
						if (anyLetters && docChar != replacementChar)
						{
							if (replacementStarted)
							{
								replacementRange.End = dChar.End;
							}
							else
							{
								replacementStarted = true;
								replacementRange = dChar.Duplicate;
								// A character range spanning more than one position is cut down to
								// its last position before replacement.
								if (replacementRange.End - replacementRange.Start > 1)
								{
									replacementRange.Start = replacementRange.End - 1;
								}
							}
							replacementStringBuilder.Append(replacementChar);
						}
						else if (replacementStarted)
						{
							replacementRange.Text = replacementStringBuilder.ToString();
							replacementStarted = false;
							replacementStringBuilder.Clear();
							Marshal.ReleaseComObject(replacementRange);
							replacementRange = null;
						}
					}
					else
					{
						throw new ArgumentException(ConformMismatchError);
					}
				}

				if (replacementStarted)
				{
					replacementRange.Text = replacementStringBuilder.ToString();
				}

				return sentencewWord.Start - originalStartOffset;
			}
			finally
			{
				Marshal.ReleaseComObject(sentencewWord);
				if (replacementRange != null)
				{
					Marshal.ReleaseComObject(replacementRange);
				}
			}
		}

		/// <summary>
		/// Skips leading whitespace, markup-only and field-code characters, then extends from the
		/// first remaining character until IsChunkTransition reports a break. Returns null when no
		/// character qualifies.
		/// </summary>
		private Range GetNextDocumentChunk(List<Range> characters, Fields fields)
		{
			Range chunkRange = null;
			var index = 0;
			if (index < characters.Count)
			{
				Range firstCharacter = null;
				while (firstCharacter == null && index < characters.Count)
				{
					var character = characters[index++];
					if (!string.IsNullOrWhiteSpace(character.Text) &&
						!character.IsWithinVisibleMarkupOnly() && !character.IsInFieldCode(fields))
					{
						firstCharacter = character;
					}
				}
				if (firstCharacter != null)
				{
					chunkRange = firstCharacter.Duplicate;
					while (index < characters.Count)
					{
						var nextCharacter = characters[index++];
						if (IsChunkTransition(nextCharacter, firstCharacter, fields))
						{
							break;
						}
						chunkRange.End = nextCharacter.End;
					}
				}
			}
			return chunkRange;
		}

		/// <summary>
		/// A chunk ends at whitespace, field code or markup-only text, or at any font, highlight or
		/// script setting that differs from the chunk's first character.
		/// </summary>
		private static bool IsChunkTransition(Range nextCharacter, Range firstCharacter, Fields fields)
		{
			var firstFont = firstCharacter.Font;
			var nextFont = nextCharacter.Font;

			return nextCharacter.IsInFieldCode(fields) || string.IsNullOrWhiteSpace(nextCharacter.Text) || nextCharacter.IsWithinVisibleMarkupOnly()
					|| nextFont.Italic != firstFont.Italic
					|| nextFont.Underline != firstFont.Underline
					|| nextFont.Bold != firstFont.Bold
					|| nextFont.Size != firstFont.Size
					|| nextFont.Name != firstFont.Name
					|| nextFont.AllCaps != firstFont.AllCaps
					|| nextFont.Color != firstFont.Color
					|| nextCharacter.HighlightColorIndex != firstCharacter.HighlightColorIndex
					|| nextFont.StrikeThrough != firstFont.StrikeThrough
					|| nextFont.Superscript != firstFont.Superscript
					|| nextFont.Subscript != firstFont.Subscript;
		}
	}
}
