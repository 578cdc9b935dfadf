/*
 * Represents one piece of a reference number, such as a letter group, a run of digits or a
 * numeral, and decides how two such pieces relate in sequence. Each instance stores its text, a
 * category, a decimal value when the text parses, and, for text runs, the first token from
 * TokenNumber.TokenizeThis. GetPlacement is the entry point. When both pieces share a category, it
 * sends them to the comparer for that category. When the categories differ but
 * TokenNumber.AreDifferentButCompatible accepts them, it uses the cross-category comparer. Results
 * are TextComparison.ComparisonResult flags, and TokenNumberComponents combines them across every
 * piece of a number.
 */
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	[DebuggerDisplay("{Text} {Number}")]
	public class TokenNumberComponent
	{
		public enum NumberType
		{
			Text = 0,
			Number = 1
		}

		/// <summary>
		/// Stored in Number whenever the text does not parse as a decimal. Test against this value
		/// rather than zero, because zero is a valid parsed value.
		/// </summary>
		public const decimal InvalidValue = decimal.MinValue;

		public string Category { get;protected set; }

		/// <summary>
		/// Stays at its default, Text (value 0), unless a constructor parses the text as a decimal.
		/// </summary>
		public NumberType Type { get; protected set; }

		public string Text { get; protected set; }

		public decimal Number { get; protected set; }

		/// <summary>
		/// The letter and numeral comparers read categories and integer values from this token. It
		/// stays null for the character constructor and when tokenizing yields nothing.
		/// </summary>
		public ISequentialToken Token { get; protected set; }

		/// <summary>
		/// Builds a one-character component whose category is derived from the character itself,
		/// with no token attached. Example: '7' parses, giving Number 7 and Type Number; 'b' keeps
		/// Number at InvalidValue and Type Text.
		/// </summary>
		public TokenNumberComponent(char character)
		{
			Text = character.ToString();
			Number = InvalidValue;
			Category = TextComparison.GetTokenCategory(character);

			decimal number;
			if (decimal.TryParse(Text, out number) == true)
			{
				Number = number;
				Type = NumberType.Number;
			}
		}

		/// <summary>
		/// Rejects null or empty text. Together with the single-character constructor, this keeps
		/// Text non-empty, so the Is...Value checks always inspect at least one character.
		/// </summary>
		public TokenNumberComponent(string text, string category)
		{
			if (string.IsNullOrEmpty(text) == true)
			{
				throw new System.ArgumentException("token");
			}

			var tokens = TokenNumber.TokenizeThis(text);
			if ((tokens != null) && (tokens.Count > 0))
			{
				Token = tokens[0];
			}    

			Text = text;
			Number = InvalidValue;
			Category = category;

			decimal number;
			if (decimal.TryParse(Text, out number) == true)
			{
				Number = number;
				Type = NumberType.Number;
			}
		}

		/// <summary>
		/// Walks both texts up to the shorter length, testing each character difference against an
		/// acceptable set. That set starts as Equal or Following and is recomputed from each
		/// difference by GetNextAcceptableDifference. Leftover characters of the longer text must
		/// each be starting values. A null argument gives false.
		/// </summary>
		private bool IsSequentialDotNumber(TokenNumberComponent thatNumberComponent)
		{
			bool isMatching = false;

			if (thatNumberComponent != null)
			{
				int count = Text.Length < thatNumberComponent.Text.Length ? Text.Length : thatNumberComponent.Text.Length;

				var acceptableDifferences = TextComparison.ComparisonResult.Equal | TextComparison.ComparisonResult.Following;
				bool isDifferent = false;
				for (int index = 0; index < count; index++)
                {
					char currentCharacter = Text[index];
					char thatCharacter = thatNumberComponent.Text[index];
					var characterDifference = TextComparison.GetDifference(currentCharacter, thatCharacter);

					if ((characterDifference & acceptableDifferences) == 0)
					{
						isDifferent = true;
						break;
					}
					else
					{
						acceptableDifferences = TextComparison.GetNextAcceptableDifference(characterDifference);
					}
				}

				if (Text.Length > count)
				{
					for (int index = count; index < Text.Length; index++)
					{
						if (TextComparison.IsStartingValue(Text[index]) == false)
						{
							isDifferent = true;
							break;
						}
					}
				}
				else if (thatNumberComponent.Text.Length > count)
				{
					for (int index = count; index < thatNumberComponent.Text.Length; index++)
					{
						if (TextComparison.IsStartingValue(thatNumberComponent.Text[index]) == false)
						{
							isDifferent = true;
							break;
						}
					}
				}

				if (isDifferent == false)
				{
					isMatching = true;
				}
			}

			return isMatching;
		}

		/// <summary>
		/// Hands the whole comparison of the two raw texts to TextComparison.GetDifferenceNumeric,
		/// or returns Incompatible for a null argument.
		/// </summary>
		private TextComparison.ComparisonResult CompareDigits(TokenNumberComponent thatNumberComponent,
															  int maximumCharactersToCompare = short.MaxValue)
		{
			var comparison = TextComparison.ComparisonResult.Incompatible;

			if (thatNumberComponent != null)
			{
				comparison = TextComparison.GetDifferenceNumeric(Text, thatNumberComponent.Text);
			}

			return comparison;
		}

		/// <summary>
		/// Two components are only comparable if their token categories, narrowed to
		/// TokenNumber.CasesSupported, share at least one entry; otherwise the result stays
		/// Incompatible.
		/// </summary>
		private TextComparison.ComparisonResult CompareLettersOrDigits(TokenNumberComponent thatNumberComponent,
																	   int maximumCharactersToCompare = short.MaxValue)
		{
			var comparison = TextComparison.ComparisonResult.Incompatible;

			if (thatNumberComponent != null)
			{
				SortedSet<string> thisCases = new SortedSet<string>(Token.Categories.Intersect(TokenNumber.CasesSupported));
				SortedSet<string> thatCases = new SortedSet<string>(thatNumberComponent.Token.Categories.Intersect(TokenNumber.CasesSupported));

				if (thisCases.Overlaps(thatCases) == true)
				{
					int count = Text.Length < thatNumberComponent.Text.Length ? Text.Length : thatNumberComponent.Text.Length;

					var acceptableDifferences = TextComparison.ComparisonResult.Equal | TextComparison.ComparisonResult.Following;
					// When only one character is compared, because of the limit or a one-character
					// text, that character may differ in any way.
					if(Math.Min(count, maximumCharactersToCompare) == 1)
					{
						acceptableDifferences = TextComparison.ComparisonResult.All;
                    }
					for (int index = 0; index < count; index++)
					{
                        if (index >= maximumCharactersToCompare)
                        {
                            break;
						}

                        char currentCharacter = Text[index];
						char thatCharacter = thatNumberComponent.Text[index];
						
						var characterDifference = TextComparison.GetDifference(currentCharacter, thatCharacter);
						// The result is the difference found at the last compared character,
						// unless some position fails the acceptance test.
						comparison = characterDifference;

						if ((characterDifference & acceptableDifferences) == 0)
						{
							comparison = TextComparison.ComparisonResult.Incompatible;
							break;
						}
						else
						{
							acceptableDifferences = TextComparison.GetNextAcceptableDifference(characterDifference);
						}
					}

					// Characters past the shorter text must all be starting values. This tail
					// check begins at the shorter length even when the character limit ended the
					// loop earlier.
					if (Text.Length > count)
					{
						for (int index = count; index < Text.Length; index++)
						{
							if (TextComparison.IsStartingValue(Text[index]) == false)
							{
								comparison = TextComparison.ComparisonResult.Incompatible;
								break;
							}
						}
					}
					else if (thatNumberComponent.Text.Length > count)
					{
						for (int index = count; index < thatNumberComponent.Text.Length; index++)
						{
							if (TextComparison.IsStartingValue(thatNumberComponent.Text[index]) == false)
							{
								comparison = TextComparison.ComparisonResult.Incompatible;
								break;
							}
						}
					}
				}
			}

			return comparison;
		}

		/// <summary>
		/// Orders by the tokens' integer values. A lower value on this side gives Following, a
		/// higher one gives Preceding, and Sequential is added when the values differ by exactly
		/// one. Example: 3 vs 4 gives Following and Sequential, 3 vs 5 gives Following only, and 5
		/// vs 4 gives Preceding and Sequential.
		/// </summary>
		private TextComparison.ComparisonResult CompareCardinalNumbers(TokenNumberComponent thatNumberComponent)
		{
			var comparison = TextComparison.ComparisonResult.Incompatible;

			if (thatNumberComponent != null)
			{
				if (Token.NumericValueAsInt == thatNumberComponent.Token.NumericValueAsInt)
				{
					comparison = TextComparison.ComparisonResult.Equal;
				}
				else if (Token.NumericValueAsInt < thatNumberComponent.Token.NumericValueAsInt)
				{
					comparison = TextComparison.ComparisonResult.Following;
					if (Token.NumericValueAsInt == thatNumberComponent.Token.NumericValueAsInt - 1)
					{
						comparison |= TextComparison.ComparisonResult.Sequential;
					}
				}
				else if (Token.NumericValueAsInt > thatNumberComponent.Token.NumericValueAsInt)
				{
					comparison = TextComparison.ComparisonResult.Preceding;
					if (Token.NumericValueAsInt == thatNumberComponent.Token.NumericValueAsInt + 1)
					{
						comparison |= TextComparison.ComparisonResult.Sequential;
					}
				}
			}

			return comparison;
		}

		/// <summary>
		/// Applies the same integer ordering as CompareCardinalNumbers to the numeral tokens'
		/// values, so 4 vs 5 gives Following and Sequential.
		/// </summary>
		private TextComparison.ComparisonResult CompareRomanNumerals(TokenNumberComponent thatNumberComponent)
		{
			var comparison = TextComparison.ComparisonResult.Incompatible;

			if (thatNumberComponent != null)
			{
				if (Token.NumericValueAsInt == thatNumberComponent.Token.NumericValueAsInt)
				{
					comparison = TextComparison.ComparisonResult.Equal;
				}
				else if (Token.NumericValueAsInt < thatNumberComponent.Token.NumericValueAsInt)
				{
					comparison = TextComparison.ComparisonResult.Following;
					if (Token.NumericValueAsInt == thatNumberComponent.Token.NumericValueAsInt - 1)
					{
						comparison |= TextComparison.ComparisonResult.Sequential;
					}
				}
				else if (Token.NumericValueAsInt > thatNumberComponent.Token.NumericValueAsInt)
				{
					comparison = TextComparison.ComparisonResult.Preceding;
					if (Token.NumericValueAsInt == thatNumberComponent.Token.NumericValueAsInt + 1)
					{
						comparison |= TextComparison.ComparisonResult.Sequential;
					}
				}
			}

			return comparison;
		}

		/// <summary>
		/// Only a single letter paired with a repeating letter group, in either order, gets a
		/// result. The single letter is placed before the group, and Sequential is added when the
		/// single letter is an ending value and the group is a rollover value. Every other pairing
		/// returns Incompatible.
		/// </summary>
		private TextComparison.ComparisonResult CompareDifferentButCompatibleNumbers(TokenNumberComponent thatNumberComponent)
		{
			var comparison = TextComparison.ComparisonResult.Incompatible;

			if (thatNumberComponent != null)
			{
				SortedSet<string> thisCases = new SortedSet<string>(Token.Categories.Intersect(TokenNumber.CasesSupported));
				SortedSet<string> thatCases = new SortedSet<string>(thatNumberComponent.Token.Categories.Intersect(TokenNumber.CasesSupported));

				if (thisCases.Overlaps(thatCases) == true)
				{
					switch(Category)
					{
						case "SingleLetter":
							{
								if(thatNumberComponent.Category == "RepeatingLetter")
								{
									comparison = TextComparison.ComparisonResult.Following;

									if((IsEndingValue() == true) && (thatNumberComponent.IsRolloverValue() == true))
									{
										comparison |= TextComparison.ComparisonResult.Sequential;
									}
								}
							}
							break;
						
						case "RepeatingLetter":
							{
								if(thatNumberComponent.Category == "SingleLetter")
								{
									comparison = TextComparison.ComparisonResult.Preceding;

									if((IsRolloverValue() == true) && (thatNumberComponent.IsEndingValue() == true))
									{
										comparison |= TextComparison.ComparisonResult.Sequential;
									}
								}
							}
							break;
					}
				}
			}

			return comparison;
		}

		/// <summary>
		/// A null argument, or categories that are neither equal nor compatible, give Incompatible.
		/// Categories without their own case fall through to the character-by-character letter
		/// comparison.
		/// </summary>
		public TextComparison.ComparisonResult GetPlacement(TokenNumberComponent thatNumberComponent)
		{
			var comparison = TextComparison.ComparisonResult.Incompatible;

			if (thatNumberComponent != null)
			{
				if (Category == thatNumberComponent.Category)
				{
					switch (Category)
					{
						case "CardinalNumber":
							{
								comparison = CompareCardinalNumbers(thatNumberComponent);
							}
							break;

						case "Integer":
							{
								comparison = CompareDigits(thatNumberComponent);
							}
							break;

						case "RepeatingLetter":
							{
								// Only the first character of each repeating group takes part in
								// the character comparison.
								comparison = CompareLettersOrDigits(thatNumberComponent, maximumCharactersToCompare:1);
							}
							break;

						case "RomanNumeral":
							{
								comparison = CompareRomanNumerals(thatNumberComponent);
							}
							break;

						default:
							{
								comparison = CompareLettersOrDigits(thatNumberComponent);
							}
							break;
					}
				}
				else if(TokenNumber.AreDifferentButCompatible(Category, thatNumberComponent.Category) == true)
				{
					comparison = CompareDifferentButCompatibleNumbers(thatNumberComponent);
				}
			}

			return comparison;
		}

		/// <summary>
		/// True when every character is a starting value according to TextComparison and no
		/// character is greater than the one before it. Example: the ordering rule rejects "ab",
		/// since 'b' &gt; 'a', but lets "ba" through.
		/// </summary>
		public bool IsStartingValue()
		{
			for (int index = 0; index < Text.Length; index++)
			{
				if (TextComparison.IsStartingValue(Text[index]) == false)
				{
					return false;
				}

				if ((index > 0) && (Text[index] > Text[index - 1]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Uses the same ordering rule as IsStartingValue, but each character must be an ending
		/// value.
		/// </summary>
		public bool IsEndingValue()
		{
			for (int index = 0; index < Text.Length; index++)
			{
				if (TextComparison.IsEndingValue(Text[index]) == false)
				{
					return false;
				}

				if ((index > 0) && (Text[index] > Text[index - 1]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Uses the same ordering rule as IsStartingValue, but each character must be a rollover
		/// value.
		/// </summary>
		public bool IsRolloverValue()
		{
			for (int index = 0; index < Text.Length; index++)
			{
				if (TextComparison.IsRolloverValue(Text[index]) == false)
				{
					return false;
				}

				if ((index > 0) && (Text[index] > Text[index - 1]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A one-character text defers to TextComparison.IsSpecialGroupValue, while any longer text
		/// counts as special.
		/// </summary>
		public bool IsSpecialGroupValue()
		{
			if(Text.Length == 1)
			{
				return TextComparison.IsSpecialGroupValue(Text[index:0]);
			}

			return true;
		}
	}
}
