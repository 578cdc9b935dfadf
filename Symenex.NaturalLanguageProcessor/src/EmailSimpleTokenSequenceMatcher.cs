/*
 * Recognises an e-mail address as a run of tokens with no white space inside. The run holds up to
 * three word or letter-digit parts joined by '-', '.' or '_', then an '@', then a part after it,
 * then optional parts joined by separators or dots. HowManyMatched then checks the tokens touching
 * the run and the token before its last part. On success it records how many tokens to merge into
 * one token tagged Email.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
	public class EmailSimpleTokenSequenceMatcher : TokenSequenceMatcher
	{
		/// <summary>
		/// Separators that reject the match when they touch it without white space, because the
		/// match then sits inside a longer address-like run.
		/// </summary>
		public HashSet<string> CannotAbut = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			".", "_", "-", "@"
		};

		public EmailSimpleTokenSequenceMatcher()
		{
			var comparer = this.AddCategoryComparer("MixedLettersAndDigits", "Word");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer = this.AddOptionalTextComparerFixedLength("-");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer.AddTexts(".");
			comparer.AddTexts("_");

			comparer = this.AddCategoryComparer("MixedLettersAndDigits", "Word");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer.Optional = true;
			comparer = this.AddOptionalTextComparerFixedLength("-");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer.AddTexts(".");
			comparer.AddTexts("_");

			comparer = this.AddCategoryComparer("MixedLettersAndDigits", "Word");
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer.Optional = true;

			comparer = this.AddTextComparerFixedLength("@");
			comparer.MustNotHaveWhiteSpaceAfter();

			this.AddCategoryComparer("MixedLettersAndDigits", "Word");

			comparer = this.AddTextComparerFixedLength("-");
			comparer.MustNotHaveWhiteSpaceBefore();
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer.AddTexts(".");
			comparer.AddTexts("_");
			comparer.Optional = true;

			comparer = this.AddCategoryComparer("MixedLettersAndDigits", "Word");
			comparer.MustNotHaveWhiteSpaceBefore();
			comparer.Optional = true;

			comparer = this.AddOptionalTextComparerFixedLength(".");
			comparer.MustNotHaveWhiteSpaceBefore();
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer.Optional = true;

			comparer = this.AddCategoryComparer("Word");
			comparer.MustNotHaveWhiteSpaceBefore();
			comparer.Optional = true;

			comparer = this.AddOptionalTextComparerFixedLength(".");
			comparer.MustNotHaveWhiteSpaceBefore();
			comparer.MustNotHaveWhiteSpaceAfter();
			comparer.Optional = true;

			comparer = this.AddCategoryComparer("Word");
			comparer.MustNotHaveWhiteSpaceBefore();
			comparer.Optional = true;

			this.AddReplacementCategories("Email");

			this.CanOverideClaimed = true;
		}

		public override int HowManyMatched(ISequentialTokenCollection tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			// Cleared first so a rejected call leaves no merge count behind from an earlier match.
			this.MergeThisMany = 0;

			// Fewer than three tokens cannot hold a name, an '@' and a further part.
			if (tokens == null || initialToken == null || howManyMatched < 3) { return 0; }

			if (!initialToken.HasWhiteSpaceBefore)
			{
				var prevComparisionToken = tokens.Previous(initialToken);
				if (prevComparisionToken != null && CannotAbut.Contains(prevComparisionToken.Text))
				{
					return 0;
				}
			}

			var lastToken = tokens.Next(initialToken, howManyMatched - 1);
			if (lastToken != null)
			{
				if (!lastToken.HasWhiteSpaceAfter)
				{
					var nextComparisionToken = tokens.Next(lastToken);
					if (nextComparisionToken != null && CannotAbut.Contains(nextComparisionToken.Text))
					{
						// A trailing '.' followed by white space is let through as the end of a
						// sentence. Any other touching separator, or a '.' that runs on into more
						// text, rejects the match.
						if (nextComparisionToken.Text != "." || !nextComparisionToken.HasWhiteSpaceAfter)
						{
							return 0;
						}
					}
				}

				var prevLastToken = tokens.Previous(lastToken);
				if (prevLastToken != null && prevLastToken.Text != "@" && prevLastToken.Text != ".")
				{
					return 0;
				}
			}

			this.MergeThisMany = howManyMatched;
			return howManyMatched;
		}
	}
}
