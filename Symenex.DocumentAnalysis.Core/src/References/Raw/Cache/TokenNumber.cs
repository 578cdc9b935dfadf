/*
 * Models a single token that may hold a number, such as digits, dot numbers, Roman numerals,
 * letters or mixed text, as a value that can be compared with others. The TokenNumber constructor
 * derives everything from the token and a tokenizer category in a fixed order: components split
 * where the character type changes, the significant text, the supported category, the case, a
 * decimal value, a Category|Case type string and a character pattern found by tokenizing the text
 * again. TokenNumbers holds an ordered list of these. It compares two lists member by member,
 * through each member's GetIncompatibilities and its components' GetPlacement, to decide
 * placement, cascading and type compatibility. TokenNumber<TKey> groups such lists under a key.
 */
using Symenex.NaturalLanguageProcessor;
using Symenex.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using TokenizerCategoriesReference = Symenex.NaturalLanguageProcessor.TokenCategory;
using WordCases = Symenex.NaturalLanguageProcessor.TokenCategory;
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	/// <summary>
	/// Immutable from outside once built: the constructor computes every protected-set property,
	/// and only NumberComponents and MultiComponentNumberCategoryDetected can be changed later by
	/// callers.
	/// </summary>
	[DebuggerDisplay("{Type} {Text} {TypePrimitive} {Value}")]
	public class TokenNumber
	{
		/// <summary>
		/// Sentinel returned by every value and difference method when no value can be formed.
		/// Callers must compare against it rather than treat it as a real number.
		/// </summary>
		public const decimal InvalidValue = decimal.MinValue;

		public const string CategoryNotUsed = "None";

		/// <summary>
		/// Empty starting value for GetCase, so a category without case information yields an empty
		/// Case and BuildType then adds no separator.
		/// </summary>
		public const string CaseNotUsed = "";

		public const string CategorySeparator = "|";

		public const string CaseSeparator = "|";

		public const string TypeInconclusive = "Inconclusive";

		/// <summary>
		/// Only the token at index 0 of a retokenized text can be treated as a numbering keyword by
		/// IsNumberingKeyword.
		/// </summary>
		public const int KeywordPosition = 0;

		/// <summary>
		/// Default set for GetValueDifference(TokenNumber). Tokens in these categories that differ
		/// only in case still produce a difference.
		/// </summary>
		public static readonly HashSet<string> CategoriesAllowingCaseExceptions = new HashSet<string>()
		{
			TokenizerCategoriesReference.RomanNumeral
		};

		/// <summary>
		/// In GetPrimitiveType, a token in one of these categories contributes its category name
		/// instead of a per-character pattern.
		/// </summary>
		public static readonly HashSet<string> CategoriesWhereTheNumberIsThePrimitive = new HashSet<string>()
		{
			TokenizerCategoriesReference.CardinalNumber, TokenizerCategoriesReference.OrdinalNumber
		};

		/// <summary>
		/// Any category outside this set becomes TypeInconclusive in SetCategory, and
		/// SetTypeAndValueUsingCategory rejects it.
		/// </summary>
		public static readonly HashSet<string> CategoriesSupported = new HashSet<string>()
		{
			TokenizerCategoriesReference.Integer, TokenizerCategoriesReference.DotNumber, TokenizerCategoriesReference.RomanNumeral,
			TokenizerCategoriesReference.OrdinalNumber, TokenizerCategoriesReference.CardinalNumber,
			TokenizerCategoriesReference.SingleLetter, TokenizerCategoriesReference.RepeatingLetter, TokenizerCategoriesReference.Word,
			TokenizerCategoriesReference.MixedLettersAndDigits
		};

		public static readonly HashSet<string> NumberCategories = new HashSet<string>()
		{
			TokenizerCategoriesReference.Integer, TokenizerCategoriesReference.DotNumber, TokenizerCategoriesReference.RomanNumeral,
			TokenizerCategoriesReference.OrdinalNumber, TokenizerCategoriesReference.CardinalNumber
		};

		public static readonly HashSet<string> NumberMathCategories = new HashSet<string>()
		{
			TokenizerCategoriesReference.Integer, TokenizerCategoriesReference.Decimal
		};

		public static readonly HashSet<string> NumberAndTextCategories = new HashSet<string>()
		{
			TokenizerCategoriesReference.Word, TokenizerCategoriesReference.MixedLettersAndDigits
		};

		/// <summary>
		/// For these categories GetIncompatibilities also requires the same component count,
		/// compatible components and compatible component lengths.
		/// </summary>
		public static readonly HashSet<string> NumberLengthCriticalCategories = new HashSet<string>()
		{
			TokenizerCategoriesReference.DotNumber, TokenizerCategoriesReference.MixedLettersAndDigits,
			TokenizerCategoriesReference.RepeatingLetter, TokenizerCategoriesReference.Word
		};

		/// <summary>
		/// Starts as a copy of NumberAndTextCategories and then adds the two letter categories, so
		/// it holds four entries.
		/// </summary>
		public static readonly HashSet<string> TextCategories = new HashSet<string>(NumberAndTextCategories)
		{
			TokenizerCategoriesReference.SingleLetter,
			TokenizerCategoriesReference.RepeatingLetter
		};
		
		public static readonly HashSet<string> CategoriesWithNonLettersOrDigits = new HashSet<string>()
		{
			TokenizerCategoriesReference.DotNumber,
			TokenizerCategoriesReference.IntegerWithCommas
		};
		
		/// <summary>
		/// GetCase keeps only the token categories found in this set.
		/// </summary>
		public static readonly HashSet<string> CasesSupported = new HashSet<string>()
		{
			WordCases.Uppercase, WordCases.Lowercase, WordCases.Capitalized, WordCases.MixedCase
		};

		/// <summary>
		/// Backing field for NumberComponents, filled on first read if nothing was assigned.
		/// </summary>
		private TokenNumberComponents _numberComponents;

		/// <summary>
		/// The letter cases of the token (Uppercase, Lowercase, etc.) as it appears in the text.
		/// </summary>
		public string Case { get; protected set; }

		/// <summary>
		/// This is the category from the tokenizer when it is one that we support, 
		/// and Inconclusive otherwise.
		/// </summary>
		public string Category {get; protected set;}

		/// <summary>
		/// Never returns null: a null field, including one set to null through the setter, is
		/// replaced with an empty collection on the next read.
		/// </summary>
		public TokenNumberComponents NumberComponents
		{
			get
			{
				return _numberComponents ?? (_numberComponents = new TokenNumberComponents());
			}
			set
			{
				_numberComponents = value;
			}
		}
		
		/// <summary>
		/// Not set anywhere in this class. Callers set it, and TokenNumbers.IsMultiComponentNumber
		/// requires it on every member.
		/// </summary>
		public bool MultiComponentNumberCategoryDetected { get; set; }

		/// <summary>
		/// Everything but the last letter
		/// </summary>
		public string MostSignificantText { get; protected set; }

		/// <summary>
		/// The last letter
		/// </summary>
		public string LeastSignificantText { get; protected set; }

		/// <summary>
		/// The official decimal value of the number as interpreted by the system.
		/// </summary>
		public decimal Value { get; protected set; }

		/// <summary>
		/// The category, followed by the case when there is one.
		/// </summary>
		public string Type { get; protected set; }

		/// <summary>
		/// Character pattern from GetPrimitiveType. For example, a plain token "12b" contributes
		/// "DDl".
		/// </summary>
		public string TypePrimitive { get; protected set; }

		/// <summary>
		/// Reads the text through the IToken interface, so it works with whatever member that
		/// interface exposes on the token.
		/// </summary>
		public string Text { get { return ((IToken)Token).Text; } }
		public ISequentialToken Token { get; protected set; }

		/// <summary>
		/// Throws ArgumentException for a null token or empty text, so every later step can index
		/// Token.Text safely.
		/// </summary>
		public TokenNumber(ISequentialToken token, string category)
		{
			if (token == null || string.IsNullOrEmpty(token.Text))
			{
				throw new ArgumentException("token");
			}

			Token = token;
			// Uses the raw category argument, not the filtered Category property, so unsupported
			// categories are still split into components.
			NumberComponents = GetTokenNumberComponents(Token, category);

			// Must run before GetValue, because the letter and default branches of GetValue read
			// LeastSignificantText.
			SetSignificantText();
			// Category and Case must both be set before BuildType, which concatenates them.
			SetCategory(category);
			Case = GetCase(category);
			// Receives the raw category, so a category that SetCategory turned into Inconclusive
			// can still reach the default branch and take its value from the last character.
			Value = GetValue(token, category);
			Type = BuildType();
			TypePrimitive = GetPrimitiveType(token.Text);
		}
		
		/// <summary>
		/// Gives the category of one component. In a MixedLettersAndDigits token, a digit run
		/// becomes Integer and a letter run becomes Word. Every DotNumber piece becomes Integer.
		/// Any other category, or another character type in a mixed token, is passed through
		/// unchanged.
		/// </summary>
		protected static string GetTokenNumberComponentCategoryFromType(string category, TextComparison.CharacterType characterType)
		{
			string retval = category;

			if (!string.IsNullOrEmpty(category))
			{
				switch (category)
				{
					case TokenizerCategoriesReference.MixedLettersAndDigits:
						switch (characterType)
						{
							case TextComparison.CharacterType.Digit:
								retval = TokenizerCategoriesReference.Integer;
								break;
							case TextComparison.CharacterType.Letter:
								retval = TokenizerCategoriesReference.Word;
								break;
						}
						
						break;
					case TokenizerCategoriesReference.DotNumber:
						retval = TokenizerCategoriesReference.Integer;
						break;
				}
			}

			return retval;
		}

		/// <summary>
		/// Splits the token text into runs of the same character type, naming each run with
		/// GetTokenNumberComponentCategoryFromType. Example for "12a" with MixedLettersAndDigits:
		/// "12" is flushed as Integer when 'a' changes the type, then "a" is flushed as Word
		/// because it is the last character. A null token or empty category returns an empty
		/// collection.
		/// </summary>
		protected static TokenNumberComponents GetTokenNumberComponents(ISequentialToken token, string category)
		{
			StringBuilder currentText = new StringBuilder();
			TextComparison.CharacterType previousCharacterType = TextComparison.CharacterType.Unknown;
			TokenNumberComponents retval = new TokenNumberComponents();

			if (token != null && !string.IsNullOrEmpty(category))
			{
				char letter;
				TextComparison.CharacterType characterType;
				for (int i = 0; i < token.Text.Length; i++)
				{
					letter = token.Text[i];
					characterType = TextComparison.GetCharacterType(letter);
					switch (characterType)
					{
						case TextComparison.CharacterType.Unknown:
							// Add this separately so as to preserve the sequence, even though it will only be added once.
							retval.Add(new TokenNumberComponent(letter));
							break;
						case TextComparison.CharacterType.WhiteSpace:
							// There shouldn't be whitespace in a token; it is ignored.
							break;
						// Punctuation ends the current run and is itself dropped, so "1.2" as
						// DotNumber gives two Integer components, "1" and "2".
						case TextComparison.CharacterType.Punctuation:
							if (currentText.Length > 0)
							{
								string subCategory = GetTokenNumberComponentCategoryFromType(category, previousCharacterType);
								retval.Add(new TokenNumberComponent(currentText.ToString(), subCategory));
								currentText.Clear();
							}
							break;
						default:
							// The run is named from the previous character's type, because that
							// type describes the text collected so far.
							if (characterType != previousCharacterType && currentText.Length > 0)
							{
								string subCategory = GetTokenNumberComponentCategoryFromType(category, previousCharacterType);
								retval.Add(new TokenNumberComponent(currentText.ToString(), subCategory));
								currentText.Clear();
							}

							currentText.Append(letter);

							// The final run has nothing after it to trigger a flush, so it is
							// added here using the current character's type.
							if (i == token.Text.Length - 1)
							{
								string subCategory = GetTokenNumberComponentCategoryFromType(category, characterType);
								retval.Add(new TokenNumberComponent(currentText.ToString(), subCategory));
							}
							break;
					}

					// Whitespace and punctuation also update this, so the next letter or digit
					// never flushes an empty run.
					previousCharacterType = characterType;
				}
			}

			return retval;
		}

		/// <summary>
		/// For "12b" this sets "12" and "b". A single-character token leaves MostSignificantText
		/// unset.
		/// </summary>
		protected void SetSignificantText()
		{
			if (Token.Text.Length > 1)
			{
				MostSignificantText = Token.Text.Substring(0, Token.Text.Length - 1);
			}

			LeastSignificantText = Token.Text[Token.Text.Length - 1].ToString();
		}

		protected void SetCategory(string category)
		{
			if (string.IsNullOrEmpty(category) || !CategoriesSupported.Contains(category))
			{
				Category = TypeInconclusive;
			}
			else
			{
				Category = category;
			}
		}

		/// <summary>
		/// Builds the baseline token list and then applies dot-number and cardinal-number detection
		/// to it, so the tokens carry those categories when GetPrimitiveType inspects them.
		/// </summary>
		public static List<ISequentialToken> TokenizeThis(string source)
		{
			/* The purpose is to get an accurate token for the number.
			 */
			TokenLinkedList tokenLinkedList = Tokenizer.StandardBaseline(source);
			Tokenizer.CheckForDotNumbers(tokenLinkedList);
			Tokenizer.CheckForCardinalNumbers(tokenLinkedList, true);

			return tokenLinkedList.ToList();
		}
		
		/// <summary>
		/// Produces the category alone when Case is empty, and otherwise the category and the case
		/// joined by CaseSeparator.
		/// </summary>
		protected string BuildType()
		{
			StringBuilder retval = new StringBuilder(Category);

			if (!string.IsNullOrEmpty(Case))
			{
				retval.Append(CaseSeparator);
				retval.Append(Case);
			}

			return retval.ToString();
		}

		/// <summary>
		/// Reports whether the category is supported. As a side effect it recomputes Case for that
		/// category, and the string it builds is discarded.
		/// </summary>
		protected bool SetTypeAndValueUsingCategory(string category)
		{
			StringBuilder retval = new StringBuilder(TypeInconclusive);
			if (!string.IsNullOrEmpty(category) && CategoriesSupported.Contains(category))
			{
				retval.Clear();
				retval.Append(category);
				Case = GetCase(category);

				if (!string.IsNullOrEmpty(Category))
				{
					retval.Append(CategorySeparator);
					retval.Append(Case);
				}

				return true;
			}

			return false;
		}
		
		/// <summary>
		/// True only for the first of two or more tokens whose text is a listed keyword. The
		/// keyword must also end in a non-letter, non-digit character or be followed by whitespace,
		/// so a keyword run straight into the number does not count.
		/// </summary>
		public static bool IsNumberingKeyword(ISequentialToken token, int tokenPosition, int totalNumberOfTokens)
		{
			bool value = false;

			if (tokenPosition == KeywordPosition && totalNumberOfTokens > 1
				&& IsNumberingKeyword(token.Text))
			{
				if (char.IsLetterOrDigit(token.Text[token.Text.Length - 1]) == false)
				{
					value = true;
				}
				else if (token.HasWhiteSpaceAfter)
				{
					value = true;
				}
			}

			return value;
		}

		public static bool IsNumberingKeyword(string text)
		{
			bool value = false;

			if (!string.IsNullOrEmpty(text) && MicroDictionaries.ReferenceNumberingPluralAndPossessiveKeywords.Contains(text))
			{
				value = true;
			}

			return value;
		}
		
		/// <summary>
		/// Retokenizes the text and concatenates one pattern per token: "D" for each digit, "l" or
		/// "L" for lower or other letters, and only interior punctuation. For example, "(a)" gives
		/// "l" because both parentheses sit at the ends. Empty text gives TypeInconclusive, and
		/// other characters are dropped.
		/// </summary>
		public static string GetPrimitiveType(string text)
		{
			StringBuilder retval = new StringBuilder(TypeInconclusive);

			if (!string.IsNullOrEmpty(text))
			{
				retval.Clear();
				List<ISequentialToken> tokens = TokenNumber.TokenizeThis(text);

				if (tokens != null)
				{
					int firstIndexOfNumber = 0;
					int lastIndexOfNumber = tokens.Count - 1;
					// Format goes Condition/Value, so we need to check the ends to check the right Primitive type.
					for (int i = 0; i < tokens.Count; ++i)
					{
						ISequentialToken token = tokens[i];
						if (token == null || IsNumberingKeyword(token, i, tokens.Count))
						{
							// Skipped tokens shift the first index, so rule 2 below measures
							// "first" from the first real number token.
							++firstIndexOfNumber;
						}
						else if (token.HasCategory(CategoriesWhereTheNumberIsThePrimitive))
						{
							IEnumerable<string> intersection = token.Categories.Intersect(CategoriesWhereTheNumberIsThePrimitive);

							// Appends the first matching category in the token's own category
							// order.
							retval.Append(intersection.FirstOrDefault());
						}
						else
						{
							int indexOfLastLetter = token.Text.Length - 1;
							for (int i2 = 0; i2 <= indexOfLastLetter; ++i2)
							{
								char letter = token.Text[i2];
								if (char.IsDigit(letter))
								{
									retval.Append("D");
								}
								else if (char.IsLetter(letter))
								{
									retval.Append(char.IsLower(letter) ? "l" : "L");
								}
								else if (char.IsPunctuation(letter))
								{
									// Dot separators in cascading numbers with digits or just before letters.
									// e.g. 1.d.i.(I).(b).a.2.e.(D).(b).i.2.ii.B.2, 12.1.3.7.1.1, 1.d.i.(I).(b).a
									// abc separated by punctuation.
									// INCLUDES Punctuation:
									// 1) not at the start or end of a TokenNumber
									// or
									// 2) if the Token is an individual character between the ends
									if ((i2 != 0 && i2 != indexOfLastLetter) // 1
									    || token.Text.Length == 1 && i != firstIndexOfNumber && i != lastIndexOfNumber // 2
									  )
									{
										retval.Append(letter);
									}
								}
							}
						}
					}
				}
			}

			return retval.ToString();
		}
		
		/// <summary>
		/// Integer and DotNumber never carry case. For other categories, the token's supported case
		/// categories are sorted and joined with CaseSeparator, so the same set of cases always
		/// gives the same string.
		/// </summary>
		protected string GetCase(string category)
		{
			StringBuilder retval = new StringBuilder(CaseNotUsed);

			if (!string.IsNullOrEmpty(category) && category != TokenizerCategoriesReference.Integer && category != TokenizerCategoriesReference.DotNumber)
			{
				SortedSet<string> cases = new SortedSet<string>(Token.Categories.Intersect(CasesSupported));
				foreach (string caseName in cases)
				{
					if (retval.Length > 0)
					{
						retval.Append(CaseSeparator);
					}

					retval.Append(caseName);
				}
			}

			return retval.ToString();
		}

		/// <summary>
		/// Uses only the last character: a digit gives its numeric value, and a letter gives its
		/// UTF-16 code. For example, 'a' gives 97 and 'b' gives 98, so consecutive letters differ
		/// by 1. Anything else gives InvalidValue.
		/// </summary>
		protected static decimal GetValue(string text)
		{
			decimal retval = InvalidValue;

			if (!string.IsNullOrEmpty(text))
			{
				char leastSignificantCharacter = text[text.Length - 1];
				if (char.IsDigit(leastSignificantCharacter))
				{
					retval = (decimal)Char.GetNumericValue(leastSignificantCharacter);
				}
				else if (char.IsLetter(leastSignificantCharacter))
				{
					retval = (decimal)leastSignificantCharacter;
				}
			}

			return retval;
		}

		/// <summary>
		/// Number categories take the token's own value only when the token really has that
		/// category, with DotNumber text converted by RoughToDecimal. SingleLetter needs the
		/// category too. Every other category takes the last character, so "12b" gives 98 and "b12"
		/// gives 2.
		/// </summary>
		protected decimal GetValue(ISequentialToken token, string category)
		{
			decimal retval = InvalidValue;

			if (token != null && !string.IsNullOrEmpty(category) && category != TypeInconclusive)
			{
				switch (category)
				{
					case TokenizerCategoriesReference.Integer:
					case TokenizerCategoriesReference.DotNumber:
					case TokenizerCategoriesReference.RomanNumeral:
					case TokenizerCategoriesReference.OrdinalNumber:
					case TokenizerCategoriesReference.CardinalNumber:
						if (token.HasCategory(category))
						{
							if (token.HasCategory(TokenizerCategoriesReference.DotNumber))
							{
								retval = SimpleConversions.RoughToDecimal(token.Text);
							}
							else
							{
								retval = token.NumericValue;
							}
						}

						break;
					case TokenizerCategoriesReference.SingleLetter:
						if (token.HasCategory(category))
						{
							retval = GetValue(LeastSignificantText);
						}

						break;
					default:
						retval = GetValue(LeastSignificantText);
						break;
				}
			}

			return retval;
		}
		
		/// <summary>
		/// The text argument only guards against empty input. The decision comes from the last
		/// character of the token's own text, so "1" and "11" qualify, while "10" does not because
		/// a zero counts only when it is the whole token. Letters defer to IsStartingValue.
		/// </summary>
		public bool IsFirst(string text, bool allowZeroAsFirst = true)
		{
			bool retval = false;

			if (!string.IsNullOrEmpty(text))
			{
				char leastSignificantCharacter = Token.Text[Token.Text.Length - 1];
				if (char.IsDigit(leastSignificantCharacter))
				{
					if ((leastSignificantCharacter == '1') ||
					(allowZeroAsFirst == true && leastSignificantCharacter == '0' && Token.Text.Length == 1))
					{
						retval = true;
					}
				}
				else if (char.IsLetter(leastSignificantCharacter))
				{
					retval = leastSignificantCharacter.IsStartingValue();
				}
			}

			return retval;
		}
		
		/// <summary>
		/// Number categories test the tokenizer's numeric value, 1, or 0 when allowed. All other
		/// categories fall back to the character test in IsFirst(string).
		/// </summary>
		public bool IsFirst(bool allowZeroAsFirst = true)
		{
			bool retval = false;

			if (Token != null && !string.IsNullOrEmpty(Category))
			{
				switch (Category)
				{
					case TokenizerCategoriesReference.Integer:
					case TokenizerCategoriesReference.DotNumber:
					case TokenizerCategoriesReference.RomanNumeral:
					case TokenizerCategoriesReference.OrdinalNumber:
					case TokenizerCategoriesReference.CardinalNumber:
						if (Token.NumericValue == decimal.One || (allowZeroAsFirst == true && Token.NumericValue == decimal.Zero))
						{
							retval =  true;
						}
						break;
					default:
						retval = IsFirst(Token.Text);
						break;
				}
			}

			return retval;
		}

		/// <summary>
		/// Requires exactly one component, so a multi-part number is never treated as a special
		/// group value.
		/// </summary>
		public bool IsSpecialGroupValue()
		{
			return NumberComponents.Count == 1
				&& NumberComponents[0].IsSpecialGroupValue();
		}
		
		/// <summary>
		/// Returns inclusive start and end indices of alternating digit and non-digit runs. For
		/// example, "ab12c" gives (0,1), (2,3) and (4,4). Tokens that are not MixedLettersAndDigits
		/// give null.
		/// </summary>
		private List<Tuple<int, int>> GetLettersAndDigitIndexSpans(ISequentialToken token)
		{
			List<Tuple<int, int>> retval = null;

			if (token != null && token.HasCategory(TokenizerCategoriesReference.MixedLettersAndDigits))
			{
				retval = new List<Tuple<int, int>>();

				int startIndex = 0;
				bool spanConsistsOfDigits = char.IsDigit(token.Text[startIndex]);

				for (int i = 1; i < token.Text.Length; i++)
				{
					if (spanConsistsOfDigits != char.IsDigit(token.Text[i]))
					{
						retval.Add(new Tuple<int, int>(startIndex, i - 1)); // Don't forget that these are indices and not positions!
						startIndex = i;
						spanConsistsOfDigits = !spanConsistsOfDigits;
					}
				}

				retval.Add(new Tuple<int, int>(startIndex, token.Text.Length - 1));
			}

			return retval;
		}
		
		/// <summary>
		/// Each flag has its own bit, starting at 2, so several can be OR-ed together and None
		/// stays 0.
		/// </summary>
		[Flags]
		public enum Incompatibilities
		{
			None = 0,
			Category = 1 << 1,
			Case = 1 << 2,
			CaseException = 1 << 3,
			TypeInconsistent = 1 << 4,
			TypeInconsistentLength = 1 << 5,
			Unknown = 1 << 6
		}
		
		/// <summary>
		/// A null argument gives only Unknown. Otherwise the flags accumulate. Component checks run
		/// only when this token's category is length-critical, and they report the first failing
		/// test only: count and compatibility give TypeInconsistent, and lengths give
		/// TypeInconsistentLength.
		/// </summary>
		public Incompatibilities GetIncompatibilities(TokenNumber thatTokenNumber)
		{
			Incompatibilities retval = Incompatibilities.Unknown;

			if (thatTokenNumber != null)
			{
				retval = Incompatibilities.None;

				if (Category != thatTokenNumber.Category)
				{
					retval |= Incompatibilities.Category;
				}

				if (NumberLengthCriticalCategories.Contains(Category))
				{
					if (NumberComponents.Count != thatTokenNumber.NumberComponents.Count)
					{
						retval |= Incompatibilities.TypeInconsistent;
					}
					else if (!NumberComponents.HasCompatibleComponents(thatTokenNumber.NumberComponents))
					{
						retval |= Incompatibilities.TypeInconsistent;
					}
					else if (!NumberComponents.HasCompatibleLengths(thatTokenNumber.NumberComponents))
					{
						retval |= Incompatibilities.TypeInconsistentLength;
					}
				}

				if (Case != thatTokenNumber.Case)
				{
					retval |= Incompatibilities.Case;
				}
			}
			
			return retval;
		}

		/// <summary>
		/// Subtracts the other value from this one when nothing is incompatible, or when only the
		/// case differs and both categories are in the allowed set. For example, values 99 and 97
		/// give 2. Any other outcome, including a null argument, gives InvalidValue.
		/// </summary>
		public decimal GetValueDifference(TokenNumber tokenNumber, HashSet<string> caseDifferenceAcceptableCategories)
		{
			decimal retval = InvalidValue;
			Incompatibilities incompatibilities = GetIncompatibilities(tokenNumber);
			
			if (incompatibilities == Incompatibilities.None)
			{
				retval = Value - tokenNumber.Value;
			}
			else if (incompatibilities == Incompatibilities.Case
				&& caseDifferenceAcceptableCategories != null
				&& caseDifferenceAcceptableCategories.Contains(Category)
				&& caseDifferenceAcceptableCategories.Contains(tokenNumber.Category))
			{
				retval = Value - tokenNumber.Value;
			}

			return retval;
		}

		public decimal GetValueDifference(TokenNumber tokenNumber)
		{
			return GetValueDifference(tokenNumber, CategoriesAllowingCaseExceptions);
		}

		/// <summary>
		/// True when every component is a rollover value, which includes the case of no components
		/// at all.
		/// </summary>
		public bool IsRolloverValue()
		{
			foreach (TokenNumberComponent numberComponent in NumberComponents)
			{
				if (!numberComponent.IsRolloverValue())
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Only number-type components are tested, and null entries are skipped.
		/// </summary>
		public bool NumberComponentValueExceeds(int maximumNumberValue)
		{
			if (NumberComponents.Count > 0)
			{
				foreach (TokenNumberComponent numberComponent in NumberComponents)
				{
					if (numberComponent?.Type == TokenNumberComponent.NumberType.Number
						&& numberComponent.Number > maximumNumberValue)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Only text-type components are tested. Null entries and null text never count as
		/// exceeding.
		/// </summary>
		public bool NumberComponentTextLengthExceeds(int maximumTextLength)
		{
			if (NumberComponents.Count > 0)
			{
				foreach (TokenNumberComponent numberComponent in NumberComponents)
				{
					if (numberComponent?.Type == TokenNumberComponent.NumberType.Text
						&& numberComponent.Text?.Length > maximumTextLength)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true for equal categories as well as for the SingleLetter and RepeatingLetter
		/// pair in either order. An empty category always gives false.
		/// </summary>
		public static bool AreDifferentButCompatible(string categoryOne, string categoryTwo)
		{
			if (!string.IsNullOrEmpty(categoryOne) && !string.IsNullOrEmpty(categoryTwo))
			{
				if (categoryOne == categoryTwo)
				{
					return true;
				}
				else
				{
					switch (categoryOne)
					{
						case TokenizerCategoriesReference.SingleLetter:
							if (categoryTwo == TokenizerCategoriesReference.RepeatingLetter)
							{
								return true;
							}

							break;
						case TokenizerCategoriesReference.RepeatingLetter:
							if (categoryTwo == TokenizerCategoriesReference.SingleLetter)
							{
								return true;
							}

							break;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the category test reads as "categories differ
		/// and are not compatible". Either null argument also makes the pair incompatible.
		/// </summary>
		public static bool AreIncompatible(TokenNumber thisNumber, TokenNumber thatNumber)
		{
			if (thisNumber == null || thatNumber == null
				|| thisNumber.Category != thatNumber.Category
				&& !AreDifferentButCompatible(thisNumber.Category, thatNumber.Category)
				|| thisNumber.NumberComponents == null || thatNumber.NumberComponents == null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns Type, the Category|Case string.
		/// </summary>
		public override string ToString()
		{
			return Type;
		}
	}
	
	/// <summary>
	/// Ordered list of TokenNumber values, compared against another list by position, with extra
	/// trailing members handled separately.
	/// </summary>
	public class TokenNumbers : List<TokenNumber>
	{
		public TokenNumber GetLastTokenNumber()
		{
			if (Count > 0)
			{
				return this[Count - 1];
			}

			return null;
		}
		
		/// <summary>
		/// Every member must be a starting value. An empty list gives true.
		/// </summary>
		public bool CanBeFirst()
		{
			foreach (TokenNumber tokenNumber in this)
			{
				if (tokenNumber.IsFirst(true) == false)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Value of the last member, or InvalidValue when the list is empty.
		/// </summary>
		public decimal GetLeastSignificantNumber()
		{
			TokenNumber tokenNumber = GetLastTokenNumber();
			if (tokenNumber != null)
			{
				return tokenNumber.Value;
			}

			return TokenNumber.InvalidValue;
		}

		/// <summary>
		/// Sums Value over non-null members and starts at zero, so an empty list gives 0.
		/// </summary>
		public decimal GetTotalNumber()
		{
			// This will only work if the number can be its own named value; one of the Number Category values.
			decimal retval;

			retval = default(decimal);
			foreach (TokenNumber tokenNumber in this)
			{
				if (tokenNumber != null)
				{
					retval += tokenNumber.Value;
				}
			}
			
			return retval;
		}

		/// <summary>
		/// True when any member has a component of this category. An empty category gives false.
		/// </summary>
		public bool HasCategory(string category)
		{
			if (!string.IsNullOrEmpty(category))
			{
				foreach (TokenNumber tokenNumber in this)
				{
					if (tokenNumber.NumberComponents.HasCategory(category))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true if all TokenNumbers have the MultiComponentNumberCategoryDetected
		/// flag set to true.
		/// </summary>
		public bool IsMultiComponentNumber()
		{
			if (Count > 0)
			{
				foreach (TokenNumber tokenNumber in this)
				{
					if (!tokenNumber.MultiComponentNumberCategoryDetected)
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Compares only the last members through GetValueDifference with the default case
		/// exceptions. If the other list is empty, its null last member yields Unknown and so
		/// InvalidValue.
		/// </summary>
		public decimal GetLeastSignificantNumberDifference(TokenNumbers thoseTokenNumbers)
		{
			if (thoseTokenNumbers != null)
			{
				TokenNumber lastTokenNumber = GetLastTokenNumber();
				if (lastTokenNumber != null)
				{
					TokenNumber thatLastTokenNumber = thoseTokenNumbers.GetLastTokenNumber();
					return lastTokenNumber.GetValueDifference(thatLastTokenNumber);
				}
			}
				
			return TokenNumber.InvalidValue;
		}

		/// <summary>
		/// A null argument gives None. Lists of different length give only TypeInconsistentLength,
		/// unless both are multi-component. In that case the shared prefix is compared position by
		/// position, and each extra member of the longer list is compared with every member of the
		/// shorter one.
		/// </summary>
		public TokenNumber.Incompatibilities GetIncompatibilities(TokenNumbers tokenNumbers)
		{
			TokenNumber.Incompatibilities retval = TokenNumber.Incompatibilities.None;

			if (tokenNumbers != null)
			{
				int numberOfIterations = Count;

				if (tokenNumbers.Count < Count)
				{
					numberOfIterations = tokenNumbers.Count;
				}

				if (Count != tokenNumbers.Count && !(IsMultiComponentNumber() && tokenNumbers.IsMultiComponentNumber()))
				{
					retval = TokenNumber.Incompatibilities.TypeInconsistentLength;
				}
				else
				{
					for (int i = 0; i < numberOfIterations; i++)
					{
						TokenNumber thisTokenNumber = this[i];
						TokenNumber thatTokenNumber = tokenNumbers[i];

						if (thisTokenNumber == null || thatTokenNumber == null)
						{
							retval |= TokenNumber.Incompatibilities.Unknown;
						}
						else
						{
							retval |= thisTokenNumber.GetIncompatibilities(thatTokenNumber);
						}
					}

					if (Count > numberOfIterations)
					{
						for (int i = numberOfIterations; i < Count; i++)
						{
							TokenNumber thisTokenNumber = this[i];
							foreach (TokenNumber thatTokenNumber in tokenNumbers)
							{
								retval |= thisTokenNumber.GetIncompatibilities(thatTokenNumber);
							}
						}
					}
					else if (tokenNumbers.Count > numberOfIterations)
					{
						for (int i = numberOfIterations; i < tokenNumbers.Count; i++)
						{
							TokenNumber thatTokenNumber = tokenNumbers[i];
							foreach (TokenNumber thisTokenNumber in this)
							{
								retval |= thisTokenNumber.GetIncompatibilities(thatTokenNumber);
							}
						}
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Every non-null member here is compared with every non-null member there, and only None
		/// or Case is accepted. When acceptableCategories is given, every token must carry one of
		/// those categories. A null argument gives false, and an empty list here gives true.
		/// </summary>
		public bool HasCompatibleType(TokenNumbers tokenNumbers, HashSet<string> acceptableCategories = null)
		{
			bool retval = false;

			if (tokenNumbers != null)
			{
				retval = true;

				for (int i = 0; i < Count && retval; i++)
				{
					TokenNumber thisTokenNumber = this[i];
					if (thisTokenNumber != null)
					{
						if (acceptableCategories != null && !thisTokenNumber.Token.HasCategory(acceptableCategories))
						{
							retval = false;
							// This break leaves only the current loop. The outer loop stops
							// because its condition tests retval.
							break;
						}

						for (int j = 0; j < tokenNumbers.Count; j++)
						{
							TokenNumber thatTokenNumber = tokenNumbers[j];
							if (thatTokenNumber != null)
							{
								if (acceptableCategories != null && !thatTokenNumber.Token.HasCategory(acceptableCategories))
								{
									retval = false;
									break;
								}

								switch (thisTokenNumber.GetIncompatibilities(thatTokenNumber))
								{
									case TokenNumber.Incompatibilities.None:
									case TokenNumber.Incompatibilities.Case:
										continue;
									default:
										retval = false;
										break;
								}
							}
						}
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Lists are compared only if they have equal length or both are multi-component. Otherwise
		/// the untouched state's result is returned. Position by position, incompatible members or
		/// components invalidate the result, and a change of position past the first result breaks
		/// the sequence unless the other member is a rollover value.
		/// </summary>
		public TextComparison.ComparisonResult GetPlacement(TokenNumbers tokenNumbers)
		{
			ComparisonState comparisonState = new ComparisonState();

			if (tokenNumbers != null)
			{
				int numberOfIterations = Count;

				if (tokenNumbers.Count < Count)
				{
					numberOfIterations = tokenNumbers.Count;
				}

				bool cascadingNumbers = IsMultiComponentNumber() && tokenNumbers.IsMultiComponentNumber();

				if (Count == tokenNumbers.Count || cascadingNumbers)
				{
					for (int i = 0; i < numberOfIterations; i++)
					{
						TokenNumber thisTokenNumber = this[i];
						TokenNumber thatTokenNumber = tokenNumbers[i];

						if (TokenNumber.AreIncompatible(thisTokenNumber, thatTokenNumber))
						{
							comparisonState.InvalidateResult();
							break;
						}
						else
						{
							TextComparison.ComparisonResult result = thisTokenNumber.NumberComponents.GetPlacement(thatTokenNumber.NumberComponents, thisTokenNumber.Category);

							if (result == TextComparison.ComparisonResult.Incompatible)
							{
								comparisonState.InvalidateResult();
								break;
							}

							// Process result returns true when the OverallResult becomes invalid.
							if (!comparisonState.ProcessResult(result) && comparisonState.IsSequential == true)
							{
								TextComparison.ComparisonResult positionalResult = comparisonState.OverallResult;

								// Check for sequence breakages ONLY when there is a positional difference,
								// and don't check the final value in the positional check list because
								// if it breaks the sequence we don't care.
								if (positionalResult == TextComparison.ComparisonResult.Preceding 
									|| positionalResult == TextComparison.ComparisonResult.Following)
								{
									if (comparisonState.ResultsCounter > 1 && thatTokenNumber.IsRolloverValue() == false)
									{
										comparisonState.IsSequential = false;
									}
								}
							}
						}
					}

					if (comparisonState.OverallResult != TextComparison.ComparisonResult.Incompatible)
					{
						// If this list is longer and its shared prefix is equal, it is recorded as
						// Preceding and overlapping. Its extra members must all be starting values
						// for the result to stay sequential.
						if (Count > numberOfIterations)
						{
							// Looking at the cascade AFTER the breakout
							if (comparisonState.OverallResult == TextComparison.ComparisonResult.Equal)
							{
								comparisonState.ProcessResult(TextComparison.ComparisonResult.Preceding);
								comparisonState.IsOverlapping = true;
								comparisonState.IsSequential = true;
							}

							for (int i = numberOfIterations; i < Count; i++)
							{
								if (!this[i].IsFirst(true))
								{
									comparisonState.IsSequential = false;
									break;
								}
							}
						}
						else if (tokenNumbers.Count > numberOfIterations)
						{
							// Looking at the cascade AFTER the breakout
							if (comparisonState.OverallResult == TextComparison.ComparisonResult.Equal)
							{
								comparisonState.ProcessResult(TextComparison.ComparisonResult.Following);
								comparisonState.IsOverlapping = true;
								comparisonState.IsSequential = true;
							}

							for (int i = numberOfIterations; i < tokenNumbers.Count; i++)
							{
								if (!tokenNumbers[i].IsFirst(true))
								{
									comparisonState.IsSequential = false;
									break;
								}
							}
						}
					}
				}
			}

			return comparisonState.GetOverallResult(true);
		}

		/// <summary>
		/// True when this list is no longer than the argument and every compared member is equal,
		/// except that this list's last member may overlap. That overlap is rejected when the two
		/// component counts differ by more than the threshold, for example 1 against 3 with
		/// threshold 1. Extra members of the argument are not examined.
		/// </summary>
		public bool IsCascading(TokenNumbers tokenNumbers, bool includeEqualValues = true, int componentCountDifferenceThreshold = 1)
		{
			bool retval = false;
			if (tokenNumbers != null && Count <= tokenNumbers.Count)
			{
				bool foundAnInequality = false;
				retval = true;

				for (int i = 0; i < Count; i++)
				{
					TokenNumber currentTokenNumber = this[i];
					TokenNumber cascadingTokenNumber = tokenNumbers[i];
					
					if (currentTokenNumber == null || cascadingTokenNumber == null || currentTokenNumber.NumberComponents == null)
					{
						foundAnInequality = true;
						retval = false;
						break;
					}

					TextComparison.ComparisonResult result = currentTokenNumber.NumberComponents.GetPlacement(cascadingTokenNumber.NumberComponents, currentTokenNumber.Category);

					if (result != TextComparison.ComparisonResult.Equal)
					{
						foundAnInequality = true;

						if (i < Count - 1 || !result.IsOverlapping())
						{
							retval = false;
							break;
						}

						if (result.IsOverlapping()
							&& Math.Abs(cascadingTokenNumber.NumberComponents.Count - currentTokenNumber.NumberComponents.Count) > componentCountDifferenceThreshold)
						{
							retval = false;
							break;
						}
					}
				}

				// With includeEqualValues false, identical lists of the same length are rejected.
				// An equal prefix of a longer argument still passes.
				if (includeEqualValues == false)
				{
					if (retval == true && Count == tokenNumbers.Count && !foundAnInequality)
					{
						retval = false;
					}
				}
			}
			
			return retval;
		}

		/// <summary>
		/// Uses the same prefix rule as IsCascading, without the component-count threshold. In
		/// addition, every extra member of the argument must be non-null and a starting value, so
		/// [2] against [2, 1] passes while [2] against [2, 3] fails.
		/// </summary>
		public bool IsCascadingChildWithStartingValue(TokenNumbers tokenNumbers)
		{
			bool retval = false;
			if (tokenNumbers != null && Count <= tokenNumbers.Count)
			{
				retval = true;
				TextComparison.ComparisonResult result = TextComparison.ComparisonResult.Incompatible;

				for (int i = 0; i < Count; i++)
				{
					TokenNumber currentTokenNumber = this[i];
					TokenNumber cascadingTokenNumber = tokenNumbers[i];

					if (currentTokenNumber == null || cascadingTokenNumber == null || currentTokenNumber.NumberComponents == null)
					{
						retval = false;
						break;
					}

					result = currentTokenNumber.NumberComponents.GetPlacement(cascadingTokenNumber.NumberComponents, currentTokenNumber.Category);

					if (result != TextComparison.ComparisonResult.Equal)
					{
						if (i < Count - 1 || !result.IsOverlapping())
						{
							retval = false;
							break;
						}
					}
				}

				if (retval == true)
				{
					for (int i = Count; i < tokenNumbers.Count; i++)
					{
						TokenNumber cascadingTokenNumber = tokenNumbers[i];
						if (cascadingTokenNumber == null)
						{
							retval = false;
							break;
						}

						if (cascadingTokenNumber.IsFirst(true) == false)
						{
							retval = false;
							break;
						}
					}
				}
			}
			
			return retval;
		}
	}
	
	/// <summary>
	/// Maps each key to a TokenNumbers list, creating the list on the first add for that key.
	/// </summary>
	public class TokenNumber<TKey> : Dictionary<TKey, TokenNumbers>
	{
		/// <summary>
		/// Adds to the key's list and returns false for a null value. Any exception is swallowed
		/// and also reported as false.
		/// </summary>
		public virtual bool Add(TKey key, TokenNumber value)
		{
			bool retval = false;

			try
			{
				if (value != null)
				{
					TokenNumbers tokenNumberArray;
					if (TryGetValue(key, out tokenNumberArray) == false)
					{
						tokenNumberArray = new TokenNumbers();
						base.Add(key, tokenNumberArray);
					}

					tokenNumberArray.Add(value);
					retval = true;
				}
			}
			catch
			{ }

			return retval;
		}

		/// <summary>
		/// Because a method in the derived class is preferred during overload resolution, passing a
		/// TokenNumbers here binds to this method instead of Dictionary.Add. An existing key is
		/// therefore appended to rather than rejected.
		/// </summary>
		public virtual bool Add(TKey key, IEnumerable<TokenNumber> value)
		{
			bool retval = false;

			try
			{
				if (value != null)
				{
					TokenNumbers tokenNumberArray;
					if (TryGetValue(key, out tokenNumberArray) == false)
					{
						// The entry is created before the items are added, so an empty sequence
						// still leaves an empty list under the key.
						tokenNumberArray = new TokenNumbers();
						base.Add(key, tokenNumberArray);
					}

					tokenNumberArray.AddRange(value);
					retval = true;
				}
			}
			catch
			{}

			return retval;
		}
		
		/// <summary>
		/// Returns null instead of throwing when the key is absent.
		/// </summary>
		public virtual TokenNumbers Get(TKey key)
		{
			TokenNumbers retval;

			if (TryGetValue(key, out retval))
			{
				return retval;
			}

			return null;
		}
	}
}
