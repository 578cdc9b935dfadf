using System;

namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Matches an integer, a dot tight on both sides, then "X" or "x", such as "2.x". The result is
	/// categorized DotNumber.
	/// </summary>
	[Obsolete("Instead, use CheckForDotNumbers because it supports multiple dots. Also, it turns out it needs to be done after date recognition but before numbering matchers.")]
	public class NumberDotXMatcher : TokenSequenceMatcher
	{

		/// <summary>
		/// Create a new phrase matcher.
		/// </summary>
		public NumberDotXMatcher()
		{
			AddCategoryComparer("Integer");
			ITokenComparer dot = AddTextComparerFixedLength(".");
			dot.MustNotHaveWhiteSpaceBefore();
			dot.MustNotHaveWhiteSpaceAfter();
			AddTextComparer("X", "x");

			AddReplacementCategories("DotNumber");
		} // End of constructor

	} // End of NumberDotXMatcher class
} // End of namespace
