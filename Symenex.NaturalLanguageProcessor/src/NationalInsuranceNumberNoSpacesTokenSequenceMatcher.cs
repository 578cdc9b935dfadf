/*
 * Recognises a UK insurance number written as one nine-character token and marks the merged token
 * as claimed.
 */
using System;

namespace Symenex.NaturalLanguageProcessor
{
	public class NationalInsuranceNumberNoSpacesTokenSequenceMatcher : TokenSequenceMatcher
	{
		public const int IdLength = 9;

		public NationalInsuranceNumberNoSpacesTokenSequenceMatcher()
		{
			this.AddTextLengthAndCategoryComparer(IdLength, "LetterFollowedByDigitsAndLetters");
			this.AddReplacementCategories("NationalInsuranceNumber");
		}

		public override int HowManyMatched(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			if (initialToken != null)
			{
				var text = initialToken.Text;
				// The required shape is two uppercase letters, six digits and one uppercase
				// letter, so 'AB123456C' returns 1. Neither tokens nor howManyMatched is
				// consulted.
				if (text.Length == IdLength
					&& Char.IsUpper(text[0])
					&& Char.IsUpper(text[1])
					&& Char.IsDigit(text[2])
					&& Char.IsDigit(text[3])
					&& Char.IsDigit(text[4])
					&& Char.IsDigit(text[5])
					&& Char.IsDigit(text[6])
					&& Char.IsDigit(text[7])
					&& Char.IsUpper(text[8]))
				{
					return 1;
				}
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
