/*
 * Recognises a nine-digit Canadian social insurance number written as one token. It accepts the
 * number only when its digits pass the Luhn checksum and nothing nearby marks it as arithmetic, an
 * account number or an Australian company number. The token is claimed on merge.
 */
namespace Symenex.NaturalLanguageProcessor
{
	public class SocialInsuranceNumberNoSpacesTokenSequenceMatcher : TokenSequenceMatcher
	{
		public const int IdLength = 9;

		public SocialInsuranceNumberNoSpacesTokenSequenceMatcher()
		{
			this.AddTextLengthAndCategoryComparer(IdLength, "WholeNumber");
			this.AddReplacementCategories("SocialInsuranceNumber");
		}

		public override int HowManyMatched(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			if (initialToken != null && CreditCardTokenSequenceMatcher.IsValidLuhnChecksum(initialToken.Text))
			{
				if (TokenDatePatterns.IsPreviousMathSymbolOrMathText(tokens, initialToken, true, false)
					|| TokenDatePatterns.IsNextMathSymbolOrMathText(tokens, initialToken, true, false))
				{
					return 0;
				}

				// The Australian keywords act here as extra account keywords, so a valid number
				// directly after 'TFN' is still rejected.
				if (SocialSecurityTokenSequenceMatcher.IsAccountNumber(tokens, initialToken, initialToken, SocialInsuranceNumberTokenSequenceMatcher.MightRejectKeywords))
				{
					return 0;
				}

				if (SocialInsuranceNumberTokenSequenceMatcher.IsAcronymAustralianCompanyNumber(tokens, initialToken))
				{
					return 0;
				}

				return 1;
			}
			return 0;
		}

		public override void Merge(ISequentialTokenCollection tokens, ISequentialToken token)
		{
			base.Merge(tokens, token);
			token.IsClaimed = true;
		}
	}
}
