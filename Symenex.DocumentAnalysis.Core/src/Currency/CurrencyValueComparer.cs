using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Currency
{
	/// <summary>
	/// A custom comparer for matching currency values with possible M for million, B for billion or T for trillion.
	/// </summary>
	public class CurrencyValueComparer : CustomComparerBase
	{
		#region Static readonly fields
		/// <summary>
		/// The allowed categories currency values with possible postfix M, B, or T, or a MathNumber.
		/// </summary>
		private static readonly HashSet<string> CurrencyValueCategories = new HashSet<string> { "MathNumber", "DigitFollowedByLettersAndDigits" };
		#endregion
		#region constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CurrencyValueComparer"/> class.
		/// </summary>
		public CurrencyValueComparer()
			: base(CurrencyValueCategories, false)
		{
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Evaluates whether the specified token is a match to all the currency value requirements.     
		/// </summary>
		/// <param name="searchContext">Provides hints as to whether this is a First, Middle or Terminal comparison and also remembers matches found for subsequent matches.</param>
		/// <param name="token">The token to test.</param>
		/// <returns>The compare result of whether the currency value matches the requirements.</returns>
		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			// A disallowed result from the base category check ends the comparison before any
			// suffix parsing, so tokens outside the two allowed categories never reach the text
			// checks below.
			if (base.EqualsPlus(searchContext, token) == CompareResult.NoMatch) return CompareResult.NoMatch;
			var result = CompareResult.NoMatch;
			if (token.HasCategory("MathNumber")) result = CompareResult.FullMatch;
			else if (token.HasCategory("DigitFollowedByLettersAndDigits"))
			{
				// Tokens in this category are taken to have at least one character, so len - 1 is
				// a valid index.
				var len = token.Text.Length;
				var suffixChar = token.Text[len - 1];// a letter that signified millions, billion or trillion
				// The suffix test is case sensitive; "12m" or "3b" never match here.
				if (suffixChar == 'M' || suffixChar == 'B' || suffixChar == 'T')
				{// if the right part is really a math number, then it is a match
					// The text without its last character is tokenized again, e.g. "1.5B" becomes
					// "1.5", which must come back as a single MathNumber token.
					var tokenLinkedList = Tokenizer.StandardBaseline(token.Text.Substring(0, len - 1)); // will trim any white spaces to the right
					// More than one token, for example "1 5" before the suffix, means the prefix
					// is not a single number and stays disallowed.
					if (tokenLinkedList != null && tokenLinkedList.Count == 1)
					{
						var node = tokenLinkedList.First;
						if (node != null && node.HasCategory("MathNumber")) result = CompareResult.FullMatch;
					}
				}
			}
			// The result is pushed only on a match, so later comparisons in the same search can
			// see what was found.
			PushResultIfMatch(searchContext, result);
			return result;
		}
		#endregion
	}
}
