/*
 * Recognises a Canadian social insurance number spelled as three three-digit groups with optional
 * hyphens. It reuses the spacing, math and account-context checks from
 * SocialSecurityTokenSequenceMatcher. It then rejects numbers preceded by the acronym ACN in its
 * dotted or spaced forms. CheckForError is applied later to reported results and flags those whose
 * first token fails the Luhn checksum.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
	public class SocialInsuranceNumberTokenSequenceMatcher : TokenSequenceMatcher
	{
		/// <summary>
		/// A keyword in this set rejects the number when it sits right before it. It also rejects
		/// the number when it lies within three words and no ID keyword does.
		/// </summary>
		public static readonly HashSet<string> MightRejectKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"ACN", "TFN", "Australian", "A.C.N.", "T.F.N."
		};

		public SocialInsuranceNumberTokenSequenceMatcher()
		{
			this.AddTextLengthAndCategoryComparer(3, "WholeNumber");
			this.AddOptionalTextComparer("-");
			this.AddTextLengthAndCategoryComparer(3, "WholeNumber");
			this.AddOptionalTextComparer("-");
			this.AddTextLengthAndCategoryComparer(3, "WholeNumber");
			this.AddReplacementCategories("SocialInsuranceNumber");
		}

		public override int HowManyMatched(ISequentialTokenCollection? tokens, ISequentialToken? initialToken, int howManyMatched)
		{
			// A count of 4, meaning one hyphen without the other, is rejected inside this call.
			howManyMatched = SocialSecurityTokenSequenceMatcher.CheckForMathAndSpacing(tokens, initialToken, howManyMatched, MightRejectKeywords);
			if (howManyMatched != 0)
			{
				if (IsAcronymAustralianCompanyNumber(tokens, initialToken))
				{
					howManyMatched = 0;
				}
				else
				{
					this.MergeThisMany = howManyMatched;
				}
			}
			return howManyMatched;
		}

		/// <summary>
		/// Walks backward from the number. It skips one punctuation token other than '.', then an
		/// optional 'number'. It then tries 'A.C.N.' read right to left. Failing that, it tries
		/// 'N', an optional '.', 'C', an optional '.', and then 'A' or 'A.'. Each successful step
		/// moves the shared cursor, so the second attempt starts where the first one stopped.
		/// </summary>
		public static bool IsAcronymAustralianCompanyNumber(ISequentialTokenCollection? tokens, ISequentialToken? initialToken)
		{
			if (tokens != null && initialToken != null)
			{
				var prevToken = tokens.Previous(initialToken);
				if (prevToken != null && prevToken.Text != "." && StringHelper.IsPunctuation(prevToken.Text))
				{
					prevToken = tokens.Previous(prevToken);
				}

				IsSpecialMatch(tokens, ref prevToken, "number");

				// Number, N., C., A. / Number, N.C.A. / Number, N., C., A
				if (IsSpecialMatch(tokens, ref prevToken, ".")
					&& IsSpecialMatch(tokens, ref prevToken, "N")
					&& IsSpecialMatch(tokens, ref prevToken, ".")
					&& IsSpecialMatch(tokens, ref prevToken, "C"))
				{
					// Number, N., C., A.
					if (IsSpecialMatch(tokens, ref prevToken, "."))
					{
						// Number, N., C., A.
						if (IsSpecialMatch(tokens, ref prevToken, "A", false))
						{
							return true;
						}
					}
					// Number, N., C., A
					else if (IsSpecialMatch(tokens, ref prevToken, "A.", false))
					{
						return true;
					}
				}

				// Number, N., C., A. / Number, N.C.A. / Number, N., C., A
				// Could also be "N" or N.
				if (IsSpecialMatch(tokens, ref prevToken, "N"))
				{
					// Number, N, C, A.
					IsSpecialMatch(tokens, ref prevToken, ".");
					if (IsSpecialMatch(tokens, ref prevToken, "C"))
					{
						// Number, N, C, A.
						IsSpecialMatch(tokens, ref prevToken, ".");
						if (IsSpecialMatch(tokens, ref prevToken, "A", false)
							|| IsSpecialMatch(tokens, ref prevToken, "A.", false))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Compares case-insensitively and moves the cursor to the previous token only on success.
		/// Unless checkForPreviousBreak is false, a token with a tab or line break before it fails.
		/// This keeps the acronym on one line, while its first letter may start a line.
		/// </summary>
		private static bool IsSpecialMatch(ISequentialTokenCollection tokens, ref ISequentialToken? currentToken, string text, bool checkForPreviousBreak = true)
		{
			if (tokens != null && currentToken != null && text.Equals(currentToken.Text, StringComparison.OrdinalIgnoreCase))
			{
				if (!checkForPreviousBreak || (!currentToken.HasTabBefore && !currentToken.LineBreakBefore))
				{
					currentToken = tokens.Previous(currentToken);
					return true;
				}
			}
			return false;
		}

		public static void CheckForError(TokenResult? result)
		{
			if (result != null && result.TextSources != null && result.TextSources.Count > 0)
			{
				var phrase = result.TextSources[0];
				if (phrase != null && phrase.Tokens != null && phrase.Tokens.Count > 0)
				{
					var token = phrase.Tokens[0];
					if (token != null)
					{
						if (!CreditCardTokenSequenceMatcher.IsValidLuhnChecksum(token.Text))
						{
							result.Message = "This Canadian Social Insurance Number (SIN) contains a typo or is invalid.";
							result.Severity = TokenResultSeverity.Error;
						}
					}
				}
			}
		}
	}
}
