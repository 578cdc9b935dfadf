using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Matches a CPC-style class: a letter-led subclass code, then integer/integer, then a
	/// parenthesized integer group.
	/// </summary>
	public class PatentClassCooperativeTokenSequenceMatcher : TokenSequenceMatcher
	{

		/// <summary>
		/// Create a new patent class (CPC style) pattern matcher.
		/// </summary>
        public PatentClassCooperativeTokenSequenceMatcher()
        {

			// [classSubclass]
			AddCategoryComparer("LetterFollowedByDigitsAndLetters").MustHaveWhiteSpaceAfter();

			// [class]/subclass ( groupNumber )
			AddCategoryComparer("Integer").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("/").MustNotHaveWhiteSpaceAfter();
			AddCategoryComparer("Integer").MustHaveWhiteSpaceAfter();
			// The space is required before the opening parenthesis but not inside it, so "12/34
			// (5)" matches and "12/34(5)" does not.
			AddTextComparerFixedLength("(").MustNotHaveWhiteSpaceAfter();
			AddCategoryComparer("Integer").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength(")");

			// Merged tokens become both PatentClass and PatentClassCooperative.
			AddReplacementCategories("PatentClass", "PatentClassCooperative");
        } // End of constructor
        
    } // End of PatentClassCooperativeTokenSequenceMatcher class
} // End of namespace
