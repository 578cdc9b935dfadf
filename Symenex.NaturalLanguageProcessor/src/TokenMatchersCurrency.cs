/*
 * Defines two short patterns. One is '$' followed by a MathNumber, with KeepExistingCategories set
 * and two currency categories added. The other is a MathNumber directly followed by '%'.
 */
namespace Symenex.NaturalLanguageProcessor
{
	public class CurrencyUnitedStatesTokenSequenceMatcher : TokenSequenceMatcher
	{
		public CurrencyUnitedStatesTokenSequenceMatcher()
		{
			KeepExistingCategories = true;
			this.AddTextComparerFixedLength("$");
			this.AddCategoryComparer("MathNumber");
			this.AddReplacementCategories("Currency", "CurrencyUnitedStates");
		}
	}

	public class PercentageTokenSequenceMatcher : TokenSequenceMatcher
	{
		public PercentageTokenSequenceMatcher()
		{
			this.AddCategoryComparer("MathNumber")
				.MustNotHaveWhiteSpaceAfter();
			this.AddTextComparerFixedLength("%");
			this.AddReplacementCategories("Percentage");
		}
	}
}
