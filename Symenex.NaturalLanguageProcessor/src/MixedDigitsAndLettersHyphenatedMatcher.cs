namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Matches a number hyphenated to a mix, word or single letter, such as "3-D".
	/// </summary>
	public class MixedDigitsAndLettersHyphenatedMatcher : TokenSequenceMatcher
	{

		/// <summary>
		/// Create a new mixed words with hyphens all right matcher.
		/// </summary>
        public MixedDigitsAndLettersHyphenatedMatcher()
        {
			AddCategoryComparer("MathNumber").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("-").MustNotHaveWhiteSpaceAfter();
			AddCategoryComparer("MixedLettersAndDigits", "Word", "SingleLetter");

			AddReplacementCategories("MixedLettersAndDigits", "MixedLettersAndDigitsHyphenated");
        } // End of constructor
        
    } // End of MixedDigitsAndLettersHyphenatedMatcher class
} // End of namespace
