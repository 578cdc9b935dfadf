/*
 * Six matchers merge a word followed directly by a bracketed plural ending, such as item(s) or
 * item[s], into one token categorized SingularAndPlural. They differ in bracket style (parentheses
 * or square brackets), in which word casings they accept and in which ending spellings they allow.
 * Every variant keeps existing categories with a listed set of exceptions and sets
 * CanOverideClaimed.
 */
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Parentheses form that accepts any Word and only the ending text s.
	/// </summary>
	public class SingularAndPluralTokenSequenceMatcher : TokenSequenceMatcher
	{

		/// <summary>
		/// Create a new singular/plural pattern matcher.
		/// </summary>
        public SingularAndPluralTokenSequenceMatcher()
        {

			// No white space is allowed between any of the four tokens, so neither item (s) nor
			// item( s ) matches.
			AddCategoryComparer("Word").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("(").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("s").MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength(")");

			KeepExistingCategories = true;
			KeepExistingCategoriesExceptions = new HashSet<string>() { "SingleLetter" };
			// Lets the word be merged even when it is already claimed.
			CanOverideClaimed = true;

			AddReplacementCategories("SingularAndPlural");
        } // End of constructor
        
    } // End of SingularAndPluralTokenSequenceMatcher class


	/// <summary>
	/// Parentheses form for words not categorized Lowercase, taking s, S, es or ES as the ending.
	/// </summary>
	public class SingularAndPluralCapitalizedTokenSequenceMatcher : TokenSequenceMatcher
	{
		/// <summary>
		/// Create a new capitalized singular/plural pattern matcher.
		/// </summary>
		public SingularAndPluralCapitalizedTokenSequenceMatcher()
		{

			ITokenComparer comparer = AddCategoryComparer("Word");
			comparer.AddNotCategories("Lowercase");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparerFixedLength("(");
			comparer.MustNotHaveWhiteSpaceAfter();
			// AddTexts widens this one comparer to several spellings, so the pattern still has
			// exactly four positions.
			comparer = AddTextComparer("s");
			comparer.AddTexts("S");
			comparer.AddTexts("es");
			comparer.AddTexts("ES");
			comparer.MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength(")");

			KeepExistingCategories = true;
			// The exceptions repeat the casing category that the word comparer excludes, alongside
			// SingleLetter.
			KeepExistingCategoriesExceptions = new HashSet<string>() { "SingleLetter", "Lowercase" };
			CanOverideClaimed = true;

			AddReplacementCategories("SingularAndPlural");
		} // End of constructor

	} // End of SingularAndPluralCapitalizedTokenSequenceMatcher class


	/// <summary>
	/// Parentheses form for words that are not Uppercase, Capitalized or MixedCase, with the same
	/// four endings.
	/// </summary>
	public class SingularAndPluralLowercaseTokenSequenceMatcher : TokenSequenceMatcher
	{
		/// <summary>
		/// Create a new lowercase singular/plural pattern matcher.
		/// </summary>
		public SingularAndPluralLowercaseTokenSequenceMatcher()
		{

			ITokenComparer comparer = AddCategoryComparer("Word");
			comparer.AddNotCategories("Uppercase", "Capitalized", "MixedCase");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparerFixedLength("(");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparer("s");
			comparer.AddTexts("S");
			comparer.AddTexts("es");
			comparer.AddTexts("ES");
			comparer.MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength(")");

			KeepExistingCategories = true;
			// Together with SingleLetter, these exceptions list the same three casing categories
			// the word comparer rules out.
			KeepExistingCategoriesExceptions = new HashSet<string>() { "SingleLetter", "Uppercase", "Capitalized", "MixedCase" };
			CanOverideClaimed = true;

			AddReplacementCategories("SingularAndPlural");
		} // End of constructor

	} // End of SingularAndPluralLowercaseTokenSequenceMatcher class


	/// <summary>
	/// Square-bracket form that accepts any Word with the ending s or es, as in item[s] or box[es].
	/// </summary>
	public class SingularAndPluralTokenSequenceMatcherSqrBrackets : TokenSequenceMatcher
	{

		/// <summary>
		/// Create a new singular/plural pattern matcher.
		/// </summary>
		public SingularAndPluralTokenSequenceMatcherSqrBrackets()
		{

			ITokenComparer comparer = AddCategoryComparer("Word");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparerFixedLength("[");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparer("s");
			comparer.AddTexts("es");
			comparer.MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("]");

			KeepExistingCategories = true;
			KeepExistingCategoriesExceptions = new HashSet<string>() { "SingleLetter" };
			CanOverideClaimed = true;

			AddReplacementCategories("SingularAndPlural");
		} // End of constructor

	} // End of SingularAndPluralTokenSequenceMatcherSqrBrackets class


	/// <summary>
	/// Square-bracket form for words not categorized Lowercase, ending in s, S, es or ES.
	/// </summary>
	public class SingularAndPluralCapitalizedTokenSequenceMatcherSqrBrackets : TokenSequenceMatcher
	{
		/// <summary>
		/// Create a new capitalized singular/plural pattern matcher.
		/// </summary>
		public SingularAndPluralCapitalizedTokenSequenceMatcherSqrBrackets()
		{

			ITokenComparer comparer = AddCategoryComparer("Word");
			comparer.AddNotCategories("Lowercase");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparerFixedLength("[");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparer("s");
			comparer.AddTexts("S");
			comparer.AddTexts("es");
			comparer.AddTexts("ES");
			comparer.MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("]");

			KeepExistingCategories = true;
			KeepExistingCategoriesExceptions = new HashSet<string>() { "SingleLetter", "Lowercase" };
			CanOverideClaimed = true;

			AddReplacementCategories("SingularAndPlural");
		} // End of constructor

	} // End of SingularAndPluralCapitalizedTokenSequenceMatcherSqrBrackets class


	/// <summary>
	/// Square-bracket form for words that are not Uppercase, Capitalized or MixedCase, ending in s,
	/// S, es or ES.
	/// </summary>
	public class SingularAndPluralLowercaseTokenSequenceMatcherSqrBrackets : TokenSequenceMatcher
	{
		/// <summary>
		/// Create a new lowercase singular/plural pattern matcher.
		/// </summary>
		public SingularAndPluralLowercaseTokenSequenceMatcherSqrBrackets()
		{

			ITokenComparer comparer = AddCategoryComparer("Word");
			comparer.AddNotCategories("Uppercase", "Capitalized", "MixedCase");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparerFixedLength("[");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = AddTextComparer("s");
			comparer.AddTexts("S");
			comparer.AddTexts("es");
			comparer.AddTexts("ES");
			comparer.MustNotHaveWhiteSpaceAfter();
			AddTextComparerFixedLength("]");

			KeepExistingCategories = true;
			KeepExistingCategoriesExceptions = new HashSet<string>() { "SingleLetter", "Uppercase", "Capitalized", "MixedCase" };
			CanOverideClaimed = true;

			AddReplacementCategories("SingularAndPlural");
		} // End of constructor

	} // End of SingularAndPluralLowercaseTokenSequenceMatcherSqrBrackets class

} // End of namespace
