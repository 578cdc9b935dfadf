/*
 * Collects report entries for tokens that carry selected categories, one entry per matching token
 * in document order. GetSpecificsResults asks for five identifier categories and then sets a
 * readable group name and message on each entry. It runs the Luhn check on Canadian numbers, so
 * invalid ones become errors.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Symenex.NaturalLanguageProcessor
{
	public class TokenResultsByCategory
	{
		[return: NotNullIfNotNull("tokens")]
		public static List<TokenResult>? GetSpecificsResults([AllowNull] TokenLinkedList tokens)
		{
			var tokenCategories = new List<string>() { "FederalEmployerIdentificationNumber", "SocialSecurity", "Email", "NationalInsuranceNumber", "SocialInsuranceNumber" };
			var results = GetResults(tokens, tokenCategories);
			if (results != null)
			{
				foreach (var item in results)
				{
					if (item != null && item.GroupNameId != null)
					{
						// The switch relies on GroupNameId holding the category matched in
						// GetResults. NationalInsuranceNumber is shortened to NINO, and Email gets
						// no message.
						switch (item.GroupNameId)
						{
							case "FederalEmployerIdentificationNumber":
								item.GroupNameId = "FederalEmployerIdentificationNumber";
								item.Message = "US Federal Employer Identification Number (FEIN)";
								break;

							case "SocialSecurity":
								item.GroupNameId = "SocialSecurity";
								item.Message = "US Social Security Number (SSN)";
								break;

							case "Email":
								item.GroupNameId = "Email";
								break;

							case "NationalInsuranceNumber":
								item.GroupNameId = "NINO";
								item.Message = "UK National Insurance Number";
								break;

							case "SocialInsuranceNumber":
								item.GroupNameId = "SocialInsuranceNumber";
								item.Message = "Canadian Social Insurance Number (SIN)";
								SocialInsuranceNumberTokenSequenceMatcher.CheckForError(item);
								break;
						}
					}
				}
			}
			return results;
		}

		[return: NotNullIfNotNull("tokens")]
		public static List<TokenResult>? GetResults([AllowNull] TokenLinkedList tokens, params string[] tokenCategories)
			=> GetResults(tokens, new List<string>(tokenCategories));

		[return: NotNullIfNotNull("tokens")]
		public static List<TokenResult>? GetResults([AllowNull] TokenLinkedList tokens, List<string> tokenCategories)
		{
			var list = new List<TokenResult>();
			if (tokens != null)
			{
				// Null tokens give an empty list, not null. A token that matches several
				// categories still yields one result, named by the match that HasCategory reports.
				for (ISequentialToken? token = tokens.First; token != null; token = tokens.Next(token))
				{
					if (token.HasCategory(tokenCategories, out var match))
					{
						var result = new TokenResult(new List<IToken>() { token }, match, null, null, TokenResultSeverity.None);
						list.Add(result);
					}
				}
			}
			return list;
		}
	}
}
