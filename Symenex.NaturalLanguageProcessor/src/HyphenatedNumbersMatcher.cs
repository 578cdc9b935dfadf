namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Matches a number, a hyphen, and a number or letter-digit mix with no spaces between, such as
	/// "12-34" or "12-3a".
	/// </summary>
	public class HyphenatedNumbersMatcher : TokenSequenceMatcher
	{

		/// <summary>
		/// Create a new hyphen pattern matcher.
		/// </summary>
        public HyphenatedNumbersMatcher()
        {
			AddCategoryComparer("MathNumber").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("-").MustNotHaveWhiteSpaceAfter();
			AddCategoryComparer("MathNumber", "MixedLettersAndDigits");

			AddReplacementCategories("HyphenatedNumber");
        } // End of constructor
        
    } // End of HyphenatedNumbersMatcher class
} // End of namespace
