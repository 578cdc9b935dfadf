/*
 * Recognises numbering such as '[12]', '(iv)', '3.', 'b)' and a bare decimal at the start of a
 * sentence, and tags the merged token BracketNumber or Numbering. The parenthesised matchers store
 * a numeric value on the enclosed token before the base match runs. The Numbering merges add
 * RomanNumeral back when the token had it before merging.
 */
namespace Symenex.NaturalLanguageProcessor
{
	public class PatentParagraphNumberTokenSequenceMatcher : TokenSequenceMatcher
	{
		public PatentParagraphNumberTokenSequenceMatcher()
		{
			this.StartOfSentenceOnly = true;
			this.AddTextComparerFixedLength("[");
			this.AddCategoryComparer("Integer");
			this.AddTextComparerFixedLength("]");
			this.AddReplacementCategories("BracketNumber");
		}
	}

	public class ParenthesesNumberingTokenSequenceMatcher : TokenSequenceMatcher
	{
		public ParenthesesNumberingTokenSequenceMatcher()
		{
			this.AddTextComparerFixedLength("(");
			this.AddCategoryComparer("RomanNumeral", "SingleLetter");
			this.AddTextComparerFixedLength(")");
			this.AddReplacementCategories("Numbering");
		}

		public override int HowManyMatched(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			// Runs before base.HowManyMatched, so the value is set on the token after the opening
			// bracket even when the match then fails. A null tokens throws here.
			var token = tokens!.Next(initialToken);
			if (token != null)
			{
				token.NumericValue = TokenMatcherLetter.GetNumericValue(token);
			}
			return base.HowManyMatched(tokens, initialToken, howManyMatched);
		}

		public override void Merge(ISequentialTokenCollection tokens, ISequentialToken token)
		{
			// Read before base.Merge so the category can be added back to the merged token
			// afterwards.
			bool preserveRomanNumeral = token.HasCategory("RomanNumeral");
			base.Merge(tokens, token);
			if (preserveRomanNumeral)
			{
				token.AddCategories("RomanNumeral");
			}
		}
	}

	public abstract class StartOfSentenceNumberingTokenSequenceMatcher : TokenSequenceMatcher
	{
		/// <summary>
		/// Sets the shared options; the derived constructors run after this one and add their
		/// comparers.
		/// </summary>
		protected StartOfSentenceNumberingTokenSequenceMatcher()
		{
			this.StartOfSentenceOnly = true;
			this.AddReplacementCategories("Numbering");
		}

		public override void Merge(ISequentialTokenCollection tokens, ISequentialToken token)
		{
			var preserveRomanNumeral = token.HasCategory("RomanNumeral");
			base.Merge(tokens, token);
			if (preserveRomanNumeral)
			{
				token.AddCategories("RomanNumeral");
			}
		}
	}

	public class StartOfSentenceParenthesesNumberingTokenSequenceMatcher : StartOfSentenceNumberingTokenSequenceMatcher
	{
		public StartOfSentenceParenthesesNumberingTokenSequenceMatcher()
		{
			this.AddTextComparerFixedLength("(");
			// Any of these categories may sit inside the brackets; the two non-bracket forms use
			// the same set in a different order.
			this.AddCategoryComparer("MathNumber", "RomanNumeral", "DotNumber", "SingleLetter", "DoubleLowercaseLetters", "MixedLettersAndDigits");
			this.AddTextComparerFixedLength(")");
		}

		public override int HowManyMatched(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			var token = tokens!.Next(initialToken);
			if (token != null)
			{
				token.NumericValue = TokenMatcherLetter.GetNumericValue(token);
			}
			return base.HowManyMatched(tokens, initialToken, howManyMatched);
		}
	}

	public class StartOfSentenceNumberPeriodTokenSequenceMatcher : StartOfSentenceNumberingTokenSequenceMatcher
	{
		public StartOfSentenceNumberPeriodTokenSequenceMatcher()
		{
			this.AddCategoryComparer("MathNumber", "RomanNumeral", "DotNumber", "SingleLetter", "DoubleLowercaseLetters", "MixedLettersAndDigits");
			this.AddTextComparerFixedLength(".");
		}
	}

	public class StartOfSentenceNumberParenthesesTokenSequenceMatcher : StartOfSentenceNumberingTokenSequenceMatcher
	{
		public StartOfSentenceNumberParenthesesTokenSequenceMatcher()
		{
			this.AddCategoryComparer("DotNumber", "RomanNumeral", "MathNumber", "SingleLetter", "DoubleLowercaseLetters", "MixedLettersAndDigits");
			this.AddTextComparerFixedLength(")");
		}
	}

	public class StartOfSentenceDecimalNumberTokenSequenceMatcher : StartOfSentenceNumberingTokenSequenceMatcher
	{
		public StartOfSentenceDecimalNumberTokenSequenceMatcher()
		{
			KeepExistingCategories = true;
			// A single Decimal token qualifies unless it is also DecimalWithCommas or Date.
			this.AddCategoryComparer("Decimal")
				.AddNotCategories("DecimalWithCommas", "Date");
		}
	}
}
