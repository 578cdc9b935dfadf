/*
 * Recognises a US employer identification number written as a two-digit and a seven-digit whole
 * number, optionally joined by a '-' with no white space either side. It rejects the number when
 * the inherited comma, decimal, tab or line-feed check fires, when account keywords are near, or
 * when arithmetic surrounds it.
 */
namespace Symenex.NaturalLanguageProcessor
{
	public class FederalEmployerIdentificationNumberTokenSequenceMatcher : TokenSequenceMatcher
	{
		public FederalEmployerIdentificationNumberTokenSequenceMatcher()
		{
			this.AddTextLengthAndCategoryComparer(2, "WholeNumber");
			var comparer = this.AddOptionalTextComparerFixedLength("-");
			comparer.MustNotHaveWhiteSpaceBefore();
			comparer.MustNotHaveWhiteSpaceAfter();
			this.AddTextLengthAndCategoryComparer(7, "WholeNumber");
			this.AddReplacementCategories("FederalEmployerIdentificationNumber");
		}

		public override int HowManyMatched(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			if (tokens != null)
			{
				if (HasCommaDecimalNumberOrTabOrLinefeed(tokens, initialToken, howManyMatched)) { return 0; }

				var lastToken = tokens.Next(initialToken, howManyMatched - 1);
				if (SocialSecurityTokenSequenceMatcher.IsAccountNumber(tokens, initialToken, lastToken)) { return 0; }
				if (TokenDatePatterns.IsPreviousMathSymbolOrMathText(tokens, initialToken, true, false)
					|| TokenDatePatterns.IsNextMathSymbolOrMathText(tokens, lastToken, true, false))
				{
					return 0;
				}

				// Two tokens means the hyphen was absent, as in '12 3456789'. Such a bare pair is
				// rejected when a token on the same line, on either side, is a MathNumber.
				if (howManyMatched == 2)
				{
					// Make sure the number isn't on the same line as other math numbers
					var token2 = tokens.Previous(initialToken);
					if (token2 != null && token2.LineNumber == initialToken!.LineNumber && token2.HasCategory("MathNumber"))
					{
						return 0;
					}
					token2 = tokens.Next(lastToken);
					if (token2 != null && token2.LineNumber == initialToken!.LineNumber && token2.HasCategory("MathNumber"))
					{
						return 0;
					}
				}
			}
			// Also reached when tokens is null, so the match is then accepted with no context
			// check at all.
			this.MergeThisMany = howManyMatched;
			return howManyMatched;
		}
	}
}
