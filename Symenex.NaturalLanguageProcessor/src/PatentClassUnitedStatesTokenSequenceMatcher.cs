using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Matches a USPTO-style class such as a number or letter-led code, a slash, a subclass code,
    /// and an optional decimal after a space.
    /// </summary>
    public class PatentClassUnitedStatesTokenSequenceMatcher : TokenSequenceMatcher
    {

        /// <summary>
        /// Create a new patent class (USPTO style) pattern matcher.
        /// </summary>
        public PatentClassUnitedStatesTokenSequenceMatcher()
        {

			// [class]/smth
			AddCategoryComparer("MathNumber", "LetterFollowedByDigitsAndLetters").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("/").MustNotHaveWhiteSpaceAfter();
			AddCategoryComparer("MathNumber", "DigitFollowedByLettersAndDigits", "LetterFollowedByDigitsAndLetters");
            // The trailing decimal is optional and must be separated by whitespace, so it never
            // fuses with the subclass token.
            ITokenComparer tokenSpecifyingDecimal = AddCategoryComparer("Decimal");
            tokenSpecifyingDecimal.MustHaveWhiteSpaceBefore();
            tokenSpecifyingDecimal.Optional = true;

            // Merged tokens become both PatentClass and PatentClassUnitedStates.
            AddReplacementCategories("PatentClass", "PatentClassUnitedStates");
        } // End of constructor

    } // End of PatentClassUnitedStatesTokenSequenceMatcher class
} // End of namespace
