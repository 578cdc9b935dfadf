/*
 * Scans a token linked list once, line by line, and collects editing mistakes as TokenResult
 * entries. It looks for unbalanced quotes and brackets, common typos and invalid spellings,
 * flagged words, doubled words and punctuation, digits after a tight period, digits that disagree
 * with a neighbouring written number, and lines that lack closing punctuation. GetResults drives
 * the scan. It hands every EditingMistakeChecker the shared result list, feeds candidate tokens to
 * the checkers, and at each change of line number calls CheckAtEndOfASentenceOrDocument. That call
 * notifies the checkers and then walks back past footnote markers to decide whether end
 * punctuation is missing. The checkers need PrepareToCheck before any Check, and
 * SuppressConsecutiveClosingErrors only after the last end-of-line call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Symenex.Common;
using System.Linq;
using System.Text;

namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Checks for things like mismatched quotes, parenthesis, brackets, as well as some words and a document base on rules
	/// </summary>
	public class EditingMistakes
	{
		/// <summary>
		/// When null, every token is eligible for the open/close checks; otherwise a token carrying
		/// any of these categories is never passed to a checker.
		/// </summary>
		private readonly HashSet<string> _doNotCheckOpenCloseForTheseCategories;
		/// <summary>
		/// Lazily built cache behind NumberDiscrepancyStopWords; stays null until the property is
		/// first read.
		/// </summary>
		private HashSet<string> _numberDiscrepancyStopWords;

		/// <summary>
		/// Built on first read from the shared stop-word list: the pluralized forms (created with a
		/// case-insensitive comparer) plus the original words. CouldMathTokenBeMismatchNumber
		/// suppresses a number-mismatch report when any token in the sentence is in this set.
		/// </summary>
		public HashSet<string> NumberDiscrepancyStopWords
		{
			get
			{
				if (_numberDiscrepancyStopWords == null)
				{
					_numberDiscrepancyStopWords = StringPluralization.Pluralize(MicroDictionaries.Shared.EditingMistakesNumberDiscrepancyStopWords, StringComparer.OrdinalIgnoreCase);
					foreach (var s in MicroDictionaries.Shared.EditingMistakesNumberDiscrepancyStopWords)
					{
						_numberDiscrepancyStopWords.Add(s);
					}
				}
				return _numberDiscrepancyStopWords;
			}
		}
		/// <summary>
		/// Optional delegate handed to every checker that GetClassicListOfEditingMistakes builds;
		/// it may be null.
		/// </summary>
		private readonly IsMatchingStory _isMatchingStory;
		/// <summary>
		/// Closing marks that end punctuation may legitimately sit before, as in `done.)`.
		/// CheckAtEndOfASentenceOrDocument steps back one token past such a mark before looking for
		/// the punctuation.
		/// </summary>
		public HashSet<string> EndOfParagraphPunctuationMayBeBeforeThis = new HashSet<string>{")", "}", "]", "\"", "'", "\u201C", "\u201D", "\u2018", "\u2019"};
		/// <summary>
		/// Marks counted by ShouldHavePunctuationAtEndOfSentence to decide whether a line holds
		/// more than one sentence; periods are further filtered by ShouldCountPeriod.
		/// </summary>
		public HashSet<string> LineContainsMoreThanOneSentenceIfItContainsThisPunctuation = new HashSet<string>{".", "?", "!"};
		/// <summary>
		/// Tokens with these categories are excluded from that sentence-punctuation count.
		/// </summary>
		public HashSet<string> LineContainsMoreThanOneSentenceDisregardTheseCategories = new HashSet<string>{"NameInitial", "Numbering", "ReferenceTyped", "NumberingTyped"};
		/// <summary>
		/// Repeats of these words are never reported, so "had had", "that that" and runs of single
		/// letters B through Z pass; matching ignores case.
		/// </summary>
		private static readonly HashSet<string> PermittedRepeatedWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {"that", "had", "B", "C", "D", "E", "F", "G", "H", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};
		/// <summary>
		/// A written number preceded by "in" and made of one of these words, as in "in millions (",
		/// is a description rather than a number to compare.
		/// </summary>
		private static readonly HashSet<string> InUnits = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {"trillion", "trillions", "billion", "billions", "million", "millions", "thousand", "thousands", "hundred", "hundreds"};
		/// <summary>
		/// Tokens that count as a proper end to a line.
		/// </summary>
		private static readonly HashSet<string> EndOfLinePunctuation = new HashSet<string>() {".", "!", "?", ":"};
		/// <summary>
		/// Categories treated as footnote markers by ReverseSkipWeakFootNotes, both bare and inside
		/// parentheses such as (12).
		/// </summary>
		private static readonly HashSet<string> FootnoteCategories = new HashSet<string>() {"MathNumber", "Numbering", "ReferenceTyped", "RomanNumeral", "FootnoteEndnote"};
		private static readonly HashSet<string> StandaloneSentenceStartsWith = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {"o", "Table", "Figure"};

		/// <summary>
		/// Maps a typo to its replacement; entries with an empty replacement are ignored.
		/// </summary>
		public Dictionary<string, string> CommonTypos = MicroDictionaries.Shared.EditingMistakesCommonTypos;
		/// <summary>
		/// Maps a spelling to a list of correct words, which are joined with spaces into the
		/// suggestion.
		/// </summary>
		public Dictionary<string, List<string>> SpellingInvalid = MicroDictionaries.Shared.SpellingInvalid;
		/// <summary>
		/// The value selects the handling: 0 gives an Error, any other value a Warning, and 1 is
		/// skipped when the token is Capitalized.
		/// </summary>
		public Dictionary<string, long> Inappropriate = MicroDictionaries.Shared.Inappropriate;
		/// <summary>
		/// Single-character entries match as a suffix of the last token, longer entries match the
		/// whole token ignoring case; a match suppresses the missing-punctuation warning.
		/// </summary>
		public HashSet<string> DoNotAlertIfParagraphEndsWithThis = MicroDictionaries.Shared.EndingParagraph;
		/// <summary>
		/// Holds "word next" pairs, joined by one space, whose doubled first word is not reported.
		/// </summary>
		public HashSet<string> EditingMistakesDuplicateStopWords = MicroDictionaries.Shared.EditingMistakesDuplicateStopWords;
		/// <summary>
		/// With 1, a single counted mark between the line's first and last token is enough to treat
		/// the line as needing end punctuation.
		/// </summary>
		public int LineMustContainAtLeastThisManyPunctuationToBeMoreThanOneSentence = 1;
		/// <summary>
		/// Tokens whose doubling is checked as punctuation; only a tight repeat (no whitespace
		/// before the second one) is reported.
		/// </summary>
		public HashSet<string> DuplicatesToCheckFor = new HashSet<string>{".", ",", "\u2018", "\u2019", "'"};
		/// <summary>
		/// Finds written numbers and converts them for CheckForMismatchedNumbers; its Group names
		/// the mismatch results.
		/// </summary>
		private readonly TokenCardinalNumberCategorizer _categorizer = new TokenCardinalNumberCategorizer();

		/// <summary>
		/// Forwarded unchanged to every checker.
		/// </summary>
		public delegate bool IsMatchingStory(IToken first, IToken second);

		public const string GroupDuplicate = "EditingMistakesDuplicate";
		public const string GroupMissing = "EditingMistakesMissing";
		public const string GroupInconsistentPunctuation = "EditingMistakesInconsistent";
		public const string GroupTypo = "EditingMistakesTypo";
		public const string GroupInappropriate = "Inappropriate";

		/// <summary>
		/// Copies the non-blank category names into a new set so later changes to the caller's set
		/// have no effect here; null leaves the category filter off.
		/// </summary>
		public EditingMistakes(HashSet<string> doNotCheckOpenCloseForTheseCategories = null, IsMatchingStory isMatchingStory = null)
		{
			_isMatchingStory = isMatchingStory;
			if (doNotCheckOpenCloseForTheseCategories == null)
			{
				_doNotCheckOpenCloseForTheseCategories = null;
			}
			else
			{
				_doNotCheckOpenCloseForTheseCategories = new HashSet<string>();
				_doNotCheckOpenCloseForTheseCategories.AddAllNotNullOrWhitespace(doNotCheckOpenCloseForTheseCategories);
			}
		}

		/// <summary>
		/// Builds a new set of checkers on each call. The straight and curly quote checkers are
		/// linked through Related, both single-quote checkers may treat the mark as an apostrophe,
		/// and the straight quotes use the same text for opening and closing.
		/// </summary>
		public List<EditingMistakeChecker> GetClassicListOfEditingMistakes(bool shouldMark = true)
		{
			var openDoubleQuote = new EditingMistakeChecker("\"", "\"", shouldMark, false, _isMatchingStory);
			var closeDoubleQuote = new EditingMistakeChecker("“", "”", shouldMark, false, _isMatchingStory);
			openDoubleQuote.Related = closeDoubleQuote;
			closeDoubleQuote.Related = openDoubleQuote;
			var openSingleQuote = new EditingMistakeChecker("'", "'", shouldMark, false, _isMatchingStory);
			var closeSingleQuote = new EditingMistakeChecker("‘", "’", shouldMark, false, _isMatchingStory);
			openSingleQuote.Related = closeSingleQuote;
			openSingleQuote.CouldBeApostrophe = true;
			closeSingleQuote.Related = openSingleQuote;
			closeSingleQuote.CouldBeApostrophe = true;

			return new List<EditingMistakeChecker>
			{
				openDoubleQuote,
				closeDoubleQuote,
				openSingleQuote,
				closeSingleQuote,
				new EditingMistakeChecker("[", "]", shouldMark, true, _isMatchingStory),
				new EditingMistakeChecker("{", "}", shouldMark, true, _isMatchingStory),
				new EditingMistakeChecker("(", ")", shouldMark, true, _isMatchingStory)
			};
		}

		/// <summary>
		/// True only for "." or "…" with no whitespace after it, as in ".5"; null gives false.
		/// </summary>
		public static bool IsTightPeriodOrEllipsis(IToken token)
		{
			return token != null && !token.HasWhiteSpaceAfter && (token.Text == "." || token.Text == "…");
		}

		/// <summary>
		/// Returns an empty list when tokens is null or the checker list is empty; a null checker
		/// list is replaced by the classic list. Checkers append their own findings to the same
		/// list that this method returns.
		/// </summary>
		public List<TokenResult> GetResults(TokenLinkedList tokens, List<EditingMistakeChecker> editingMistakeCheckers = null)
		{
			var editingMistakes = new List<TokenResult>();

			if (editingMistakeCheckers == null)
			{
				editingMistakeCheckers = GetClassicListOfEditingMistakes();
			}

			if (tokens != null && editingMistakeCheckers != null && editingMistakeCheckers.Count > 0)
			{
				// for speed get the minimum length start, and the maximum end length
				int startLength = int.MaxValue;
				int endLength = int.MinValue;
				// prepare for checking
				foreach (var editingMistakeChecker in editingMistakeCheckers)
				{
					if (editingMistakeChecker != null)
					{
						// Each checker gets the shared result list here and writes its own
						// open/close mistakes into it.
						editingMistakeChecker.PrepareToCheck(tokens, editingMistakes);
						startLength = Math.Min(startLength, editingMistakeChecker.OpeningText.Length);
						startLength = Math.Min(startLength, editingMistakeChecker.ClosingText.Length);
						endLength = Math.Max(endLength, editingMistakeChecker.OpeningText.Length);
						endLength = Math.Max(endLength, editingMistakeChecker.ClosingText.Length);
					}
				}

				// check
				var lineToken = tokens.First;
				if (lineToken != null)
				{
					var lineNumber = lineToken.LineNumber;
					var firstTokenForThisLine = lineToken;
					// Start of the last soft-broken segment within the current line number, so
					// end-of-line checks can also judge the last visual line.
					ISequentialToken firstSoftTokenForThisLine = lineToken;
					// Despite its name, this holds the token processed just before the current
					// one. It is reset to null at each line change, so the duplicate and number
					// checks never compare tokens across line numbers.
					ISequentialToken lastTokenForPreviousLine = null;
					// Remembers a word seen three or more times in a row so that the rest of that
					// run is not reported; it is cleared whenever a token differs from its
					// predecessor.
					var lastFoundDuplicate = string.Empty;

					foreach (var token in tokens)
					{
						if (token != null)
						{
							// The previous line is closed out with its last token before the line
							// state is reset for the new line.
							if (token.LineNumber != lineNumber)
							{
								CheckAtEndOfASentenceOrDocument(tokens, editingMistakes, editingMistakeCheckers, lastTokenForPreviousLine, firstTokenForThisLine, firstSoftTokenForThisLine);
								lineNumber = token.LineNumber;
								firstTokenForThisLine = token;
								firstSoftTokenForThisLine = firstTokenForThisLine;
								lastTokenForPreviousLine = null;
							}
							else if (token.LineBreakBefore)
							{
								firstSoftTokenForThisLine = token;
							}
							if (token.Text.Length >= startLength && token.Text.Length <= endLength)
							{
								// something with this text could be an open or close, so we need to check it
								if (_doNotCheckOpenCloseForTheseCategories == null || !token.HasCategory(_doNotCheckOpenCloseForTheseCategories))
								{
									var tokenText = token.Text;

									foreach (var editingMistakeChecker in editingMistakeCheckers)
									{
										if (editingMistakeChecker != null)
										{
											// A straight quote matches both the opening and the
											// closing text of its checker, so that checker decides
											// which role the mark plays.
											if (editingMistakeChecker.OpeningText == tokenText || editingMistakeChecker.ClosingText == tokenText)
											{
												editingMistakeChecker.Check(token, tokenText);
											}
										}
									}
								}
							}
							// For "(" with a preceding token on the same line, the text on either
							// side is compared for a written number and digits that disagree, as
							// in "twenty (25)".
							if (token.Text == "(")
							{
								// this might be a broken range "(1.625 .1970?)"
								if (lastTokenForPreviousLine != null)
								{
									var nextToken = tokens.NextRestrictive(token);
									if (nextToken != null)
									{
										CheckForMismatchedNumbers(tokens, editingMistakes, lastTokenForPreviousLine, nextToken);
									}
								}
							}
							else if (IsTightPeriodOrEllipsis(lastTokenForPreviousLine)
								&& token.HasCategory("MathNumber")
								&& token.NumericValue != decimal.Zero
								&& !token.HasCategory("FootnoteEndnote"))
							{
								var thisIsNotADecimal = !token.HasCategory("Integer");
								if (!thisIsNotADecimal)
								{
									thisIsNotADecimal = IsTightPeriodOrEllipsis(tokens.PreviousRestrictive(lastTokenForPreviousLine));
								}
								if (thisIsNotADecimal)
								{
									var message = $"{token.Text} decimal or whole number";
									var tokenResult = new TokenResult(new List<IToken>{token}, GroupInconsistentPunctuation, message, "Consider adding space or removing preceding periods to avoid ambiguity.", TokenResultSeverity.Warning);
									AddOrRejectResult(editingMistakes, tokenResult);
								}
							}
							{
								// see if this word is on our common typo list
								if (CommonTypos.TryGetValue(token.Text, out var commonReplacement) && !string.IsNullOrEmpty(commonReplacement))
								{
									var message = $"{token.Text}";
									var suggestion = $"Did you mean {commonReplacement}?";
									// When the texts differ by at most one character, a
									// description of that difference is appended to the
									// suggestion.
									if (NaturalWordHelper.TextDiffersByOneOrFewer(token.Text, commonReplacement, true, out var _) != NaturalWordHelper.TextDifference.Multiple)
									{
										suggestion += $" ({NaturalWordHelper.TextDiffersHow(token.Text, commonReplacement, true)})";
									}
									token.AddCategories("Typo");
									var tokenResult = new TokenResult(new List<IToken>{token}, GroupTypo, message, suggestion, TokenResultSeverity.Error);
									AddOrRejectResult(editingMistakes, tokenResult);
								}
								else
								{
									// SpellingInvalid is consulted only when the token is not a
									// common typo.
									if (SpellingInvalid.TryGetValue(token.Text, out var spellingInvalidCorrectList) && spellingInvalidCorrectList != null && spellingInvalidCorrectList.Count > 0)
									{
										// For example, the list ["a", "lot"] becomes "a lot";
										// nothing is reported when the joined text equals the
										// token ignoring case.
										commonReplacement = string.Empty;
										foreach (var spellingInvalidCorrect in spellingInvalidCorrectList)
										{
											if (!string.IsNullOrEmpty(commonReplacement))
											{
												commonReplacement += " ";
											}
											commonReplacement += spellingInvalidCorrect;
										}
										if (!string.Equals(token.Text, commonReplacement, StringComparison.OrdinalIgnoreCase))
										{
											var message = $"{token.Text}";
											var suggestion = $"Replace with {commonReplacement}?";
											if (NaturalWordHelper.TextDiffersByOneOrFewer(token.Text, commonReplacement, true, out var _) != NaturalWordHelper.TextDifference.Multiple)
											{
												suggestion += $" ({NaturalWordHelper.TextDiffersHow(token.Text, commonReplacement, true)})";
											}
											token.AddCategories("Typo");
											var tokenResult = new TokenResult(new List<IToken>{token}, GroupTypo, message, suggestion, TokenResultSeverity.Error);
											AddOrRejectResult(editingMistakes, tokenResult);
										}
									}
								}
								{
									// check if this word is inappropriate
									if (Inappropriate.TryGetValue(token.Text, out var inappropriateValue))
									{
										// Value 1 on a Capitalized token is not reported.
										if (inappropriateValue != 1 || !token.HasCategory("Capitalized"))
										{
											var message = $"{token.Text}";
											var certainty = TokenResultSeverity.Error;
											string suggestion;
											if (inappropriateValue == 0)
											{
												suggestion = "This word may not be appropriate depending on context.";
											}
											else
											{
												suggestion = "This word may or may not be appropriate depending on context.";
												certainty = TokenResultSeverity.Warning;
											}
											token.AddCategories(GroupInappropriate);
											var tokenResult = new TokenResult(new List<IToken> {token}, GroupInappropriate, message, suggestion, certainty);
											AddOrRejectResult(editingMistakes, tokenResult);
										}
									}
									// check for typed stuff
									if (lastTokenForPreviousLine != null
										&& lastTokenForPreviousLine.Text.Length == token.Text.Length
										&& lastTokenForPreviousLine.Text.Equals(token.Text, StringComparison.OrdinalIgnoreCase))
									{
										var isDuplicateOkay = false;
										// If the next token repeats again, the run is remembered
										// and accepted. Trace "no no no": the second "no" sees a
										// third one and sets lastFoundDuplicate, and the third
										// "no" matches lastFoundDuplicate, so nothing in the run
										// is reported.
										var nextToken = tokens.NextSameLine(token);
										if (nextToken != null && nextToken.Text.Equals(token.Text, StringComparison.OrdinalIgnoreCase))
										{
											lastFoundDuplicate = token.Text;
											isDuplicateOkay = true;
										}
										if (PermittedRepeatedWords.Contains(token.Text))
										{
											isDuplicateOkay = true;
										}
										// A token preceded by a tab is never reported as a
										// duplicate.
										if (!isDuplicateOkay && !token.HasTabBefore && !token.Text.Equals(lastFoundDuplicate, StringComparison.OrdinalIgnoreCase))
										{
											if (DuplicatesToCheckFor.Contains(token.Text))
											{
												// Punctuation is reported only when it is tight. A
												// doubled period is also skipped when either line
												// start looks like a table of contents, or when the
												// preceding token belongs to a known broken
												// cross-reference.
												if (!token.HasWhiteSpaceBefore
													&& (token.Text != "." || (!IsLikelyTableOfContents(tokens, firstTokenForThisLine, token) && !IsLikelyTableOfContents(tokens, firstSoftTokenForThisLine, token)) && !IsPartOfBrokenCrossReference(token.Previous)))
												{
													var message = $"Duplicate {token.Text}";
													string suggestion;
													// Two single quotes in a row are treated as a
													// possible intended double quote.
													if (token.Text.IsSingleQuote())
													{
														suggestion = "Did you intend to use a quote mark?";
													}
													else
													{
														suggestion = $"More than one {token.Text} in a row. Delete if extra.";
													}
													var tokenResult = new TokenResult(new List<IToken>{token}, GroupDuplicate, message, suggestion, TokenResultSeverity.Error);
													AddOrRejectResult(editingMistakes, tokenResult);
												}
											}
											else
											{
												// check for duplicate words
												if (token.HasCategory("Word") && IsTokenAbleToBeDuplicate(token))
												{
													var message = $"Duplicate {token.Text}";
													var suggestion = $"More than one {StringHelper.LeftCurlyDoubleQuoteString}{token.Text}{StringHelper.RightCurlyDoubleQuoteString} in a row. Delete if extra.";
													var tokenResult = new TokenResult(new List<IToken>{token}, GroupDuplicate, message, suggestion, TokenResultSeverity.Error);
													AddOrRejectResult(editingMistakes, tokenResult);
												}
											}
										}
									}
									else
									{
										lastFoundDuplicate = string.Empty;
									}
								}
							}
						}
						// Updated at the end of every iteration, including for a null token.
						lastTokenForPreviousLine = token;
					}
					// The final line never meets a line change inside the loop, so it is closed
					// out here.
					CheckAtEndOfASentenceOrDocument(tokens, editingMistakes, editingMistakeCheckers, lastTokenForPreviousLine, firstTokenForThisLine, firstSoftTokenForThisLine);
					// for each mistake, check how many orphaned closing quotes it has
					foreach (var mistake in editingMistakeCheckers)
					{
						// Runs only after every line has been closed out, so each checker has seen
						// all of its closing marks.
						mistake.SuppressConsecutiveClosingErrors();
					}
				}
			}

			return editingMistakes;
		}

		/// <summary>
		/// The single path for adding results here; null lists or results are silently dropped.
		/// </summary>
		public static void AddOrRejectResult(List<TokenResult> results, TokenResult result)
		{
			if (results != null && result != null)
			{
				results.Add(result);
			}
		}

		/// <summary>
		/// A line that starts with a number, numbering, typed reference or a References entry, and
		/// whose token after the current one is again a number or reference, is treated as a
		/// contents entry such as "2 Results .. 14".
		/// </summary>
		private static bool IsLikelyTableOfContents(TokenLinkedList tokens, ISequentialToken startOfLineToken, ISequentialToken currentToken)
		{
			if (tokens != null && startOfLineToken != null && currentToken != null)
			{
				if (startOfLineToken.HasCategory("MathNumber", "Numbering", "ReferenceTyped") || MicroDictionaries.Shared.References.ContainsKey(startOfLineToken.Text))
				{
					var nextToken = tokens.NextSameLine(currentToken);
					if (nextToken != null && nextToken.HasCategory("MathNumber", "Numbering", "ReferenceTyped"))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Joins the texts of the consecutive ReferenceList tokens before the given one (not the
		/// token itself) and compares the result with each ReferenceBroken entry after removing its
		/// spaces.
		/// </summary>
		private static bool IsBrokenCrossReferenceBefore(ISequentialToken token)
		{
			var stringBuilder = new StringBuilder();
			for (token = token.Previous; token != null && token.HasCategory("ReferenceList"); token = token.Previous)
			{
				stringBuilder.Insert(0, token.Text);
			}

			// now go the other way
			var existingString = stringBuilder.ToString();
			foreach (var broken in MicroDictionaries.Shared.ReferenceBroken)
			{
				if (broken.Replace(" ", string.Empty) == existingString)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The token must not be null, because its Next is read unconditionally. The token's own
		/// text is included only if it is a ReferenceList token; the run extends both ways and is
		/// matched against ReferenceBroken entries with their spaces removed.
		/// </summary>
		public static bool IsPartOfBrokenCrossReference(ISequentialToken token)
		{
			var stringBuilder = new StringBuilder();
			// check before
			var previousToken = token;
			while (IsPartOfReferenceList(previousToken))
			{
				stringBuilder.Insert(0, previousToken.Text);
				previousToken = previousToken.Previous;
			}
			// check after
			var nextToken = token.Next;
			while (IsPartOfReferenceList(nextToken))
			{
				stringBuilder.Append(nextToken.Text);
				nextToken = nextToken.Next;
			}
			// now check our word
			var existingString = stringBuilder.ToString();
			foreach (var broken in MicroDictionaries.Shared.ReferenceBroken)
			{
				if (broken.Replace(" ", string.Empty) == existingString)
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsPartOfReferenceList(ISequentialToken token)
		{
			return token != null && token.HasCategory("ReferenceList");
		}

		/// <summary>
		/// Despite the name, the token must be a MathNumber or Percentage and must carry no
		/// currency category.
		/// </summary>
		private static bool IsMathNumberOrCurrencyValue(ISequentialToken token)
		{
			return token != null && token.HasCategory("MathNumber", "Percentage") && !token.HasCategory("CurrencyCode", "CurrencySymbol", "CurrencyName");
		}

		/// <summary>
		/// previousToken is the token before "(" and nextToken the one after it. In the normal
		/// sequence the digits sit inside the parentheses ("twenty (25)"); in the reversed one they
		/// sit before it ("25 (twenty)"). A currency token beside the digits on either side is
		/// stepped over.
		/// </summary>
		private void CheckForMismatchedNumbers(TokenLinkedList tokens, List<TokenResult> results, ISequentialToken previousToken, ISequentialToken nextToken)
		{
			// want to capture stuff like (15% to (four 20
			if (tokens == null || results == null || previousToken == null || nextToken == null)
			{
				return;
			}
			ISequentialToken mathToken = null;
			var normalSequence = true;
			if (IsMathNumberOrCurrencyValue(nextToken))
			{
				mathToken = nextToken;
			}
			else if (IsMathNumberOrCurrencyValue(previousToken))
			{
				mathToken = previousToken;
				normalSequence = false;
			}
			else
			{
				// check for things like (1 MEw to (one MEw
				if (nextToken.HasCategory("CurrencySymbol", "CurrencyCode", "CurrencyName"))
				{
					var afterNextToken = tokens.NextRestrictive(nextToken);
					if (IsMathNumberOrCurrencyValue(afterNextToken))
					{
						mathToken = afterNextToken;
					}
				}
				if (mathToken == null && previousToken.HasCategory("CurrencySymbol", "CurrencyCode", "CurrencyName"))
				{
					var beforePreviousToken = tokens.PreviousRestrictive(previousToken);
					if (IsMathNumberOrCurrencyValue(beforePreviousToken))
					{
						mathToken = beforePreviousToken;
						normalSequence = false;
					}
				}
			}
			if (mathToken == null)
			{
				return;
			}
			ISequentialToken cardinalToken1;
			if (normalSequence)
			{
				// want to separate from descriptions and skip over if it is a Bill
				// $2 million bill 
				var end = _categorizer.CouldBeTheEndOfAWrittenNumber(tokens, previousToken, 3);
				cardinalToken1 = _categorizer.ReverseToStart(tokens, end, false);
				// The token after the digits, skipping one currency symbol or code, must be
				// punctuation other than "/", such as the ")" in "(25)". Anything else, including
				// "(25 people", ends the check.
				var isValiationToken = tokens.NextRestrictive(mathToken);
				if (isValiationToken != null && isValiationToken.HasCategory("CurrencySymbol", "CurrencyCode"))
				{
					isValiationToken = tokens.NextRestrictive(isValiationToken);
				}
				if (isValiationToken == null || !isValiationToken.Text.IsPunctuation() || isValiationToken.Text == "/")
				{
					return;
				}
				if (cardinalToken1 != null)
				{
					var checkForDescription = tokens.PreviousRestrictive(cardinalToken1);
					if (checkForDescription != null)
					{
						// "in millions (" is a description. An "a", "an" or "of" before the
						// written number is stepped over before looking for a fraction word or a
						// "/" before a number, and either of those ends the check.
						if (checkForDescription.Text.Equals("in", StringComparison.OrdinalIgnoreCase) && InUnits.Contains(cardinalToken1.Text))
						{
							return;
						}
						if (checkForDescription.Text.Equals("a", StringComparison.OrdinalIgnoreCase) || checkForDescription.Text.Equals("an", StringComparison.OrdinalIgnoreCase))
						{
							checkForDescription = tokens.PreviousRestrictive(checkForDescription);
						}
						if (checkForDescription != null && checkForDescription.Text.Equals("of", StringComparison.OrdinalIgnoreCase))
						{
							checkForDescription = tokens.PreviousRestrictive(checkForDescription);
						}
						if (checkForDescription != null)
						{
							if (MicroDictionaries.Shared.CardinalFractions.ContainsKey(checkForDescription.Text))
							{
								return;
							}
							if (checkForDescription.HasCategory("DigitFollowedByLettersAndDigits", "MathNumber"))
							{
								var eraAbbreviation = tokens.PreviousRestrictive(checkForDescription);
								if (eraAbbreviation != null && eraAbbreviation.Text == "/")
								{
									return;
								}
							}
						}
					}
				}
			}
			else
			{
				// In the reversed sequence the written number starts right after "(".
				cardinalToken1 = nextToken;
				mathToken = mathToken ?? previousToken;
			}
			// now go
			if (cardinalToken1 != null)
			{
				// TrySimpleConversion supplies the value and, in cardinalToken2, the last token of
				// the written number; no result is produced when the conversion fails.
				if (MicroDictionaries.Shared.CardinalNumberContains(cardinalToken1.Text))
				{
					if (_categorizer.TrySimpleConversion(tokens, cardinalToken1, out var cardinalToken1Value, out var cardinalToken2, null, results, false, true))
					{
						var absoluteValueCardinal = Math.Abs(cardinalToken1Value);
						var absoluteValueMath = Math.Abs(mathToken.NumericValue);
						// A written value below 1 that equals the digits times 100 counts as
						// equal. For example, a value of 0.25 next to 25 becomes 25, and
						// IsAcceptableShift then rejects the report.
						if (absoluteValueCardinal != absoluteValueMath && absoluteValueCardinal < 1)
						{
							// see if we can make this work by moving the decimal two numbers over (12 instead of .12)
							var original = absoluteValueCardinal * 100;
							if (original == absoluteValueMath)
							{
								absoluteValueCardinal = original;
							}
						}
						if (cardinalToken2 != null)
						{
							// The CardinalNumber and RedundantNumber categories are added even
							// when no mismatch is reported.
							var cardinalTokens = TokenLinkedList.ToITokenList(cardinalToken1, cardinalToken2);
							Token.AddCategoriesToTokens(cardinalTokens, null, null, "CardinalNumber");
							Token.AddCategoriesToTokens(cardinalTokens, null, null, "RedundantNumber");
							mathToken.AddCategories("RedundantNumber");
							if (CouldMathTokenBeMismatchNumber(mathToken, tokens))
							{
								if (IsAcceptableShift(absoluteValueMath, absoluteValueCardinal))
								{
									var text = tokens.ToString(cardinalToken1, cardinalToken2);
									var message = $"\"{mathToken.Text}\" doesn't equal written number";
									// The normal sequence puts the digits in parentheses in the
									// suggestion; the reversed one puts the written text there
									// instead.
									var suggestion = $"The written number \"{text}\" doesn't match ({absoluteValueMath}). Do you mean ({absoluteValueCardinal})?";
									if (!normalSequence)
									{
										suggestion = $"The written number ({text}) doesn't match {absoluteValueMath}. Do you mean {absoluteValueCardinal}?";
									}
									var tokenResult = new TokenResult(new List<IToken>{mathToken}, _categorizer.Group, message, suggestion, TokenResultSeverity.Error);
									tokenResult.AddToHighlights(cardinalToken1, cardinalToken2);
									AddOrRejectResult(results, tokenResult);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Steps back over any run of FootnoteEndnote tokens; the result may be null.
		/// </summary>
		private static ISequentialToken ReverseSkipStrongFootNotes(TokenLinkedList tokens, ISequentialToken endOfLineToken)
		{
			while (endOfLineToken != null && endOfLineToken.HasCategory("FootnoteEndnote"))
			{
				endOfLineToken = tokens.PreviousRestrictive(endOfLineToken);
			}
			return endOfLineToken;
		}

		/// <summary>
		/// Steps back over commas, semicolons, footnote-category tokens and "(n)" groups, but keeps
		/// the new position only if it lands on end punctuation. "done.(12)" returns the ".". "word
		/// 12" stops on "word" and so returns the original "12".
		/// </summary>
		private static ISequentialToken ReverseSkipWeakFootNotes(TokenLinkedList tokens, ISequentialToken endOfLineToken)
		{
			var originalToken = endOfLineToken;
			while (endOfLineToken != null)
			{
				if (endOfLineToken.Text == ")")
				{
					// skip over a bracketed footnote like (12)
					var footnoteToken = tokens.PreviousRestrictive(endOfLineToken);
					if (footnoteToken == null || !footnoteToken.HasCategory(FootnoteCategories))
					{
						break;
					}
					var openingToken = tokens.PreviousRestrictive(footnoteToken);
					if (openingToken == null || openingToken.Text != "(")
					{
						break;
					}
					endOfLineToken = openingToken;
				}
				else if (endOfLineToken.Text != "," && endOfLineToken.Text != ";" && !endOfLineToken.HasCategory(FootnoteCategories))
				{
					break;
				}
				endOfLineToken = tokens.PreviousRestrictive(endOfLineToken);
			}
			if (endOfLineToken != null && EndOfLinePunctuation.Contains(endOfLineToken.Text))
			{
				return endOfLineToken;
			}
			return originalToken;
		}

		/// <summary>
		/// When the end token is a ReferenceList token and the token two places back is a
		/// MathNumber, the token just before the end token is returned instead.
		/// </summary>
		private static ISequentialToken ReverseSkipPharmaMimicFootNotes(TokenLinkedList tokens, ISequentialToken endOfLineToken)
		{
			if (endOfLineToken != null && endOfLineToken.HasCategory("ReferenceList"))
			{
				var previousToken = tokens.PreviousRestrictive(endOfLineToken);
				if (previousToken != null)
				{
					var beforePreviousToken = tokens.PreviousRestrictive(previousToken);
					if (beforePreviousToken != null && beforePreviousToken.HasCategory("MathNumber"))
					{
						endOfLineToken = previousToken;
					}
				}
			}
			return endOfLineToken;
		}

		/// <summary>
		/// Every checker is notified first, even when the punctuation check returns early. The
		/// check itself is skipped when the line's first and last tokens share a sentence number.
		/// </summary>
		private void CheckAtEndOfASentenceOrDocument(TokenLinkedList tokens, List<TokenResult> results, List<EditingMistakeChecker> editingMistakeCheckers, ISequentialToken endOfLineToken, ISequentialToken firstTokenForThisLine, ISequentialToken firstSoftTokenForThisLine)
		{
			if (editingMistakeCheckers != null)
			{
				foreach (var editingMistakeChecker in editingMistakeCheckers)
				{
					if (editingMistakeChecker != null)
					{
						editingMistakeChecker.EndOfASentenceOrDocument();
					}
				}
			}
			if (results == null || tokens == null || endOfLineToken == null || firstTokenForThisLine == null || endOfLineToken.SentenceNumber == firstTokenForThisLine.SentenceNumber)
			{
				return;
			}
			if (EndOfLinePunctuation.Contains(endOfLineToken.Text))
			{
				return;
			}
			// The passes run in order: strong footnotes, weak footnotes, then the ReferenceList
			// pattern. A single closing quote or bracket is then allowed before the punctuation,
			// and a second footnote pass covers markers that sit inside that closing mark.
			endOfLineToken = ReverseSkipStrongFootNotes(tokens, endOfLineToken);
			endOfLineToken = ReverseSkipWeakFootNotes(tokens, endOfLineToken);
			endOfLineToken = ReverseSkipPharmaMimicFootNotes(tokens, endOfLineToken);
			if (endOfLineToken != null && EndOfLinePunctuation.Contains(endOfLineToken.Text))
			{
				return;
			}
			if (endOfLineToken != null && EndOfParagraphPunctuationMayBeBeforeThis.Contains(endOfLineToken.Text))
			{
				// the punctuation may sit before a closing quote or bracket
				endOfLineToken = tokens.PreviousRestrictive(endOfLineToken);
				if (endOfLineToken != null && EndOfLinePunctuation.Contains(endOfLineToken.Text))
				{
					return;
				}
			}
			if (endOfLineToken != null)
			{
				// A line ending in a Field token is never reported.
				if (endOfLineToken.HasCategory("Field"))
				{
					return;
				}
				endOfLineToken = ReverseSkipStrongFootNotes(tokens, endOfLineToken);
				endOfLineToken = ReverseSkipWeakFootNotes(tokens, endOfLineToken);
				if (endOfLineToken != null && EndOfLinePunctuation.Contains(endOfLineToken.Text))
				{
					return;
				}
				if (endOfLineToken != null && EndOfParagraphPunctuationMayBeBeforeThis.Contains(endOfLineToken.Text))
				{
					endOfLineToken = tokens.PreviousRestrictive(endOfLineToken);
					if (endOfLineToken != null && EndOfLinePunctuation.Contains(endOfLineToken.Text))
					{
						return;
					}
				}
			}
			if (endOfLineToken != null && IsParagraphEndNotAcceptable(endOfLineToken))
			{
				var shouldHavePunctuation = ShouldHavePunctuationAtEndOfSentence(tokens, firstTokenForThisLine, endOfLineToken);
				// When the line contains a soft break, the last visual segment must also need
				// punctuation; both tests must pass before the warning is added.
				if (shouldHavePunctuation && !ReferenceEquals(firstTokenForThisLine, firstSoftTokenForThisLine) && firstSoftTokenForThisLine != null)
				{
					shouldHavePunctuation = ShouldHavePunctuationAtEndOfSentence(tokens, firstSoftTokenForThisLine, endOfLineToken);
				}
				if (shouldHavePunctuation)
				{
					var message = "Missing punctuation";
					var suggestion = "Missing punctuation at the end of the sentence.";
					var tokenResult = new TokenResult(new List<IToken>{endOfLineToken}, GroupMissing, message, suggestion, TokenResultSeverity.Warning);
					AddOrRejectResult(results, tokenResult);
				}
			}
		}

		/// <summary>
		/// Returns false as soon as any ending matches, so an empty ending list makes every
		/// paragraph end unacceptable.
		/// </summary>
		private bool IsParagraphEndNotAcceptable(ISequentialToken endOfLineToken)
		{
			foreach (var ending in DoNotAlertIfParagraphEndsWithThis)
			{
				if (ending.Length == 1)
				{
					if (endOfLineToken.Text.EndsWith(ending))
					{
						return false;
					}
				}
				else if (string.Equals(endOfLineToken.Text, ending, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Lines whose first token is InTableContent never need punctuation. Otherwise the
		/// qualifying marks between the first and last token are counted through ShouldCountPeriod
		/// and compared with the threshold.
		/// </summary>
		private bool ShouldHavePunctuationAtEndOfSentence(TokenLinkedList tokens, ISequentialToken firstTokenForThisLine, ISequentialToken endOfLineToken)
		{
			if (tokens == null || firstTokenForThisLine == null || endOfLineToken == null
				|| firstTokenForThisLine.HasCategory("InTableContent")
				|| firstTokenForThisLine.SentenceNumber == endOfLineToken.SentenceNumber)
			{
				return false;
			}
			var count = tokens.CountText(LineContainsMoreThanOneSentenceIfItContainsThisPunctuation, null, LineContainsMoreThanOneSentenceDisregardTheseCategories, firstTokenForThisLine, endOfLineToken, LineMustContainAtLeastThisManyPunctuationToBeMoreThanOneSentence, ShouldCountPeriod);
			return count >= LineMustContainAtLeastThisManyPunctuationToBeMoreThanOneSentence;
		}

		/// <summary>
		/// Any non-period mark counts. A period counts only when it is tight before, spaced after
		/// and not the first token, and when it is not part of "..", next to "…", or after an
		/// uppercase single letter. "J. Smith" does not count, and neither does the second period
		/// of "e.g. this", because "g" is a single letter preceded by ".".
		/// </summary>
		private static bool ShouldCountPeriod(ISequentialToken first, ISequentialToken last, ISequentialToken current)
		{
			if (current == null)
			{
				return false;
			}
			if (current.Text != ".")
			{
				return true;
			}
			// a sentence-ending period is tight before and spaced after
			if (!current.HasWhiteSpaceAfter || current.HasWhiteSpaceBefore)
			{
				return false;
			}
			if (ReferenceEquals(current, first))
			{
				return false;
			}
			if (!ReferenceEquals(current, last))
			{
				var nextToken = current.Next;
				if (nextToken != null && (nextToken.Text == "." || nextToken.Text == "…"))
				{
					return false;
				}
			}
			var previousToken = current.Previous;
			if (previousToken != null)
			{
				if (previousToken.Text == "." || previousToken.Text == "…")
				{
					return false;
				}
				if (previousToken.HasCategory("SingleLetter"))
				{
					// initials and abbreviations like "J." or "e.g."
					if (previousToken.HasCategory("Uppercase"))
					{
						return false;
					}
					if (!ReferenceEquals(previousToken, first) && !previousToken.HasWhiteSpaceBefore)
					{
						var beforePreviousToken = previousToken.Previous;
						if (beforePreviousToken != null && beforePreviousToken.Text == ".")
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A leading-zero integer such as "007", a hyphenated pair such as "2-15", and any sentence
		/// containing a number-discrepancy stop word are all excluded.
		/// </summary>
		private bool CouldMathTokenBeMismatchNumber(ISequentialToken mathToken, TokenLinkedList tokens)
		{
			if (mathToken.HasCategory("LeadingZero") && !mathToken.HasCategory("Decimal"))
			{
				return false;
			}
			if (mathToken.Next.Text.IsHyphen() && mathToken.Next.Next.HasCategory("MathNumber"))
			{
				// this can be 2-0, 2-15, 2-(95) all different categories, don't bother going that far
				return false;
			}
			var sentence = tokens.GetSentenceByContainingToken(mathToken);
			var count = sentence.Count;
			for (var i = 0; i < count; i++)
			{
				if (NumberDiscrepancyStopWords.Contains(sentence[i].Text))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Equal values are never reported; otherwise the written value's invariant string may be
		/// at most five times shorter. Written 2 against digits 200000: 1 × 5 = 5 &lt; 6, so it is
		/// rejected. Written 20 against 25: 2 × 5 = 10 ≥ 2, so it is accepted.
		/// </summary>
		private bool IsAcceptableShift(decimal mathNumber, decimal cardinalNumber)
		{
			if (mathNumber == cardinalNumber)
			{
				return false;
			}
			// maximum 5:1 ratio, or don't count it
			const int ratio = 5 ;
			return cardinalNumber.ToString(CultureInfo.InvariantCulture).Length * ratio >= mathNumber.ToString(CultureInfo.InvariantCulture).Length;
		}

		/// <summary>
		/// A null token or one without a following token is always allowed as a duplicate;
		/// otherwise the pair "text next" is looked up in the stop list.
		/// </summary>
		private bool IsTokenAbleToBeDuplicate(ISequentialToken token)
		{
			if (token == null || token.Next == null)
			{
				return true;
			}
			return !EditingMistakesDuplicateStopWords.Contains($"{token.Text} {token.Next.Text}");
		}

		/// <summary>
		/// Maps three known result messages to the mark that should be shown; any other message
		/// returns tokenText unchanged. For the straight-quote message, the curly quote found in
		/// the result text is returned.
		/// </summary>
		public static string GetTrimmedTokenText(ITokenResult tokenResult, string tokenText)
		{
			switch (tokenResult.Message)
			{
				case "A variety of bullets are used in the document.":
					return "•";
				case "Straight quote is used more often than curly quote.":
					return GetInnerQuote(tokenResult.Text, StringHelper.CurlyQuotesStrings);
				case "Curly quote is used more often than straight quote.":
					return GetInnerQuote(tokenResult.Text, StringHelper.StraightQuotesStrings);
				default:
					return tokenText;
			}
		}

		/// <summary>
		/// Returns the first quote, in enumeration order, that occurs in source, falling back to a
		/// straight double quote.
		/// </summary>
		private static string GetInnerQuote(string source, IEnumerable<string> quotes)
		{
			foreach (var quote in quotes)
			{
				if (source.Contains(quote))
				{
					return quote;
				}
			}
			return "\"";
		}

	}
}
