/*
 * Splits a numbering label such as a heading or list number into keyword, decoration and number
 * components, and works out every way its numbers can be read. The token-based constructor runs
 * BuildFormatVariations. That calls BuildComponentsList to classify the tokenized text, then
 * BuildFormatAsFormatString to turn the components into a composite format string with one
 * placeholder per number group plus a list of candidate readings for each group. The cartesian
 * product of those readings fills TokenNumbersByType, keyed by the string each combination formats
 * to. SelectAsFormat then fixes one key, setting NumbersSelected, Value and the format properties
 * that the comparison and difference methods read. Components and Texts are appended to and never
 * reset, so a second build adds to the results of the first.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	/// <summary>
	/// Holds one parsed numbering label along with all of its candidate readings and, once
	/// SelectAsFormat succeeds, the single reading chosen.
	/// </summary>
	[DebuggerDisplay("{Keyword} {Format} {Value}")]
	public class TokenNumbering
	{
		/// <summary>
		/// Sentinel keyword given by the token constructor when no keyword token is found;
		/// IsValidKeyword treats it as no keyword.
		/// </summary>
		public const string KeywordNone = "None";

		/// <summary>
		/// In GetAllTokenNumberTypeVariations, a roman-numeral reading whose value exceeds this is
		/// dropped whenever the token has another supported reading.
		/// </summary>
		public const int RomanNumeralValueMaximum = 50;

		/// <summary>
		/// Created lazily by the Components property, so readers never see null.
		/// </summary>
		private NumberingComponents _components;

		/// <summary>
		/// One TokenNumbers per number group, in placeholder order, each holding every reading of
		/// that group; it is filled by BuildFormatVariations.
		/// </summary>
		private List<TokenNumbers> _numbers;

		/// <summary>
		/// Raw number text runs, split wherever a decoration appears; CompareText and
		/// ComparePartialText compare them position by position.
		/// </summary>
		private List<string> _texts;

		/// <summary>
		/// Backing field for FormatPrimitive, which falls back to Format when this is null or
		/// empty.
		/// </summary>
		private string _formatPrimitive;

		/// <summary>
		/// Maps each candidate format key to the combination of readings that produced it; created
		/// lazily.
		/// </summary>
		private TokenNumbersByTypeCache _tokenNumbersByType;

		protected NumberingComponents Components
		{
			get
			{
				return _components ?? (_components = new NumberingComponents());
			}
			set
			{
				_components = value;
			}
		}

		/// <summary>
		/// The input tokens with trailing ignored punctuation removed, or null when nothing was
		/// removed.
		/// </summary>
		public List<ISequentialTokenPlus> ComponentTokens { get; protected set; }

		public int KeywordCount
		{
			get
			{
				return Components.KeywordCount;
			}
		}

		public int FormatCount
		{
			get
			{
				return Components.FormatCount;
			}
		}

		public int NumberCount
		{
			get
			{
				return Components.NumberCount;
			}
		}

		protected List<TokenNumbers> Numbers
		{
			get
			{
				return _numbers ?? (_numbers = new List<TokenNumbers>());
			}
			set
			{
				_numbers = value;
			}
		}

		/// <summary>
		/// Set only by SelectAsFormat; until then it is null and the delegating comparison methods
		/// return their defaults.
		/// </summary>
		protected TokenNumbers NumbersSelected { get; set; }

		protected List<string> Texts
		{
			get
			{
				return _texts ?? (_texts = new List<string>());
			}
			set
			{
				_texts = value;
			}
		}

		public string Keyword { get; protected set; }

		public string Format { get; protected set; }

		/// <summary>
		/// The TokenNumbersByType key last passed to SelectAsFormat.
		/// </summary>
		public string FormatSelected { get; protected set; }

		public string FormatWithKeyword { get; protected set; }

		public string FormatPrimitive
		{
			get
			{
				if (string.IsNullOrEmpty(_formatPrimitive))
				{
					return Format;
				}

				return _formatPrimitive;
			}
			protected set
			{
				_formatPrimitive = value;
			}
		}

		public string FormatDecorations { get; protected set; }

		public string FormatDecorationsWithFiller { get; protected set; }

		protected string FormatDecorationsAsFormatString { get; set; }

		public bool FormatInconclusive { get; set; }

		public bool Hyphenated { get; set; }

		/// <summary>
		/// For the keyword constructor this is the raw format string; for the token constructor it
		/// is the label with the leading keyword, enclosing punctuation and unneeded periods
		/// stripped.
		/// </summary>
		public string NumberUndecorated { get; set; }

		/// <summary>
		/// Also true before any decorations are built, because FormatDecorations is then null.
		/// </summary>
		public bool NumberIsUndecorated
		{
			get
			{
				return string.IsNullOrEmpty(FormatDecorations);
			}
		}

		public string TrailingPunctuationRemoved { get; protected set; }

		/// <summary>
		/// Least significant number of the selected reading; it stays 0 until SelectAsFormat runs.
		/// </summary>
		public decimal Value { get; protected set; }

		/// <summary>
		/// Total of all components of the selected reading, which differs from Value for multi-part
		/// numbers; GetDifference uses it in that case.
		/// </summary>
		public decimal ValueOfComponentsCombined { get; protected set; }

		public TokenNumbersByTypeCache TokenNumbersByType
		{
			get
			{
				return _tokenNumbersByType ?? (_tokenNumbersByType = new TokenNumbersByTypeCache());
			}
			set
			{
				_tokenNumbersByType = value;
			}
		}

		/// <summary>
		/// Builds an already-known numbering with no components or candidate readings, so
		/// NumbersSelected stays null and Value stays 0.
		/// </summary>
		public TokenNumbering(string keyword, string format)
		{
			if (string.IsNullOrEmpty(keyword))
			{
				throw new ArgumentNullException(keyword);
			}

			if (string.IsNullOrEmpty(format))
			{
				throw new ArgumentNullException(format);
			}

			// Keyword must be assigned before the BuildFormat calls below, because BuildFormat
			// reads it to form FormatWithKeyword.
			Keyword = keyword;
			Format = BuildFormat(format, false);
			FormatWithKeyword = BuildFormat(format, true);
			NumberUndecorated = format;
		}

		/// <summary>
		/// Parses the tokens of a label. It starts in the inconclusive state and leaves it only
		/// when exactly one candidate reading exists, because BuildFormatVariations then selects
		/// that reading.
		/// </summary>
		public TokenNumbering(List<ISequentialTokenPlus> tokens, HashSet<char> trailingPunctuationIgnored)
		{
			if (tokens == null || tokens.Count == 0)
			{
				throw new ArgumentNullException("tokens");
			}

			Keyword = KeywordNone;
			Format = "Inconclusive";
			FormatWithKeyword = "Inconclusive";
			FormatInconclusive = true;
			// Computed from the untrimmed tokens, dropping a single final period before
			// classification.
			FormatPrimitive = GetPrimitiveFormat(tokens, true);
			NumberUndecorated = GetNumberUndecorated(tokens);
			BuildFormatVariations(tokens, trailingPunctuationIgnored);
		}

		/// <summary>
		/// Returns format unchanged unless includeKeyword is set and both strings are non-empty;
		/// for example, Keyword "Section" with format "X" gives "Section X".
		/// </summary>
		protected string BuildFormat(string format, bool includeKeyword)
		{
			return string.IsNullOrEmpty(format) || string.IsNullOrEmpty(Keyword) || !includeKeyword
				? format
				: string.Format("{0} {1}", Keyword, format);
		}

		/// <summary>
		/// Null or empty text counts as letters-or-digits only and returns true.
		/// </summary>
		public static bool HasLettersOrDigitsOnly(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				foreach (char c in text)
				{
					if (!char.IsLetterOrDigit(c))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Scans backwards to find where the run of trailing punctuation tokens begins. When that
		/// run starts at index 0, so that every token is punctuation, the original list is returned
		/// untouched; when nothing is trailing, the same list instance is returned.
		/// </summary>
		private List<ISequentialTokenPlus> GetTokensWithoutTrailingPunctuation(List<ISequentialTokenPlus> tokens)
		{
			List<ISequentialTokenPlus> tokensCleaned = tokens;
			if (tokens != null && tokens.Count > 0)
			{
				int trailingTokenIndex = -1;
				for (int tokenIndex = tokens.Count - 1; tokenIndex >= 0; tokenIndex--)
				{
					if (!tokens[tokenIndex].Text.IsPunctuation())
					{
						break;
					}

					trailingTokenIndex = tokenIndex;
				}

				if (trailingTokenIndex > 0)
				{
					tokensCleaned = new List<ISequentialTokenPlus>(tokens);
					tokensCleaned.RemoveRange(trailingTokenIndex, tokens.Count - trailingTokenIndex);
				}
			}

			return tokensCleaned;
		}

		/// <summary>
		/// Removes the tokens that make up the trailing text cut from tokensAsString, walking
		/// backwards. Each token whose text is contained in the remaining suffix is removed, and
		/// its length is taken off the count of characters still to remove. For example, "2.)"
		/// trimmed to "2" leaves ".)" to remove: ")" is removed (1 left, suffix "."), then "." is
		/// removed (0 left), giving ["2"].
		/// </summary>
		private List<ISequentialTokenPlus> GetComponentsListTokens(List<ISequentialTokenPlus> tokens, string tokensAsString, string tokensAfterPunctuationRemoved)
		{
			List<ISequentialTokenPlus> tokensCleaned = null;
			if (tokens != null)
			{
				tokensCleaned = new List<ISequentialTokenPlus>(tokens);
				if (!string.IsNullOrEmpty(tokensAsString) && !string.IsNullOrEmpty(tokensAfterPunctuationRemoved) && tokensAsString.Length != tokensAfterPunctuationRemoved.Length)
				{
					int charsToRemove = tokensAsString.Length - tokensAfterPunctuationRemoved.Length;
					string trailingPunctuation = tokensAsString.Substring(tokensAfterPunctuationRemoved.Length, charsToRemove);
					for (int tokenIndex = tokensCleaned.Count - 1; tokenIndex >= 0 && charsToRemove > 0; tokenIndex--)
					{
						// Tokens that do not match are skipped and do not stop the walk, so a
						// match further left can still be removed.
						if (trailingPunctuation.Contains(tokensCleaned[tokenIndex].Text))
						{
							charsToRemove -= tokensCleaned[tokenIndex].Text.Length;
							tokensCleaned.RemoveAt(tokenIndex);
							trailingPunctuation = trailingPunctuation.Substring(0, charsToRemove);
						}
					}
				}
			}

			return tokensCleaned;
		}

		/// <summary>
		/// Classifies each token of the label, after trailing ignored characters are removed, as
		/// Keyword, Format, FormatInterior or Number, and adds the results to Components. Number
		/// text is also collected into Texts and Format text into FormatDecorations. It returns the
		/// input tokens minus the trailing punctuation and reports that punctuation through the ref
		/// parameter.
		/// </summary>
		public List<ISequentialTokenPlus> BuildComponentsList(List<ISequentialTokenPlus> tokens, HashSet<char> trailingPunctuationIgnored, ref string trailingPunctuationRemoved)
		{
			List<ISequentialTokenPlus> tokensCleaned = null;
			if (tokens != null && tokens.Count > 0)
			{
				string combinedTokenText = tokens.GetCombinedText(" ", null, null, true, true).TrimSafe();
				string tokenTextWithoutTrailingPunctuation = combinedTokenText;
				if (trailingPunctuationIgnored != null)
				{
					tokenTextWithoutTrailingPunctuation = tokenTextWithoutTrailingPunctuation.RemoveTrailingCharacters(trailingPunctuationIgnored);

					// for storage purposes remove the text as well
					if (combinedTokenText.Length != tokenTextWithoutTrailingPunctuation.Length)
					{
						trailingPunctuationRemoved = combinedTokenText.Substring(
							tokenTextWithoutTrailingPunctuation.Length, combinedTokenText.Length - tokenTextWithoutTrailingPunctuation.Length);
					}
				}

				tokensCleaned = GetComponentsListTokens(tokens, combinedTokenText, tokenTextWithoutTrailingPunctuation);

				// The label is re-tokenized from its combined text, so the component tokens come
				// from the number tokenizer and not from the caller's tokens.
				List<ISequentialToken> tokenizationResult = TokenNumber.TokenizeThis(tokenTextWithoutTrailingPunctuation);
				if (tokenizationResult != null)
				{
					StringBuilder textSubTotal = new StringBuilder();
					StringBuilder decorations = new StringBuilder();
					for (int tokenIndex = 0; tokenIndex < tokenizationResult.Count; tokenIndex++)
					{
						ISequentialToken tokenizationToken = tokenizationResult[tokenIndex];
						if (tokenizationToken != null)
						{
							if (TokenNumber.IsNumberingKeyword(tokenizationToken, tokenIndex, tokenizationResult.Count))
							{
								Components.Add(new NumberingComponent(tokenizationToken, NumberingComponent.ComponentType.Keyword));
							}
							else if (!HasLettersOrDigitsOnly(tokenizationToken.Text) && !tokenizationToken.HasCategory(TokenNumber.CategoriesWithNonLettersOrDigits))
							{
								NumberingComponent.ComponentType componentType = NumberingComponent.ComponentType.Format;
								// An ignored punctuation character is dropped when it is last or
								// is followed by punctuation. Otherwise it is kept as a
								// FormatInterior separator, which is not added to
								// FormatDecorations. For example, "2.1" with '.' ignored yields
								// Texts ["2","1"] and empty FormatDecorations.
								if (tokenizationToken.Text.IsCharacter(trailingPunctuationIgnored))
								{
									ISequentialToken nextToken = tokenizationToken.Next;
									if (nextToken == null || nextToken.Text.IsPunctuation() || tokenIndex == tokenizationResult.Count - 1)
									{
										continue;
									}

									componentType = NumberingComponent.ComponentType.FormatInterior;
								}

								Components.Add(new NumberingComponent(tokenizationToken, componentType));

								if (componentType == NumberingComponent.ComponentType.Format)
								{
									decorations.Append(tokenizationToken.Text);
								}

								// A decoration ends the current run of number text, so each Texts
								// entry is the text between decorations.
								if (textSubTotal.Length > 0)
								{
									if (componentType == NumberingComponent.ComponentType.Format ||
										componentType == NumberingComponent.ComponentType.FormatInterior)
									{
										this.Texts.Add(textSubTotal.ToString());
										textSubTotal.Clear();
									}
								}

								if (StringHelper.HyphenStrings.Contains(tokenizationToken.Text))
								{
									Hyphenated = true;
								}
							}
							else
							{
								Components.Add(new NumberingComponent(tokenizationToken, NumberingComponent.ComponentType.Number));
								textSubTotal.Append(tokenizationToken.Text);
							}
						}
					}

					// Decorations are stored as one concatenated string with no separators, which
					// StripDecorations later matches character by character.
					FormatDecorations = decorations.Length == 0 ? string.Empty : decorations.ToString();
					// Flushes the final number run, which has no decoration after it.
					if (textSubTotal.Length > 0)
					{
						this.Texts.Add(textSubTotal.ToString());
					}
				}
			}

			return tokensCleaned;
		}

		/// <summary>
		/// With no tokens this returns "Inconclusive"; otherwise the primitive type is taken from
		/// the combined text, with at most one final period removed when requested.
		/// </summary>
		public string GetPrimitiveFormat(List<ISequentialTokenPlus> tokens, bool removeTrailingPeriods)
		{
			if (tokens != null && tokens.Count > 0)
			{
				string combinedText = tokens.GetCombinedText(" ", null, null, true, true);
				if (removeTrailingPeriods && combinedText.EndsWith("."))
				{
					combinedText = combinedText.Substring(0, combinedText.Length - 1);
				}

				return TokenNumber.GetPrimitiveType(combinedText);
			}

			return "Inconclusive";
		}

		/// <summary>
		/// Drops a leading numbering keyword and then strips decorations through the string
		/// overload. A single token is re-tokenized first so that a keyword embedded in its text
		/// can be found; for several tokens a copy is changed so the caller's list is left as it
		/// was.
		/// </summary>
		public string GetNumberUndecorated(List<ISequentialTokenPlus> tokens)
		{
			if (tokens != null && tokens.Count > 0)
			{
				if (tokens.Count == 1)
				{
					List<ISequentialToken> sequenceTokenized = TokenNumber.TokenizeThis(tokens[0].Text);
					if (sequenceTokenized != null && sequenceTokenized.Count > 0)
					{
						if (TokenNumber.IsNumberingKeyword(sequenceTokenized[0], 0, sequenceTokenized.Count))
						{
							sequenceTokenized.RemoveAt(0);
						}
					}

					return GetNumberUndecorated(sequenceTokenized.Cast<IToken>().GetCombinedText(" ", null, null, true, true));
				}

				List<ISequentialTokenPlus> tokensCloned = new List<ISequentialTokenPlus>(tokens);
				if (TokenNumber.IsNumberingKeyword(tokensCloned[0], 0, tokensCloned.Count))
				{
					tokensCloned.RemoveAt(0);
				}

				return GetNumberUndecorated(tokensCloned.Cast<IToken>().GetCombinedText(" ", null, null, true, true));
			}

			return "Inconclusive";
		}

		/// <summary>
		/// Removes enclosing punctuation characters and any period that is last or followed by
		/// punctuation, keeping inner periods. For example, "2.1." gives "2.1", and "2..1" gives
		/// "2.1" because the first period is followed by another period.
		/// </summary>
		public string GetNumberUndecorated(string number)
		{
			if (!string.IsNullOrEmpty(number))
			{
				StringBuilder numberUndecorated = new StringBuilder();
				for (int charIndex = 0; charIndex < number.Length; charIndex++)
				{
					char ch = number[charIndex];
					if (!StringHelper.EnclosingPunctuationCharacters.ContainsKey(ch))
					{
						bool periodToSkip = false;
						if (char.IsPunctuation(ch) && ch == '.')
						{
							// The lookahead reads the raw next character, so a period before a
							// removed enclosing character is also dropped.
							periodToSkip = charIndex == number.Length - 1 || char.IsPunctuation(number[charIndex + 1]);
						}

						if (!periodToSkip)
						{
							numberUndecorated.Append(ch);
						}
					}
				}

				return numberUndecorated.ToString();
			}

			return "Inconclusive";
		}

		/// <summary>
		/// Creates one TokenNumber for each supported category of the token. "Word" is dropped
		/// whenever a numeric-looking category is present, and a large roman-numeral reading is
		/// dropped when other readings exist. A token with no supported category yields an empty
		/// list, and an empty list makes the cartesian product in BuildFormatVariations produce no
		/// keys at all.
		/// </summary>
		protected static TokenNumbers GetAllTokenNumberTypeVariations(ISequentialToken token)
		{
			TokenNumbers tokenNumbersForToken = null;
			if (token != null)
			{
				tokenNumbersForToken = new TokenNumbers();
				HashSet<string> categories = new HashSet<string>(token.Categories.Intersect(TokenNumber.CategoriesSupported));
				if (categories.Contains("RomanNumeral") ||
					categories.Contains("SingleLetter") ||
					categories.Contains("RepeatingLetter") ||
					categories.Contains("CardinalNumber"))
				{
					categories.Remove("Word");
				}

				foreach (string category in categories)
				{
					if (!string.IsNullOrEmpty(category))
					{
						TokenNumber tokenNumberForCategory = new TokenNumber(token, category);
						switch (category)
						{
							case "RomanNumeral":
								if (tokenNumberForCategory.Value > RomanNumeralValueMaximum && categories.Count != 1)
								{
									// Inside the switch this continues the foreach, skipping the
									// Add for this category.
									continue;
								}

								tokenNumbersForToken.Add(tokenNumberForCategory);
								break;

							case "CardinalNumber":
								tokenNumberForCategory.MultiComponentNumberCategoryDetected = true;
								tokenNumbersForToken.Add(tokenNumberForCategory);
								break;

							default:
								tokenNumbersForToken.Add(tokenNumberForCategory);
								break;
						}
					}
				}
			}

			return tokenNumbersForToken;
		}

		/// <summary>
		/// Builds a composite format string in which each number group becomes "{n}" and
		/// decorations are copied literally, while keyword tokens are collected into keywordTokens
		/// and left out. Each group's readings are appended to tokenNumbersList in the same order
		/// as the placeholders. For example, components 2 . 1 with '.' as a decoration give
		/// "{0}.{1}".
		/// </summary>
		protected static string BuildFormatAsFormatString(
			NumberingComponents components,
			List<TokenNumbers> tokenNumbersList,
			List<ISequentialToken> keywordTokens)
		{
			StringBuilder format = new StringBuilder();
			int componentIndex = 0;
			if (components != null && components.Count > 0)
			{
				int c = 0;
				bool skipSpace = false;
				while (c < components.Count)
				{
					// A space is written before the component that follows a number group ended by
					// whitespace.
					if (skipSpace)
					{
						format.Append(" ");
						skipSpace = false;
					}

					NumberingComponent component = components[c];
					switch (component.Type)
					{
						case NumberingComponent.ComponentType.Keyword:
							if (keywordTokens != null)
							{
								keywordTokens.Add(component.Token);
							}

							c++;
							break;
						case NumberingComponent.ComponentType.Format:
							format.Append(component.Token.Text);
							c++;
							break;
						case NumberingComponent.ComponentType.FormatInterior:
							format.Append(component.Token.Text);
							c++;
							break;
						case NumberingComponent.ComponentType.Number:

							// next check to see whether the format decorations are separated by whitespace
							// we want the whole number even if it has whitespace separators throughout such as "2 . 1 . 7"
							List<ISequentialToken> numbersWithWhitespace = new List<ISequentialToken>();
							// Consecutive Number components are merged into one group. A following
							// Number that has whitespace after it is not consumed and starts the
							// next group instead.
							do
							{
								numbersWithWhitespace.Add(component.Token);
								c++;
								if (c >= components.Count)
								{
									break;
								}

								component = components[c];
								if (component.Type == NumberingComponent.ComponentType.Number)
								{
									if (component.Token.HasWhiteSpaceAfter)
									{
										skipSpace = true;
										break;
									}
								}
							}
							while (component.Type == NumberingComponent.ComponentType.Number);

							ISequentialToken combinedNumberToken = numbersWithWhitespace[0];
							if (numbersWithWhitespace.Count > 1)
							{
								// A merged group is re-tokenized as a single string, and only its
								// first token is classified.
								List<ISequentialToken> combinedNumberTokenized =
									TokenNumber.TokenizeThis(numbersWithWhitespace.Cast<IToken>().GetCombinedText(" ", null, null, true, true));
								combinedNumberToken = combinedNumberTokenized[0];
							}

							if (tokenNumbersList != null)
							{
								tokenNumbersList.Add(GetAllTokenNumberTypeVariations(combinedNumberToken));
							}

							format.AppendFormat("{{{0}}}", componentIndex);
							componentIndex++;
							break;
						default:
							c++;
							break;
					}
				}
			}

			return format.ToString();
		}

		/// <summary>
		/// Standard LINQ cartesian product. For example, [[a,b],[x]] gives [a,x] and [b,x]; an
		/// empty outer list gives one empty sequence, and any empty inner list gives none. Each
		/// inner sequence is materialized once, so it is not re-enumerated for every accumulator
		/// element.
		/// </summary>
		private static IEnumerable<IEnumerable<T>> CartesianProduct<T>(IEnumerable<IEnumerable<T>> numbers)
		{
			IEnumerable<IEnumerable<T>> empty = new[] { Enumerable.Empty<T>() };

			return numbers.Aggregate(
				empty,
				(accumulator, sequence) =>
				{
					IList<T> enumerable = sequence as IList<T> ?? sequence.ToList();
					return accumulator.SelectMany(
						accseq => enumerable,
						(accseq, item) => accseq.Concat(new[] { item }));
				});
		}

		private static IEnumerable<IEnumerable<TokenNumber>> GetTokenNumbersCartesianProduct(IEnumerable<IEnumerable<TokenNumber>> numbers)
		{
			return CartesianProduct(numbers);
		}

		/// <summary>
		/// True only for the exact, case-sensitive string "Inconclusive".
		/// </summary>
		public static bool IsFormatInconclusive(string type)
		{
			if (type != "Inconclusive")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads the scale of Value, which is bits 16 to 23 of the decimal's flags word (byte 2 on
		/// little-endian machines). For example, 2.10m gives 2 and 2.1m gives 1.
		/// </summary>
		public int GetNumberOfDecimalPlaces()
		{
			int[] bits = decimal.GetBits(Value);
			byte[] bytes = BitConverter.GetBytes(bits[3]);
			return bytes[2];
		}

		/// <summary>
		/// Returns -1 when either side is inconclusive or has value -1, or when the two are
		/// incompatible and compareValuesOnly is false. Combined component values are compared
		/// instead of Value only when both sides are multi-part, meaning Value differs from the
		/// combined value.
		/// </summary>
		public decimal GetDifference(TokenNumbering thatNumberingFormat, bool getDifferenceAsInteger = true, bool compareValuesOnly = false)
		{
			decimal difference = decimal.MinusOne;
			if (!FormatInconclusive && !thatNumberingFormat.FormatInconclusive && Value != decimal.MinusOne && thatNumberingFormat.Value != decimal.MinusOne)
			{
				TokenNumber.Incompatibilities incompatibilities = GetIncompatibilities(thatNumberingFormat);
				if (compareValuesOnly || incompatibilities == TokenNumber.Incompatibilities.None)
				{
					difference = Value - thatNumberingFormat.Value;
					if (Value != ValueOfComponentsCombined && thatNumberingFormat.Value != thatNumberingFormat.ValueOfComponentsCombined)
					{
						difference = ValueOfComponentsCombined - thatNumberingFormat.ValueOfComponentsCombined;
					}

					// A fractional difference is scaled to whole units of the last decimal place.
					// Same scale: 2.3 vs 2.1 gives 23 - 21 = 2. Different scales: 2.3 vs 2.25
					// gives 23.0 - 22.50 = 0.50, whose scale 2 turns it into 50.
					if (getDifferenceAsInteger)
					{
						decimal absDifference = Math.Abs(difference);
						if (absDifference > decimal.Zero && absDifference < decimal.One)
						{
							int[] thisBits = decimal.GetBits(Value);
							byte[] thisBytes = BitConverter.GetBytes(thisBits[3]);
							byte thisDecimals = thisBytes[2];

							int[] thatBits = decimal.GetBits(thatNumberingFormat.Value);
							byte[] thatBytes = BitConverter.GetBytes(thatBits[3]);
							byte thatDecimals = thatBytes[2];

							if (thisDecimals == thatDecimals)
							{
								difference = Value * (decimal)Math.Pow(10, thisDecimals) - thatNumberingFormat.Value * (decimal)Math.Pow(10, thatDecimals);
							}
							else
							{
								difference = Value * (decimal)Math.Pow(10, thisDecimals) - thatNumberingFormat.Value * (decimal)Math.Pow(10, thisDecimals);

								int[] differenceBits = decimal.GetBits(difference);
								byte[] differenceBytes = BitConverter.GetBytes(differenceBits[3]);
								byte differenceDecimals = differenceBytes[2];

								difference = difference * (decimal)Math.Pow(10, differenceDecimals);
							}
						}
					}
				}
			}

			return difference;
		}

		/// <summary>
		/// Compares the selected readings of both numberings; it returns Incompatible until this
		/// instance has a selection.
		/// </summary>
		public TextComparison.ComparisonResult GetPlacement(TokenNumbering thatNumbering)
		{
			TextComparison.ComparisonResult placement = TextComparison.ComparisonResult.Incompatible;
			if (thatNumbering != null && NumbersSelected != null)
			{
				placement = NumbersSelected.GetPlacement(thatNumbering.NumbersSelected);
			}

			return placement;
		}

		/// <summary>
		/// Delegates to the selected readings, passing a fixed step of 1; it is false without a
		/// selection.
		/// </summary>
		public bool IsCascading(TokenNumbering thatNumbering, bool includeEqualValues = true)
		{
			bool retVal = false;
			if (thatNumbering != null && NumbersSelected != null)
			{
				retVal = NumbersSelected.IsCascading(thatNumbering.NumbersSelected, includeEqualValues, 1);
			}

			return retVal;
		}

		public bool IsCascadingChildWithStartingValue(TokenNumbering thatNumbering)
		{
			bool retVal = false;
			if (thatNumbering != null && NumbersSelected != null)
			{
				retVal = NumbersSelected.IsCascadingChildWithStartingValue(thatNumbering.NumbersSelected);
			}

			return retVal;
		}

		public bool HasCategory(string category)
		{
			bool isCategoryMet = false;
			if (NumbersSelected != null && !string.IsNullOrEmpty(category))
			{
				isCategoryMet = NumbersSelected.HasCategory(category);
			}

			return isCategoryMet;
		}

		/// <summary>
		/// True when both have the same number of text runs and each pair matches, where a pair
		/// with an empty side is skipped. Two numberings with no runs count as equal, and differing
		/// run counts give false.
		/// </summary>
		public bool CompareText(TokenNumbering numberFormat, StringComparison comparisonType)
		{
			if (numberFormat != null && this.Texts.Count == numberFormat.Texts.Count)
			{
				for (int keywordIndex = 0; keywordIndex < this.Texts.Count; keywordIndex++)
				{
					string thisText = this.Texts[keywordIndex];
					string thatText = numberFormat.Texts[keywordIndex];
					if (!string.IsNullOrEmpty(thisText) && !string.IsNullOrEmpty(thatText) && string.Compare(thisText, thatText, comparisonType) != 0)
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// True as soon as any aligned pair shares a prefix, with the shorter text as the prefix;
		/// for example, "12" vs "1" matches. Empty runs are skipped.
		/// </summary>
		public bool ComparePartialText(TokenNumbering numberFormat, StringComparison comparisonType)
		{
			if (numberFormat != null && this.Texts.Count == numberFormat.Texts.Count)
			{
				for (int keywordIndex = 0; keywordIndex < this.Texts.Count; keywordIndex++)
				{
					string thisText = this.Texts[keywordIndex];
					string thatText = numberFormat.Texts[keywordIndex];
					if (!string.IsNullOrEmpty(thisText) && !string.IsNullOrEmpty(thatText))
					{
						if (thisText.Length > thatText.Length)
						{
							if (thisText.StartsWith(thatText, comparisonType))
							{
								return true;
							}
						}
						else
						{
							if (thatText.StartsWith(thisText, comparisonType))
							{
								return true;
							}
						}
					}
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Uses FormatPrimitive, so numberings built by the keyword constructor compare their
		/// Format instead.
		/// </summary>
		public bool ComparePrimitiveFormat(TokenNumbering numberFormat, StringComparison comparisonType)
		{
			if (numberFormat != null)
			{
				string thisPrimativeFormat = this.FormatPrimitive;
				string thatPrimativeFormat = numberFormat.FormatPrimitive;
				if (!string.IsNullOrEmpty(thisPrimativeFormat) && !string.IsNullOrEmpty(thatPrimativeFormat) &&
					string.Compare(thisPrimativeFormat, thatPrimativeFormat, comparisonType) == 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when either primitive format begins with the other, compared over the shorter
		/// length.
		/// </summary>
		public bool ComparePrimitivePartialFormat(TokenNumbering numberFormat, StringComparison comparisonType)
		{
			if (numberFormat != null)
			{
				string thisPrimativeFormat = this.FormatPrimitive;
				string thatPrimativeFormat = numberFormat.FormatPrimitive;
				if (!string.IsNullOrEmpty(thisPrimativeFormat) && !string.IsNullOrEmpty(thatPrimativeFormat))
				{
					if (thisPrimativeFormat.Length > thatPrimativeFormat.Length)
					{
						if (thisPrimativeFormat.StartsWith(thatPrimativeFormat, comparisonType))
						{
							return true;
						}
					}
					else
					{
						if (thatPrimativeFormat.StartsWith(thisPrimativeFormat, comparisonType))
						{
							return true;
						}
					}
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// A null argument gives Unknown, but an instance with no selection reports None whatever
		/// the other side is.
		/// </summary>
		public TokenNumber.Incompatibilities GetIncompatibilities(TokenNumbering thoseNumbers)
		{
			TokenNumber.Incompatibilities incompatible = TokenNumber.Incompatibilities.None;
			if (thoseNumbers == null)
			{
				incompatible = TokenNumber.Incompatibilities.Unknown;
			}
			else
			{
				if (NumbersSelected != null)
				{
					incompatible = NumbersSelected.GetIncompatibilities(thoseNumbers.NumbersSelected);
				}
			}

			return incompatible;
		}

		/// <summary>
		/// Among the format keys present in both maps with compatible readings, it finds the key
		/// where this side's value minus the other side's least significant number has the smallest
		/// magnitude. It returns that key and the signed difference; ties keep the first key met.
		/// When no key qualifies it returns "Inconclusive" and -1.
		/// </summary>
		public string GetFormatWithLeastValueDifference(TokenNumbering thatNumberFormat, out decimal valueDifference)
		{
			string format = "Inconclusive";
			valueDifference = decimal.MinusOne;
			if (thatNumberFormat != null)
			{
				decimal largestDifference = decimal.MaxValue;
				foreach (KeyValuePair<string, TokenNumbers> pair in thatNumberFormat.TokenNumbersByType)
				{
					TokenNumbers thisTokenNumbers = TokenNumbersByType.GetNumbers(pair.Key);
					decimal thatTotal;
					if (thisTokenNumbers != null && thisTokenNumbers.GetIncompatibilities(pair.Value) == TokenNumber.Incompatibilities.None)
					{
						if (TokenNumbersByType.GetValue(pair.Key, out thatTotal))
						{
							decimal diffSignificant = thatTotal - pair.Value.GetLeastSignificantNumber();
							decimal absDifference = Math.Abs(diffSignificant);
							if (absDifference < largestDifference)
							{
								largestDifference = absDifference;
								valueDifference = diffSignificant;
								format = pair.Key;
							}
						}
					}
				}
			}

			return format;
		}

		/// <summary>
		/// Tries every pairing of the two maps whatever their keys, skipping entries whose least
		/// significant number is -1 and pairs that are incompatible. It records this side's key
		/// whenever this value minus that value equals an allowed difference. The break only leaves
		/// the loop over allowed differences, so the last matching pairing wins.
		/// </summary>
		public string GetFormatWithSpecifiedValueDifference(TokenNumbering thatNumberFormat, out decimal valueDifference, params decimal[] differencesAllowed)
		{
			string format = "Inconclusive";
			valueDifference = decimal.MinusOne;
			if (thatNumberFormat != null)
			{
				foreach (KeyValuePair<string, TokenNumbers> pair in thatNumberFormat.TokenNumbersByType)
				{
					decimal diffSignificant = pair.Value.GetLeastSignificantNumber();
					if (diffSignificant != decimal.MinusOne)
					{
						foreach (KeyValuePair<string, TokenNumbers> pair1 in this.TokenNumbersByType)
						{
							decimal thisTotal = pair1.Value.GetLeastSignificantNumber();
							if (thisTotal != decimal.MinusOne)
							{
								TokenNumber.Incompatibilities incompatibilityResult = pair.Value.GetIncompatibilities(pair1.Value);

								// category names don't really matter when finding enough evidence to pass a threshold
								if (incompatibilityResult == TokenNumber.Incompatibilities.None)
								{
									decimal difference = thisTotal - diffSignificant;
									foreach (decimal differenceAllowed in differencesAllowed)
									{
										if (difference == differenceAllowed)
										{
											format = pair1.Key;
											valueDifference = difference;
											break;
										}
									}
								}
							}
						}
					}
				}
			}

			return format;
		}

		/// <summary>
		/// Takes the smallest-magnitude least-significant difference over every pairing of the two
		/// maps, with no key matching or compatibility check. It returns -1 when either map is
		/// empty.
		/// </summary>
		public decimal GetSmallestDifferenceForInconclusiveFormat(TokenNumbering thatNumberFormat)
		{
			decimal valueDifference = decimal.MinusOne;
			if (thatNumberFormat != null)
			{
				decimal largestDifference = decimal.MaxValue;
				foreach (TokenNumbers thisNumbers in this.TokenNumbersByType.Values)
				{
					foreach (TokenNumbers thatNumbers in thatNumberFormat.TokenNumbersByType.Values)
					{
						decimal diffSignificant = thisNumbers.GetLeastSignificantNumberDifference(thatNumbers);
						decimal absDifference = Math.Abs(diffSignificant);
						if (absDifference < largestDifference)
						{
							largestDifference = absDifference;
							valueDifference = diffSignificant;
						}
					}
				}
			}

			return valueDifference;
		}

		/// <summary>
		/// Commits to one candidate reading; an unknown key returns false and leaves all state
		/// unchanged. FormatInconclusive becomes true only if the key is literally "Inconclusive".
		/// </summary>
		public bool SelectAsFormat(string format)
		{
			bool formatSelected = false;
			TokenNumbers numbers = TokenNumbersByType.GetNumbers(format);
			if (numbers != null)
			{
				this.FormatSelected = format;
				this.NumbersSelected = numbers;
				this.Format = BuildFormat(format, false);
				this.FormatWithKeyword = BuildFormat(format, true);
				this.Value = numbers.GetLeastSignificantNumber();
				this.ValueOfComponentsCombined = numbers.GetTotalNumber();
				this.FormatInconclusive = IsFormatInconclusive(format);
				formatSelected = true;
			}

			return formatSelected;
		}

		/// <summary>
		/// Fills every placeholder with the same filler, so "{0}.{1}" with "Number" gives
		/// "Number.Number". FormatDecorationsAsFormatString must already be built, and an empty
		/// list or filler gives an empty string.
		/// </summary>
		protected string GetFormatDecorationsWithFiller(List<TokenNumbers> tokenNumbers, string fillerText)
		{
			string formatDecoratedWithFiller = string.Empty;
			if (tokenNumbers != null && tokenNumbers.Count > 0 && !string.IsNullOrEmpty(fillerText))
			{
				object[] parameters = new object[tokenNumbers.Count];
				for (int tokenNumberIndex = 0; tokenNumberIndex < tokenNumbers.Count(); tokenNumberIndex++)
				{
					parameters[tokenNumberIndex] = fillerText;
				}

				formatDecoratedWithFiller = string.Format(FormatDecorationsAsFormatString, parameters);
			}

			return formatDecoratedWithFiller;
		}

		/// <summary>
		/// Runs the whole parse in order: classify components, build the format string and the
		/// per-group readings, derive the filler form and keyword, then add one TokenNumbersByType
		/// entry per combination of readings. It returns true once the format string is non-empty.
		/// </summary>
		public bool BuildFormatVariations(List<ISequentialTokenPlus> tokens, HashSet<char> trailingPunctuationIgnored)
		{
			bool componentsListBuilt = false;

			// Build components minus punctuation and calculate trailing punctuation removed
			string trailingPunctuationRemoved = string.Empty;
			ComponentTokens = BuildComponentsList(tokens, trailingPunctuationIgnored, ref trailingPunctuationRemoved);
			TrailingPunctuationRemoved = trailingPunctuationRemoved;
			// An equal count means no trailing token was removed, which is recorded as null.
			if (ComponentTokens.Count == tokens.Count)
			{
				ComponentTokens = null;
			}

			// Build various formats sans punctuation
			if (Components != null && Components.Count > 0)
			{
				List<TokenNumbers> numbers = new List<TokenNumbers>();
				List<ISequentialToken> keywordTokens = new List<ISequentialToken>();
				FormatDecorationsAsFormatString = BuildFormatAsFormatString(Components, numbers, keywordTokens);
				FormatDecorationsWithFiller = GetFormatDecorationsWithFiller(numbers, "Number");
				this.Numbers = numbers;
				if (keywordTokens.Count > 0)
				{
					Keyword = keywordTokens.Cast<IToken>().GetCombinedText(" ", null, null, true, true);
				}

				if (!string.IsNullOrEmpty(this.FormatDecorationsAsFormatString))
				{
					IEnumerable<IEnumerable<TokenNumber>> cartesianProductTokenNumbers = GetTokenNumbersCartesianProduct(numbers);
					if (cartesianProductTokenNumbers != null)
					{
						foreach (IEnumerable<TokenNumber> tokenNumbers in cartesianProductTokenNumbers)
						{
							// Each combination is formatted into the placeholder string through
							// its TokenNumber values' string forms, and the result becomes the
							// key. For example, a first group read two ways and a second read one
							// way give two keys.
							TokenNumbers tokenNumberList = new TokenNumbers(); tokenNumberList.AddRange(tokenNumbers);
							object[] tokenNumberArray = tokenNumberList.ToArray();
							string tokenNumberFormat = BuildFormat(string.Format(this.FormatDecorationsAsFormatString, tokenNumberArray), false);

							this.TokenNumbersByType.Add(tokenNumberFormat, tokenNumberList);
						}

						componentsListBuilt = true;
					}
				}
			}

			// Select as default/key format
			if (TokenNumbersByType.Count == 1)
			{
				SelectAsFormat(TokenNumbersByType.Keys.First());
			}

			return componentsListBuilt;
		}

		/// <summary>
		/// Removes decoration characters from the end backwards, taking for each one the nearest
		/// match at or before the current search limit. For example, FormatDecorations "()" applied
		/// to "(2)" removes ')' and then '(' to give "2". The limit moves back by one character per
		/// removal.
		/// </summary>
		public string StripDecorations(string format)
		{
			if (!string.IsNullOrEmpty(format))
			{
				int formatIndex = format.Length - 1;
				for (int decorationIndex = FormatDecorations.Length - 1; decorationIndex >= 0; decorationIndex--)
				{
					for (int ithIndex = formatIndex; ithIndex >= 0; ithIndex--)
					{
						if (format[ithIndex] == FormatDecorations[decorationIndex])
						{
							format = format.RemoveAt(ithIndex);
							formatIndex--;
							break;
						}
					}
				}
			}

			return format;
		}

		public static bool IsValidKeyword(string keyword)
		{
			return !string.IsNullOrEmpty(keyword) && keyword != KeywordNone;
		}

		public bool IsSpecialGroupValue()
		{
			// True only for a selection with exactly one number that reports itself as a special
			// group value.
			return NumbersSelected != null && NumbersSelected.Count == 1 && NumbersSelected[0].IsSpecialGroupValue();
		}

		public bool IsMultiComponentNumber()
		{
			return NumbersSelected != null && NumbersSelected.IsMultiComponentNumber();
		}

		/// <summary>
		/// Checks every candidate reading of every number group, not only the selected one. Any
		/// reading over the value or text-length limit fails the whole numbering, and having no
		/// groups passes.
		/// </summary>
		public bool MeetsValueAndLengthConstraints(int maximumNumberValue, int maximumTextLength)
		{
			if(this.Numbers.Count > 0)
			{
				foreach (TokenNumbers tokenNumbers in this.Numbers)
				{
					if (tokenNumbers != null)
					{
						foreach(TokenNumber tokenNumber in tokenNumbers)
						{
							if (tokenNumber != null)
							{
								if (tokenNumber.NumberComponentValueExceeds(maximumNumberValue))
								{
									return false;
								}

								if (tokenNumber.NumberComponentTextLengthExceeds(maximumTextLength))
								{
									return false;
								}
							}
						}
					}
				}
			}

			return true;
		}
	}
}
