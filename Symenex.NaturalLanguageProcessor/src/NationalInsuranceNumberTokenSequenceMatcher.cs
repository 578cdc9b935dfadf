/*
 * Recognises the spaced form as five tokens, as in 'AB 12 34 56 C': two uppercase letters, three
 * two-digit numbers and one uppercase letter. The inherited HowManyMatched decides the count.
 */
namespace Symenex.NaturalLanguageProcessor
{
	public class NationalInsuranceNumberTokenSequenceMatcher : TokenSequenceMatcher
	{
		public NationalInsuranceNumberTokenSequenceMatcher()
		{
			this.AddTextLengthAndCategoryComparer(2, "Uppercase");
			this.AddTextLengthAndCategoryComparer(2, "WholeNumber");
			this.AddTextLengthAndCategoryComparer(2, "WholeNumber");
			this.AddTextLengthAndCategoryComparer(2, "WholeNumber");
			this.AddTextLengthAndCategoryComparer(1, "Uppercase");
			this.AddReplacementCategories("NationalInsuranceNumber");
		}
	}
}
