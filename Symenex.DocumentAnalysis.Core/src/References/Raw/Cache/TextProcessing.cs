/*
 * Classifies how two characters, numbers or numeric strings relate in order, as combinable flags:
 * equal, following, preceding, adjacent (Sequential), or wrapping from an end value to a start
 * value (Rollover). TextComparison holds these comparisons along with helpers that test and clear
 * flags and classify characters. ComparisonState folds the per-position results of a longer
 * comparison into one overall result. It keeps the sequential flag separately so that a later
 * rollover can cancel it, and GetOverallResult reassembles the final flags.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	#region "static class TextComparison"

	public static class TextComparison
	{
		#region "Embedded Classes and Enumerations"

		/// <summary>
		/// Flag values are powers of two so results can be combined; All is 4+8+16+32 = 60, and
		/// None is another name for Incompatible (0).
		/// </summary>
		[Flags]
		public enum ComparisonResult
		{
			Incompatible = 0,
			IncompatibleDecorations = 1,
			Sequential = 2,
			Preceding = 4,
			Equal = 8,
			Following = 16,
			Rollover = 32,
			Overlapping = 64,
			All = (Preceding | Equal | Following | Rollover),
			None = Incompatible
		}

		public enum CharacterType
		{
			Unknown = 0,
			Digit = 1,
			Letter = 2,
			Punctuation = 3,
			WhiteSpace = 4
		}

		#endregion
		#region "Methods"

		/// <summary>
		/// Only exactly zero is incompatible; IncompatibleDecorations (1) or any other non-zero
		/// value counts as compatible.
		/// </summary>
		public static bool IsCompatible(this ComparisonResult comparisonResult)
		{
			if (comparisonResult == ComparisonResult.Incompatible)
			{
				return(false);
			}
			return(true);
		}

		public static bool IsSequential(this ComparisonResult comparisonResult)
		{
			return ((comparisonResult & ComparisonResult.Sequential) != 0);
		}

		public static bool IsPreceding(this ComparisonResult comparisonResult)
		{
			return ((comparisonResult & ComparisonResult.Preceding) != 0); 
		}

		public static bool IsEqual(this ComparisonResult comparisonResult)
		{
			return((comparisonResult & ComparisonResult.Equal) != 0);
		}

		public static bool IsOverlapping(this ComparisonResult comparisonResult)
		{
			return((comparisonResult & ComparisonResult.Overlapping) != 0);
		}

		/// <summary>
		/// With checkSequential set, Following counts only when Sequential is also present, so
		/// Following alone then returns false.
		/// </summary>
		public static bool IsFollowing(this ComparisonResult comparisonResult, bool checkSequential)
		{
			if ((comparisonResult & ComparisonResult.Following) != 0)
			{
				if ((!checkSequential) || ((comparisonResult & ComparisonResult.Sequential) != 0))
				{
					return(true);
				}
			}
			return(false);
		}

		public static bool IsFollowingRollover(this ComparisonResult comparisonResult)
		{
			if (((comparisonResult & ComparisonResult.Following) != 0) && ((comparisonResult & ComparisonResult.Rollover) != 0))
			{
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// Returns the value with the given flags cleared; a value holding none of them comes back
		/// unchanged.
		/// </summary>
		public static ComparisonResult RemoveAttribute(this ComparisonResult resultToCheck, ComparisonResult attributeToClear)
		{
			if ((resultToCheck & attributeToClear) != 0)
			{
				resultToCheck &= ~attributeToClear;
			}
			return(resultToCheck);
		}

		/// <summary>
		/// Start values for characters are '1' and the letters a, w, x and y in either case. End
		/// values are '9' and z, and rollover values are '0' and a. The int overloads use 1, 9 and
		/// 0.
		/// </summary>
		public static bool IsStartingValue(this char thisCharacter)
		{
			if (Char.IsDigit(thisCharacter))
			{
				if (thisCharacter == '1')
				{
					return(true);
				}
			}
			else if (Char.IsLetter(thisCharacter))
			{
				switch (Char.ToLower(thisCharacter))
				{
					case 'a':
					case 'w':
					case 'x':
					case 'y':
						return(true);
				}
			}
			return(false);
		}

		public static bool IsEndingValue(this char thisCharacter)
		{
			if (Char.IsDigit(thisCharacter))
			{
				if (thisCharacter == '9')
				{
					return(true);
				}
			}
			else if (Char.IsLetter(thisCharacter))
			{
				if (Char.ToLower(thisCharacter) == 'z')
				{
					return(true);
				}
			}
			return(false);
		}

		public static bool IsRolloverValue(this char thisCharacter)
		{
			if (Char.IsDigit(thisCharacter))
			{
				if (thisCharacter == '0')
				{
					return(true);
				}
			}
			else if (Char.IsLetter(thisCharacter))
			{
				if (Char.ToLower(thisCharacter) == 'a')
				{
					return(true);
				}
			}
			return(false);
		}

		public static bool IsStartingValue(this int thisNumber)
		{
			if (thisNumber == 1)
			{
				return(true);
			}
			return(false);
		}

		public static bool IsEndingValue(this int thisNumber)
		{
			if (thisNumber == 9)
			{
				return(true);
			}
			return(false);
		}

		public static bool IsRolloverValue(this int thisNumber)
		{
			if (thisNumber == 0)
			{
				return(true);
			}
			return(false);
		}

		/// <summary>
		/// Matches w, x, y and z in either case; non-letters never match.
		/// </summary>
		public static bool IsSpecialGroupValue(this char thisCharacter)
		{
			if (Char.IsLetter(thisCharacter))
			{
				switch (Char.ToLower(thisCharacter))
				{
					case 'w':
					case 'x':
					case 'y':
					case 'z':
						return(true);
				}
			}
			return(false);
		} 

		/// <summary>
		/// Results read from this towards that: 'a' then 'b' gives Following|Sequential, and 'c'
		/// then 'a' gives Preceding. Equality is exact, so 'A' and 'a' are not Equal; 'A' (65) then
		/// 'a' (97) gives Following without Sequential.
		/// </summary>
		public static ComparisonResult GetDifference(this char thisCharacter, char thatCharacter)
		{
			ComparisonResult returnValue = ComparisonResult.Incompatible;
			if (thisCharacter == thatCharacter)
			{
				returnValue = ComparisonResult.Equal;
			}
			else
			{
				// Both characters must be of the same kind (digit, letter or other) before they are
				// ordered by code point. Comparisons across types stay Incompatible.
				if ((Char.IsDigit(thisCharacter) == Char.IsDigit(thatCharacter)) && (Char.IsLetter(thisCharacter) == Char.IsLetter(thatCharacter)))
				{
					// The rollover test runs before ordering and ignores case, so '9' then '1' or
					// 'z' then 'A' gives Rollover rather than Preceding.
					if (IsEndingValue(thisCharacter) && IsStartingValue(thatCharacter))
					{
						returnValue = ComparisonResult.Rollover;
					}
					else if (thisCharacter < thatCharacter)
					{
						returnValue = ComparisonResult.Following;
						if (thisCharacter == (thatCharacter - 1))
						{
							returnValue |= ComparisonResult.Sequential;
						}
					}
					else if (thisCharacter > thatCharacter)
					{
						returnValue = ComparisonResult.Preceding;
						if (thisCharacter == (thatCharacter + 1))
						{
							returnValue |= ComparisonResult.Sequential;
						}
					}
				}
			}
			return(returnValue);
		}

		/// <summary>
		/// Like the character overload, except that a decrease onto 0 is also Rollover. So 9 then
		/// 1, 9 then 0 and 5 then 0 all give Rollover, while 5 then 3 gives Preceding and 3 then 4
		/// gives Following|Sequential.
		/// </summary>
		public static ComparisonResult GetDifference(this int thisNumber, int thatNumber)
		{
			ComparisonResult returnValue = ComparisonResult.Incompatible;
			if (thisNumber == thatNumber)
			{
				returnValue = ComparisonResult.Equal;
			}
			else if (IsEndingValue(thisNumber) && IsStartingValue(thatNumber))
			{
				returnValue = ComparisonResult.Rollover;
			}
			else if (thisNumber < thatNumber)
			{
				returnValue = ComparisonResult.Following;
				if (thisNumber == (thatNumber - 1))
				{
					returnValue |= ComparisonResult.Sequential;
				}
			}
			else if (thisNumber > thatNumber)
			{
				if (IsRolloverValue(thatNumber))
				{
					returnValue = ComparisonResult.Rollover;
				}
				else
				{
					returnValue = ComparisonResult.Preceding;
					if (thisNumber == (thatNumber + 1))
					{
						returnValue |= ComparisonResult.Sequential;
					}
				}
			} 
			return(returnValue);
		}

		/// <summary>
		/// Both strings must parse as Int32; null, empty or non-numeric text gives Incompatible.
		/// For example, "9" and "10" compare as 9 then 10 and give Following|Sequential.
		/// </summary>
		public static ComparisonResult GetDifferenceNumeric(this string thisText, string thatText)
		{
			ComparisonResult returnValue = ComparisonResult.Incompatible;
			int firstNumber, secondNumber;
			if ((!String.IsNullOrEmpty(thisText)) && (!String.IsNullOrEmpty(thatText)) && (Int32.TryParse(thisText, out firstNumber)) && (Int32.TryParse(thatText, out secondNumber)))
			{
				returnValue = firstNumber.GetDifference(secondNumber);
			}
			return(returnValue);
		}

		/// <summary>
		/// Matches the argument exactly, so a combined value such as Following|Sequential falls
		/// through to Incompatible. Equal allows Equal or Following next, Following allows Equal or
		/// Rollover, and Preceding allows nothing.
		/// </summary>
		public static ComparisonResult GetNextAcceptableDifference(this ComparisonResult comparisonResult)
		{
			ComparisonResult returnValue = ComparisonResult.Incompatible;
			switch (comparisonResult)
			{
				case ComparisonResult.Equal:
					returnValue = ComparisonResult.Equal | ComparisonResult.Following;
					break;
				case ComparisonResult.Following:
					returnValue = ComparisonResult.Equal | ComparisonResult.Rollover;
					break;
				case ComparisonResult.Preceding:
					break;
			}
			return(returnValue);
		}

		/// <summary>
		/// Tests run in the order digit, letter, punctuation, white space; symbols such as '+'
		/// match none of them and give Unknown.
		/// </summary>
		public static CharacterType GetCharacterType(this char character)
		{
			if (Char.IsDigit(character))
			{
				return(CharacterType.Digit);
			}
			else if (Char.IsLetter(character))
			{
				return(CharacterType.Letter);
			}
			else if (Char.IsPunctuation(character))
			{
				return(CharacterType.Punctuation);
			}
			else if (Char.IsWhiteSpace(character))
			{
				return(CharacterType.WhiteSpace);
			}
			return(CharacterType.Unknown);
		}

		/// <summary>
		/// White space and symbols both map to "None".
		/// </summary>
		public static string GetTokenCategory(this char character)
		{
			if (Char.IsDigit(character))
			{
				return ("Integer");
			}
			else if (Char.IsLetter(character))
			{
				return ("SingleLetter");
			}
			else if (Char.IsPunctuation(character))
			{
				return ("Punctuation");
			}
			return ("None");
		}

		#endregion
	}

	#endregion
	#region "class ComparisonState"

	/// <summary>
	/// Holds the running state of a position-by-position comparison; ResultsCounter counts
	/// processed results and decides whether the next one starts the state afresh.
	/// </summary>
	public class ComparisonState
	{
		#region "Constants, local variables and other declarations"

		private List<TextComparison.ComparisonResult> _results = null;

		private TextComparison.ComparisonResult _currentResult = TextComparison.ComparisonResult.Incompatible;

		#endregion
		#region "Properties"

		/// <summary>
		/// Created on first read, so the getter never returns null.
		/// </summary>
		public List<TextComparison.ComparisonResult> Results
		{
			get { return _results ?? (_results = new List<TextComparison.ComparisonResult>()); }
			set { _results = value; }
		}

		public bool IsOverlapping
		{
			get;
			set;
		}

		public bool IsSequential
		{
			get;
			set;
		}

		public int ResultsCounter
		{
			get;
			set;
		} 

		public TextComparison.ComparisonResult CurrentResult
		{
			get { return (_currentResult); }
			set { _currentResult = value; }
		}

		public TextComparison.ComparisonResult OverallResult
		{
			get;
			private set;
		}

		public bool ComparisonComplete
		{
			get;
			set;
		}

		#endregion
		#region "Methods"

		/// <summary>
		/// The first result replaces the overall value, and so does any result arriving after the
		/// overall value has settled on exactly Equal. In both cases its Sequential flag moves into
		/// IsSequential and the method returns true. Example: comparing 19 with 21 digit by digit
		/// gives Following|Sequential (overall Following, sequential), then Rollover (overall
		/// Following|Rollover, sequential dropped).
		/// </summary>
		public bool ProcessResult(TextComparison.ComparisonResult comparisonResult)
		{
			bool returnResult = false;
			if (ResultsCounter == 0)
			{
				// Start the stat off by setting it to the comparison result
				OverallResult = comparisonResult;
				if (OverallResult.IsSequential())
				{
					// See if it's sequential
					OverallResult = OverallResult.RemoveAttribute(TextComparison.ComparisonResult.Sequential);
					IsSequential = true;
					returnResult = true;
				}
			}
			else if (OverallResult == TextComparison.ComparisonResult.Equal)
			{
				// If the overall result has arrived at equal, we do the starting over process again
				OverallResult = comparisonResult;
				if (OverallResult.IsSequential())
				{
					// See if it's sequential
					OverallResult = OverallResult.RemoveAttribute(TextComparison.ComparisonResult.Sequential);
					IsSequential = true;
					returnResult = true;
				}
			}
			else
			{
				// We've begun counting, so the only things we really care about at this point is whether this is a roll or not
				if (OverallResult.IsFollowing(false))
				{
					if (comparisonResult == TextComparison.ComparisonResult.Rollover)
					{
						// When we have a roll over, it's equivalent to starting over again and so the sequential cannot count anymore
						OverallResult |= comparisonResult;
						if (IsSequential || OverallResult.IsSequential())
						{
							OverallResult = OverallResult.RemoveAttribute(TextComparison.ComparisonResult.Sequential);
							IsSequential = false;
						}
					}
					else if ((comparisonResult == TextComparison.ComparisonResult.Following) && (OverallResult.IsFollowingRollover()))
					{
						// An error condition, which is an overall roll but the current step reflects a strict increment
						OverallResult = OverallResult.RemoveAttribute(TextComparison.ComparisonResult.Rollover);
						IsSequential = false;
					}
				}
			}
			// The counter grows on every call, including calls that change nothing, so only the
			// first call takes the start branch.
			ResultsCounter++;
			return(returnResult);
		}

		/// <summary>
		/// ResultsCounter is kept, so once results exist the state stays Incompatible: later
		/// results find it neither Equal nor following, and change nothing.
		/// </summary>
		public void InvalidateResult()
		{
			OverallResult = TextComparison.ComparisonResult.Incompatible;
			IsSequential = false;
		}

		/// <summary>
		/// Reassembles the final flags, adding Sequential from IsSequential when requested and
		/// Overlapping from IsOverlapping. For example, overall Following with IsSequential set
		/// gives Following|Sequential.
		/// </summary>
		public TextComparison.ComparisonResult GetOverallResult(bool applySequentialAttribute = true)
		{
			TextComparison.ComparisonResult returnResult = OverallResult;
			if (applySequentialAttribute && IsSequential)
			{
				returnResult |= TextComparison.ComparisonResult.Sequential;
			}
			if (IsOverlapping)
			{
				returnResult |= TextComparison.ComparisonResult.Overlapping;
			}
			return(returnResult);
		}

		/// <summary>
		/// Before any results the answer is Incompatible. Afterwards an overall value of exactly
		/// Following, Preceding or Equal allows All (60). Equal narrows to Equal|Rollover when
		/// currentResult is exactly Preceding. A combined overall value such as Following|Rollover
		/// gives Incompatible.
		/// </summary>
		public TextComparison.ComparisonResult GetNextAcceptableDifference(TextComparison.ComparisonResult currentResult)
		{
			TextComparison.ComparisonResult returnResult = TextComparison.ComparisonResult.Incompatible;
			TextComparison.ComparisonResult nextResult = currentResult;
			if (ResultsCounter > 0)
			{
				switch (OverallResult)
				{
					case TextComparison.ComparisonResult.Following:
						returnResult = TextComparison.ComparisonResult.All;
						break;
					case TextComparison.ComparisonResult.Equal:
						returnResult = TextComparison.ComparisonResult.All;
						if (nextResult == TextComparison.ComparisonResult.Preceding)
						{
							returnResult = TextComparison.ComparisonResult.Equal | TextComparison.ComparisonResult.Rollover;
						}
						break;
					case TextComparison.ComparisonResult.Preceding:
						returnResult = TextComparison.ComparisonResult.All;
						break;
				}
			}
			return(returnResult);
		}

		#endregion
	}

	#endregion
}
