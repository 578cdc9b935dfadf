namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Matches a letter-digit mix hyphenated to a number, word or another mix, such as "A4-B".
	/// </summary>
	public class MixedLettersAndDigitsHyphenatedMatcher : TokenSequenceMatcher
	{

		/// <summary>
		/// Create a new mixed words with hyphens pattern matcher.
		/// </summary>
        public MixedLettersAndDigitsHyphenatedMatcher()
        {
			AddCategoryComparer("MixedLettersAndDigits").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("-").MustNotHaveWhiteSpaceAfter();
			AddCategoryComparer("MathNumber", "MixedLettersAndDigits", "Word");

			// The merged token stays MixedLettersAndDigits so that later matchers on that category
			// still see it.
			AddReplacementCategories("MixedLettersAndDigits", "MixedLettersAndDigitsHyphenated");
        } // End of constructor
        
    } // End of MixedLettersAndDigitsHyphenatedMatcher class
} // End of namespace
