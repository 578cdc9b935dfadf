/*
 * Finds the tokens of a table footnote and parses the abbreviation definitions they hold, such as
 * "BP = blood pressure; HR = heart rate". The constructor runs the whole scan. It starts in the
 * last table cell when that cell spans a single-column row below the first row, and otherwise
 * starts just below the table. It walks the lines, sorts each line into a section kind, and parses
 * the lines of abbreviation or unknown sections into abbreviation, separator and description token
 * triples in AbbreviationDefinitionTokensSet. FirstToken and LastToken are set during that walk.
 * AbbreviationDefinitions turns the triples into definition objects on first read, after
 * construction has filled the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
	/// <summary>
	///  Handles footnotes with one column of information, found in the last table cell or below the table,
	///  and collects the abbreviation definitions they contain.
	/// </summary>
	internal class TableFootnote : ITableFootnote
	{
		private static readonly HashSet<string> AbbreviationDefinitionCategories = null;
		/// <summary>
		/// Limit on the description length of a lone comma-separated record; a longer one makes the
		/// whole line's records be dropped.
		/// </summary>
		private const int MaxDescriptionTokenCount = 9;
		/// <summary>
		/// Limit on abbreviation words in comma-separated records; a record with more words makes
		/// the whole line's records be dropped.
		/// </summary>
		private const int MaxAbbreviationWordCount = 2;
		/// <summary>
		/// Case-insensitive labels that open a footnote section, as in "Source:". The static
		/// constructor adds singular and plural forms to each set.
		/// </summary>
		private static readonly IDictionary<FootnoteSectionKind, HashSet<string>> FootnoteSectionStartingKeywords =
			new Dictionary<FootnoteSectionKind, HashSet<string>>
			{
				{ FootnoteSectionKind.FootnoteDatasourceSection,  new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "datasource", "source" } },
                { FootnoteSectionKind.FootnoteAbbreviationSection,  new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "abbreviation" } },
                { FootnoteSectionKind.FootnoteNoteSection,  new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "note" } },
			};
        /// <summary>
        /// A section keyword must be followed by one of these to count as a label. Inside a line, a
        /// colon also marks where a description may begin after a label.
        /// </summary>
        private static readonly HashSet<string> LabelPunctuations = new HashSet<string> { ":" };
		/// <summary>
		/// The colon is both a separator and label punctuation, so in parsing one colon token can
		/// set both roles at once.
		/// </summary>
		private static readonly HashSet<string> Separators = new HashSet<string> { "=", ":", "," };
		private static readonly HashSet<string> DefinitionDelimiter = new HashSet<string> { ";" };
        private static readonly HashSet<string> DocumentSectionHeadingCategories = new HashSet<string> { "Bold", "NumberingList", "NumberingTyped" };
        private static readonly HashSet<string> FootnoteStartCategories = new HashSet<string> { "NumberingList", "NumberingTyped" };

        /// <summary>
        /// Cache for AbbreviationDefinitions; it stays null until the first read.
        /// </summary>
        private ICollection<IAbbreviationDefinition> _abbreviationDefinitions;

		/// <summary>
		/// Expands the keyword sets once, before any instance scans a table.
		/// </summary>
		static TableFootnote()
		{
			foreach (var footnoteItem in FootnoteSectionStartingKeywords)
			{
				AddSingularAndPluralForms(footnoteItem.Value);
			}
		}

		internal TableFootnote(IDocumentTable table)
		{
			if (table == null)
			{
				throw new NullReferenceException("table");
			}

			Table = table;
			// The auto-property initializer for AbbreviationDefinitionTokensSet runs before this
			// body, so the scan can append to that list here.
			Tokens = GetFootnoteTokens();
		}

		public IDocumentTable Table { get; }
        public ISequentialToken FirstToken { get; private set; }
		public ISequentialToken LastToken { get; private set; }
		public IEnumerable<IToken> Tokens { get; }
		public ICollection<IAbbreviationDefinition> AbbreviationDefinitions
		{
			get
			{
				// Built once from the triples that exist at first read. Triples removed or added
				// later are not reflected.
				return _abbreviationDefinitions ?? (_abbreviationDefinitions = CreateAbbreviationDefinitions(AbbreviationDefinitionTokensSet, AbbreviationDefinitionCategories));
			}
		}

		/// <summary>
		/// GetFootnoteTokens casts this to List to call RemoveRange, so it must stay a List.
		/// </summary>
		private IList<ITableFootnoteAbbreviationDefinitionTokens> AbbreviationDefinitionTokensSet { get; } = new List<ITableFootnoteAbbreviationDefinitionTokens>();

		/// <summary>
		/// Scans a single line as a state machine. It first finds a definition start, then a
		/// separator, then a definition end before ";" or the end of the line. For example, "BP =
		/// blood pressure, HR = heart rate" gives (BP, =, pressure) when the second "=" is seen,
		/// and (HR, =, rate) at the end of the line.
		/// </summary>
		private void ParseParagraphAbbreviationTokens(ISequentialToken paragraphStart,
			ICollection<ITableFootnoteAbbreviationDefinitionTokens> definitions)
		{
			if (paragraphStart != null)
			{
				var token = paragraphStart;
				var lineNumber = token.LineNumber;
				ISequentialToken possibleDescriptionStartToken = null;
				ISequentialToken definitionStart = null;
				ISequentialToken definitionSeparator = null;
				ISequentialToken lastCommaAfterAdefinition = null;

				while ((token != null) && (token.LineNumber == lineNumber))
				{
					if (definitionStart == null)
					{
						// The start must be a real word: not a delimiter, separator, blank or
						// punctuation.
						if (!DefinitionDelimiter.Contains(token.Text) && !Separators.Contains(token.Text) &&
						    !string.IsNullOrWhiteSpace(token.Text) &&
						    !token.Text.IsPunctuation())
						{
							definitionStart = token;
						}
					}
					else if ((possibleDescriptionStartToken == null) && (definitionSeparator == null))
					{
						// The branches are not exclusive, so a colon lands in both. Example: for
						// "Abbreviations: BP = blood pressure", "Abbreviations" starts a
						// definition and the colon becomes both the label mark and the separator.
						if (LabelPunctuations.Contains(token.Text))
						{
							possibleDescriptionStartToken = token;
						}

						if (Separators.Contains(token.Text))
						{
							definitionSeparator = token;
						}
					}
					else if (definitionSeparator == null)
					{
						if (DefinitionDelimiter.Contains(token.Text))
						{
							//Then look for a new definition start 
							definitionStart = null;
						}
						else if (Separators.Contains(token.Text))
						{
							definitionSeparator = token;
						}
					}
					else if (Separators.Contains(token.Text))
					{
						// A comma separator is replaced by a later "=" or ":", because the
						// stronger separator marks the real split.
						if (definitionSeparator.Text == ",")
						{
							if ((token.Text == "=") || (token.Text == ":"))
							{
								definitionSeparator = token; //Watch for a change in the separator type
							}
						}
						else if (((definitionSeparator.Text == "=") || (definitionSeparator.Text == ":")) &&
							((token.Text == "=") || (token.Text == ":")))
						{
							//Here we are looking for the scenario where a description contains a comma
							if ((lastCommaAfterAdefinition != null) && (definitionSeparator.Id < lastCommaAfterAdefinition.Id))
							{
								// The earlier definition ends just before the last comma, and the
								// next one starts right after it, so "pressure, HR =" splits
								// between "pressure" and "HR".
								var definitionEnd = lastCommaAfterAdefinition.Previous;
								if (definitionEnd != null)
								{
									var definition = CreateAbbreviationDefinitionTokens(definitionStart, definitionSeparator, definitionEnd);
									if ((definition != null) && (definitions != null))
									{
										definitions.Add(definition);
									}
								}

								definitionStart = lastCommaAfterAdefinition.Next;
								definitionSeparator = token;
							}
							else if ((token.Previous == null) || (token.Previous != definitionSeparator))
							{
								//Done with the abbreviation definition, go get another one
								if (possibleDescriptionStartToken == null)
								{
									break;
								}

								definitionStart = possibleDescriptionStartToken.Next;
								definitionSeparator = token;
							}
						}
					}
					else if ((token.Text == ".") && (token.Next != null) && (token.Next.LineNumber == lineNumber))
					{
						// Here we are seeing a description that has an embedded abbreviation, "New York Metropolitan Transportation Agency."
						// the token after a period has to by on the same line or it is thrown out.
						definitionStart = null;
						definitionSeparator = null;
					}					
					#region Process the comma
					else if ((token.Next == null) || DefinitionDelimiter.Contains(token.Next.Text) || (token.Next.LineNumber != lineNumber))
					{
						if (token != definitionSeparator)
						{
							//Do not try and build a definition if all that we have to define it is a comma
							if (!(definitionSeparator.Text == ",") || (definitionSeparator == lastCommaAfterAdefinition))
							{
								var definitionEnd = token;
								var definition = CreateAbbreviationDefinitionTokens(definitionStart, definitionSeparator, definitionEnd);
								if ((definition != null) && (definitions != null))
								{
									definitions.Add(definition);
								}
							}
						}

						definitionStart = null;
						definitionSeparator = null;
						lastCommaAfterAdefinition = null;
					}
					
					//record the location of the last comma seen
					if (token.Text == ",")
					{
						lastCommaAfterAdefinition = token;
					}
					#endregion

					token = token.Next;
				}
			}
		}

		/// <summary>
		/// Returns null unless the description text is longer than the abbreviation text and the
		/// pair is not made only of punctuation. For example, "BP" against "blood pressure" passes.
		/// </summary>
		private ITableFootnoteAbbreviationDefinitionTokens CreateAbbreviationDefinitionTokens(ISequentialToken definitionStart,
			ISequentialToken separator,
			ISequentialToken definitionEnd)
		{
			var abbreviationTextLength = SubjectHelpers.GetTextLengthFromTo(definitionStart, separator.Previous);
			var descriptionTextLength = SubjectHelpers.GetTextLengthFromTo(separator.Next, definitionEnd);
			if (descriptionTextLength > abbreviationTextLength) //Abbreviations are usually shorter than the description, but not always.  
			{
				var definition = new TableFootnoteAbbreviationDefinitionTokens(definitionStart, separator, definitionEnd);
				if (!SubjectHelpers.HasSolelyPunctuationCollection(definition.AbbreviationTokens, definition.DescriptionTokens))
				{
					return definition;
				}
			}

			return null;
		}

		/// <summary>
		/// Always returns a list. A null input gives an empty list, and triples that yield no
		/// definition are skipped.
		/// </summary>
		private ICollection<IAbbreviationDefinition> CreateAbbreviationDefinitions(ICollection<ITableFootnoteAbbreviationDefinitionTokens> abbreviationDefinitionTokens,
			IEnumerable<string> tokenCategoriesToApply)
		{
			var list = new List<IAbbreviationDefinition>();
			if (abbreviationDefinitionTokens != null)
			{
				var categories = tokenCategoriesToApply?.ToArray();
				foreach (var abbreviationDefinitionToken in abbreviationDefinitionTokens)
				{
					var abbreviationDefinition = CreateAbbreviationDefinition(abbreviationDefinitionToken.AbbreviationTokens,
						abbreviationDefinitionToken.DescriptionTokens, categories);

					if (abbreviationDefinition != null)
					{
						list.Add(abbreviationDefinition);
					}
				}
			}

			return list;
		}

		/// <summary>
		/// The abbreviation is built with the label "Abbreviation" and the description with an
		/// empty label. Then every token of the definition receives the given categories.
		/// </summary>
		private IAbbreviationDefinition CreateAbbreviationDefinition(IEnumerable<IToken> abbreviationTokens,
			IEnumerable<IToken> descriptionTokens,
			IEnumerable<string> tokenCategoriesToApply)
		{
			if ((abbreviationTokens != null) && (descriptionTokens != null))
			{
				var abbreviation = new Abbreviation(abbreviationTokens, "Abbreviation");
				var description = new AbbreviationDescription(descriptionTokens, string.Empty);
				
				IAbbreviationDefinition abbreviationDefinition = new TableFootnoteAbbreviationDefinition(abbreviation, description);

				var categories = tokenCategoriesToApply?.ToArray();
				foreach (var token in abbreviationDefinition.Tokens)
				{
					token.AddCategories(categories);
				}

				return abbreviationDefinition;
			}

			return null;
		}

		/// <summary>
		/// Applies the same test that ParseParagraphAbbreviationTokens uses to pick a definition
		/// start.
		/// </summary>
		private bool IsValidAbbreviationOrDescriptionToken(ISequentialToken token)
		{
			return (token != null) &&
			       !DefinitionDelimiter.Contains(token.Text) &&
			       !Separators.Contains(token.Text) &&
			       !string.IsNullOrWhiteSpace(token.Text) &&
			       !token.Text.IsPunctuation();
		}

		/// <summary>
		/// Rewinds to the first token of the line. It returns the section kind, and through the out
		/// parameter the token where the section content begins: after the label colon for a
		/// keyword, the line's first token for a footnote marker, or null when the kind is unknown.
		/// </summary>
		private FootnoteSectionKind DetermineFootnoteSection(ISequentialTokenPlus token, out ISequentialToken firstSectionContentToken)
		{
			var result = FootnoteSectionKind.FootnoteUnknownSection;
			if (token != null)
			{
				while ((token != null) && (token.Previous != null) && (token.Previous.LineNumber == token.LineNumber))
				{
					token = (ISequentialTokenPlus) token.Previous;
				}

				foreach (var footnoteKeyword in FootnoteSectionStartingKeywords)
				{
					if (footnoteKeyword.Value.Contains(token.Text))
					{
						if (token.Next == null)
						{
							break;
						}

						if (token.Next.LineNumber != token.LineNumber)
						{
							break;
						}

						// If the keyword is not followed by a colon, the loop breaks with token
						// already moved past the keyword. The footnote-marker test below then
						// checks that later token.
						token = (ISequentialTokenPlus)token.Next;
						if (!LabelPunctuations.Contains(token.Text))
						{
							break;
						}

						firstSectionContentToken = token.Next;
						return footnoteKeyword.Key;
					}
				}

				if (LooksLikeStartOfFootnote(token))
				{
					firstSectionContentToken = token;
					return FootnoteSectionKind.FootnoteNoteSection;
				}
			}

			firstSectionContentToken = null;
			return result;
		}

		/// <summary>
		/// A numbering token counts as a start only when it has no "MixedLettersAndDigits" category
		/// and its paragraph does not look like a heading. It never falls through to the marker
		/// test.
		/// </summary>
		private bool LooksLikeStartOfFootnote(ISequentialTokenPlus token)
		{
			if (token != null)
			{
				if (token.HasCategory(FootnoteStartCategories))
				{
					if (!token.HasCategory("MixedLettersAndDigits") && !IsLikelyInHeading(token))
					{
						return true;
					}  
				}
				else if (!IsLikelyInHeading(token))
				{
					return IsFootnoteIndicator(token);
				}
			}

			return false;
		}

		/// <summary>
		/// Finds a second character to pair with the first. It uses the token's own second
		/// character, or a space when a single character is followed by whitespace, or the first
		/// character of the next token on the same line together with that token's superscript
		/// flag. With no second character the result is false.
		/// </summary>
		private static bool IsFootnoteIndicator(ISequentialTokenPlus token)
		{
			var text = token.Text;
			var result = false;
			var textLength = text.Length;
			if (textLength >= 1)
			{
				var firstChar = text[0];
				var isfirstCharSuperScript = token.FontEffect.HasFlag(EFontEffect.Superscript);
				var secondCharacterExists = false;
				char secondChar = ' ';
				bool isSecondCharSuperScript = false;
				if (textLength >= 2)
				{
					secondChar = text[1];
					isSecondCharSuperScript = isfirstCharSuperScript;
					secondCharacterExists = true;
				}
				else if (token.HasWhiteSpaceAfter)
				{
					isSecondCharSuperScript = isfirstCharSuperScript;
					secondCharacterExists = true;
				}
				else if ((token.Next != null) && (token.Next.LineNumber == token.LineNumber) && (token.Next.Text.Length > 0))
				{
					var seqPlus = token.Next as ISequentialTokenPlus;
					if (seqPlus != null)
					{
						secondChar = seqPlus.Text[0];
						isSecondCharSuperScript = seqPlus.FontEffect.HasFlag(EFontEffect.Superscript);
						secondCharacterExists = true;
					}
				}

				if (secondCharacterExists)
				{
					result = IsFootnoteIndicator(firstChar, secondChar, isfirstCharSuperScript, isSecondCharSuperScript);
				}
			}

			return result;
		}

		/// <summary>
		/// Examples of the rules below: "*" and "†" always count. A superscript "1" counts. "a "
		/// counts but "A " does not. "A." and "1." count. A plain "1x" does not.
		/// </summary>
		private static bool IsFootnoteIndicator(char firstChar, char secondChar, 
			bool isfirstCharSuperScript, bool isSecondCharSuperScript)
		{
			var result = false;
			if (IsFootnoteSymbol(firstChar))
			{
				result = true;
			}
			else
			{
				var firstCharIsDigit = char.IsDigit(firstChar);
				var firstCharIsLetter = char.IsLetter(firstChar);
				if (firstCharIsDigit || firstCharIsLetter)
				{
					if (isfirstCharSuperScript && isSecondCharSuperScript)
					{
						// When both characters are superscript, the pair is accepted if it is two
						// digits such as "12", a repeated character such as "aa", or a character
						// followed by whitespace.
						result = result = (firstCharIsDigit && char.IsDigit(secondChar)) || (firstChar == secondChar) || (char.IsWhiteSpace(secondChar));
					}
					else if (isfirstCharSuperScript)
					{
						result = true;
					}
					else if (firstCharIsLetter)
					{
						result = (char.IsLower(firstChar) && char.IsWhiteSpace(secondChar)) || (secondChar == '.');
					}
					else
					{
						result = char.IsWhiteSpace(secondChar) || (secondChar == '.');
					}
				}
			}

			return result;
		}

		private static bool IsFootnoteSymbol(char character)
		{
			return (character == '†') || (character == '‡') || (character == '§') || (character == '#') ||
				(character == '*') || (character == '$') || (character == '+') || (character == '-');
		}

		/// <summary>
		/// By default up to 20 blank lines may separate the table from the start of the footnote.
		/// </summary>
		private IEnumerable<IToken> GetFootnoteTokens(int maxStartingBlankParagraphs = 20)
		{
			return GetFootnoteTokens(Table, maxStartingBlankParagraphs);
		}

		private IEnumerable<IToken> GetFootnoteTokens(IDocumentTable table,  int maxStartBlankParagraphs, int maxEndBlankParagraphs = 0)
		{
			if (table != null)
			{
				ICollection<IToken> result = null;
				// The comparisons use lifted nullable values, so a missing last cell is never
				// equal to 1 and this path is skipped.
				if (table.LastTableCellFirstToken?.TableCell.RowColumnCount == 1) //only care about the case where a possible footnote is in the last table cell
				{
					if (table.LastTableCellFirstToken?.TableCell.Row != 0) //skip if the table is only one cell; the LAST cell can't be a footnote in that case
					{
						result = GetFootnoteTokensInLastTableRow(table, maxStartBlankParagraphs, maxEndBlankParagraphs);
					}
				}

				// A scan of the last cell that finds nothing falls back to the lines below the
				// table.
				if ((result == null) || (result.Count == 0))
				{
					result = GetFootnoteTokensBelowTable(table, maxStartBlankParagraphs, maxEndBlankParagraphs);
				}

				return result;
			}

			return new IToken[0];			
		}

		private ICollection<IToken> GetFootnoteTokensInLastTableRow(IDocumentTable table, int maxStartBlankParagraphs, int maxEndBlankParagraphs = 0)
		{
			var firstCandidate = table.LastTableCellFirstToken;
			return GetFootnoteTokens(firstCandidate, true, maxStartBlankParagraphs, maxEndBlankParagraphs);
		}

		private ICollection<IToken> GetFootnoteTokensBelowTable(IDocumentTable table, int maxStartBlankParagraphs,
			int maxEndBlankParagraphs = 0)
		{
			// If the token after the table is not an ISequentialTokenPlus, the candidate is null
			// and the result is empty.
			var firstCandidate = table.LastToken?.Next as ISequentialTokenPlus;
			return GetFootnoteTokens(firstCandidate, false, maxStartBlankParagraphs, maxEndBlankParagraphs);
		}

		private ICollection<IToken> GetFootnoteTokens(ISequentialTokenPlus firstCandidate, bool fromInsideTable,
			int maxStartBlankParagraphs, int maxEndBlankParagraphs = 0)
		{
			var result = new List<IToken>();
			if ((firstCandidate?.Previous != null) &&
				(firstCandidate.LineNumber - firstCandidate.Previous.LineNumber - 1  <= maxStartBlankParagraphs))
			{
				var token = firstCandidate;
				var lineNumber = token.LineNumber;
				string lastCommaSeparatorText = null;
				while (token != null)
				{
					if ((token.LineNumber != lineNumber) || (token == firstCandidate))
					{
						if (token != firstCandidate)
						{
							// On each new line, LastToken is set to the final token of the line
							// before it.
							LastToken = token.Previous;
						}

						if ((!fromInsideTable && token.TableCell != null) || ((token.LineNumber - lineNumber - 1)  > maxEndBlankParagraphs)) //Then we have reached the end of the table
						{
							break;
						}

						var footnoteSection = DetermineFootnoteSection(token, out var sectionContentToken);
						switch (footnoteSection)
						{
							case FootnoteSectionKind.FootnoteDatasourceSection:
							case FootnoteSectionKind.FootnoteNoteSection:
								break;
							default:
								//Unknown section or abbreviation section
								if ((footnoteSection == FootnoteSectionKind.FootnoteUnknownSection) && 
									token.HasCategory(DocumentSectionHeadingCategories) &&
									IsLikelyInHeading(token))
										// A single line bolded will also be considered a set of tokens
										// and will cause the logic: "just the left over of a line is a 
										// new paragraph" to fail.
									return result;
								var beforeRecordCount = AbbreviationDefinitionTokensSet.Count;
								ParseParagraphAbbreviationTokens(sectionContentToken ?? token, AbbreviationDefinitionTokensSet);
								// This tests the total count, so the scan stops only if no line so
								// far has produced a triple.
								if (AbbreviationDefinitionTokensSet.Count == 0)
								{
									return result;
								}

								var afterRecordCount = AbbreviationDefinitionTokensSet.Count;
								var recordDelta = afterRecordCount - beforeRecordCount;
								// The first time the set has triples, the separator of its last
								// triple becomes the reference. A later line whose newest triple
								// uses a different separator has its triples removed, and the scan
								// stops.
								if (lastCommaSeparatorText == null)
								{
									lastCommaSeparatorText = AbbreviationDefinitionTokensSet.Last().Separator?.Text;
								}
								else if ((recordDelta > 0) &&
									(lastCommaSeparatorText != AbbreviationDefinitionTokensSet.Last().Separator?.Text))
								{
									((List<ITableFootnoteAbbreviationDefinitionTokens>)AbbreviationDefinitionTokensSet).RemoveRange(beforeRecordCount, recordDelta);
									return result;
								}

								if (recordDelta > 0)
								{
									// Comma-separated triples are easily mistaken for prose. The
									// whole line's triples are removed if any one ends with "." or
									// has more than two abbreviation words, or if a single triple
									// has more than 9 description tokens. The reference is then
									// reset so a later line can set it again.
									if (AbbreviationDefinitionTokensSet[beforeRecordCount]?.Separator?.Text == ",")
									{
										for (var index = beforeRecordCount; index < afterRecordCount; index++)
										{
											var tableFootNoteAbbrRecord = AbbreviationDefinitionTokensSet[index];
											if (((recordDelta == 1) && (tableFootNoteAbbrRecord.DescriptionTokens.Count > MaxDescriptionTokenCount)) ||
												((tableFootNoteAbbrRecord.LastToken.Text == ".") || WordCount(tableFootNoteAbbrRecord.AbbreviationTokens) > MaxAbbreviationWordCount))
											{ //remove it
												((List<ITableFootnoteAbbreviationDefinitionTokens>)AbbreviationDefinitionTokensSet).RemoveRange(beforeRecordCount, recordDelta);
												lastCommaSeparatorText = null;
												break;
											}
										}
									}
								}
								break;
						}

						if (token != firstCandidate)
						{
							lineNumber = token.LineNumber;
						}
						else
						{
							// The first candidate opens the footnote, so FirstToken and LastToken
							// both start there.
							FirstToken = LastToken = token;
						}
					}

					// Every collected token is tagged, including tokens of source and note lines
					// and lines that gave no triples.
					token.AddCategories("TableFootnote");
					result.Add(token);

					if (token.Next == null)
					{
						// At the end of the token stream, no new line triggers the update above,
						// so LastToken is set here.
						LastToken = token;
					}

					token = token.Next as ISequentialTokenPlus;

					// When the reference separator is a comma, the scan stops right after the
					// current token is added.
					if (lastCommaSeparatorText == ",") //Once you hit a comma at the top of the footnote, it has started and *must* end
						break;
				}
			}
		   
			return result;
		}

		/// <summary>
		/// Counts the tokens followed by whitespace, plus the last token. For example, "New York"
		/// counts 2, "St. Louis" split as "St", ".", "Louis" counts 2, and an empty list counts 0.
		/// </summary>
		private static int WordCount(IReadOnlyCollection<ISequentialToken> tokenList)
		{
			var count = 0;
			var lastOne = tokenList.LastOrDefault();
			foreach (var token in tokenList)
			{
				if ((token == lastOne) || token.HasWhiteSpaceAfter)
				{
					count += 1;
				}
			}

			return count;
		}

		/// <summary>
		/// Adds plural forms first, then the singular of every entry, including the new plurals, so
		/// a label matches in either form. The set is changed in place.
		/// </summary>
		private static void AddSingularAndPluralForms(HashSet<string> keywords)
		{
			if (keywords != null)
			{
				foreach (var pluralizedVersion in StringPluralization.Pluralize(keywords, StringComparer.OrdinalIgnoreCase))
				{
					keywords.Add(pluralizedVersion);
				}
				var singularHolder = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (var keyword in keywords)
				{
					singularHolder.Add(StringPluralization.Singularize(keyword));
				}

				foreach (var singularVersion in singularHolder)
				{
					keywords.Add(singularVersion);
				}
			}
		}

		/// <summary>
		/// A null token is treated as being in a heading.
		/// </summary>
		private static bool IsLikelyInHeading(ISequentialToken token)
		{
			if (token != null)
			{
				// A token fits a heading unless it is a plain lowercase word that is not bold and
				// not allowed in lowercase in titles, so one such word rules out the paragraph.
				bool IsWordOrLowercaseAndWasOriginallyUpcase(ISequentialToken tok)
				{
					var tokPlus = tok as ISequentialTokenPlus;
					return !tokPlus.HasCategory("Word") || !tokPlus.HasCategory("Lowercase") ||
					       tokPlus.HasCategory("TitleAllowedLowercase") || tokPlus.FontStyle.HasFlag(EFontStyle.Bold);
				}

				return Shared.AllParagraphTokensMeetCriteria(token, IsWordOrLowercaseAndWasOriginallyUpcase);
			}

			return true;
		}

		/// <summary>
		/// FootnoteUnknownSection is returned when no label or footnote marker is found. For that
		/// kind the line is still parsed for abbreviations.
		/// </summary>
		public enum FootnoteSectionKind
		{
			FootnoteUnknownSection,
			FootnoteDatasourceSection,
			FootnoteAbbreviationSection,
			FootnoteNoteSection
		}
	}
}
