/*
 * Recognises a US social security number as three-, two- and four-digit groups with optional
 * hyphens, and supplies context tests shared with the other identifier matchers.
 * CheckForMathAndSpacing is the main filter. It rejects mixed hyphenation, the layout the
 * inherited check flags, account contexts found by IsAccountNumber, and nearby arithmetic.
 * IsKeywordNearby does the word-window search behind IsAccountNumber.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
	public class SocialSecurityTokenSequenceMatcher : TokenSequenceMatcher
	{
		/// <summary>
		/// Words that mark a number as a bank or account number rather than an identifier.
		/// </summary>
		private static readonly HashSet<string> AccountKeyword = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"Account", "ABA", "Bank", "Routing", "Deposit", "Funds", "Transfer", "Acc", "Acct", "Accs", "Accts", "Acnt", "Acnts"
		};

		/// <summary>
		/// Words that mark a number as an identifier; in IsAccountNumber they outweigh the account
		/// words.
		/// </summary>
		private static readonly HashSet<string> IdKeyword = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"Social", "SSN", "Security", "National", "NIN", "NINO", "NI", "Insurance", "Employer", "Tax", "SIN", "FEIN", "EIN", "ID", "Employer", "Identification"
		};

		public SocialSecurityTokenSequenceMatcher()
		{
			this.AddTextLengthAndCategoryComparer(3, "WholeNumber");
			this.AddOptionalTextComparer("-");
			this.AddTextLengthAndCategoryComparer(2, "WholeNumber");
			this.AddOptionalTextComparer("-");
			this.AddTextLengthAndCategoryComparer(4, "WholeNumber");
			this.AddReplacementCategories("SocialSecurity");
		}

		public override int HowManyMatched(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			howManyMatched = CheckForMathAndSpacing(tokens, initialToken, howManyMatched);
			if (howManyMatched != 0)
			{
				this.MergeThisMany = howManyMatched;
			}
			return howManyMatched;
		}

		/// <summary>
		/// The order of the checks matters. Alternative keywords in the single word before the
		/// start win outright. Next, any ID keyword within three words either side returns false.
		/// Only then do account or alternative keywords within three words return true. So 'SSN
		/// account 123-45-6789' is not an account number, because 'SSN' is checked before
		/// 'account'.
		/// </summary>
		public static bool IsAccountNumber(ISequentialTokenCollection? tokens, ISequentialToken? startToken, ISequentialToken? endToken, HashSet<string>? alternativeAccountKeyword = null)
		{
			if (IsKeywordNearby(tokens, startToken, null, alternativeAccountKeyword, 1))
			{
				return true;
			}
			if (IsKeywordNearby(tokens, startToken, endToken, IdKeyword, 3))
			{
				return false;
			}
			if (IsKeywordNearby(tokens, startToken, endToken, AccountKeyword, 3)
				|| IsKeywordNearby(tokens, startToken, endToken, alternativeAccountKeyword, 3))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Backward, leading punctuation is skipped and then up to wordDistance tokens are checked,
		/// across line breaks. Forward, the same runs but stops at the first token that starts a
		/// new line. Punctuation inside the window counts toward the distance, and null keywords
		/// give false.
		/// </summary>
		private static bool IsKeywordNearby(
			ISequentialTokenCollection? tokens, ISequentialToken? startToken, ISequentialToken? endToken, HashSet<string>? keywords, int wordDistance = 3)
		{
			if (tokens != null && keywords != null)
			{
				if (startToken != null)
				{
					var prevToken = tokens.Previous(startToken);
					for (; prevToken != null && StringHelper.IsPunctuation(prevToken.Text); prevToken = tokens.Previous(prevToken)) { }

					for (int i = wordDistance; prevToken != null && i > 0; i--, prevToken = tokens.Previous(prevToken))
					{
						if (keywords.Contains(prevToken.Text))
						{
							return true;
						}
					}
				}

				if (endToken != null)
				{
					var nextToken = tokens.Next(endToken);
					for (; nextToken != null && !nextToken.LineBreakBefore && StringHelper.IsPunctuation(nextToken.Text); nextToken = tokens.Next(nextToken)) { }

					for (int i = wordDistance; nextToken != null && !nextToken.LineBreakBefore && i > 0; i--, nextToken = tokens.Next(nextToken))
					{
						if (keywords.Contains(nextToken.Text))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public static int CheckForMathAndSpacing(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched, HashSet<string>? optionalRejectKeywords = null)
		{
			// Four tokens means exactly one of the two optional hyphens was present, as in '123-45
			// 6789', and this is rejected.
			if (howManyMatched == 4) { return 0; }

			if (tokens != null)
			{
				if (HasCommaDecimalNumberOrTabOrLinefeed(tokens, initialToken, howManyMatched)) { return 0; }

				var lastToken = tokens.Next(initialToken, howManyMatched - 1);
				if (IsAccountNumber(tokens, initialToken, lastToken, optionalRejectKeywords)) { return 0; }

				// Three tokens is the unhyphenated form. It is rejected when a neighbour on the
				// same line is a MathNumber.
				if (howManyMatched == 3)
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
				else if (TokenDatePatterns.IsPreviousMathSymbolOrMathText(tokens, initialToken, true, false)
					|| TokenDatePatterns.IsNextMathSymbolOrMathText(tokens, lastToken, true, false))
				{
					return 0;
				}
				else if (initialToken != null)
				{
					// In the hyphenated form both separators must touch their digits on both
					// sides, so '123 - 45 - 6789' fails. Next(secondToken, 2) skips the middle
					// group to reach the second hyphen.
					var secondToken = tokens.Next(initialToken);
					if (secondToken == null || secondToken.HasWhiteSpaceBefore || secondToken.HasWhiteSpaceAfter) { return 0; }
					var lastSecondToken = tokens.Next(secondToken, 2);
					if (lastSecondToken == null || lastSecondToken.HasWhiteSpaceBefore || lastSecondToken.HasWhiteSpaceAfter) { return 0; }
				}
			}
			return howManyMatched;
		}
	}
}
