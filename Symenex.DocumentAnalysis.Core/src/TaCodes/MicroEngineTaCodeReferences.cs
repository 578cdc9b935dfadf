using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using TaCode = Symenex.DocumentAnalysis.Core.Common.TaFieldCode;

namespace Symenex.DocumentAnalysis.Core.TaCodes
{
	public class MicroEngineTaCodeReferences : MicroEngineDetectAuthoritiesBase
    {
        protected PatternMatcherBase GetMatcher()
        {
            return new TaCodePatternMatcher();
        }

		protected EGroupName GroupName { get { return EGroupName.TaCode; } }

		private readonly HashSet<string> _generalCitationTriggers = new HashSet<string>();
		private readonly HashSet<string> _citationStateTriggers = new HashSet<string>();
		private readonly HashSet<string> _citationFederalTriggers = new HashSet<string>();

		private readonly HashSet<string> _generalLegislationTriggers = new HashSet<string>();
		private readonly HashSet<string> _legislationFederalTriggers = new HashSet<string>();
		private readonly HashSet<string> _legislationStateTriggers = new HashSet<string>();

		private readonly HashSet<string> _generalRuleTriggers = new HashSet<string>();
		private readonly HashSet<string> _ruleFederalTriggers = new HashSet<string>();
		private readonly HashSet<string> _ruleStateTriggers = new HashSet<string>();
		private readonly HashSet<string> _customTriggers = new HashSet<string>();

		private readonly Dictionary<string, TaFieldCode> _searchStringToFieldCodeMap = new Dictionary<string, TaFieldCode>();
		
		public override void Think(SoftResponse response, PreferencesPlus preferences)
		{
			ProcessResponse(response, preferences, registerResults: true);
		}

		protected void ProcessResponse(SoftResponse response, PreferencesPlus preferences, bool registerResults = true)
		{
			foreach (var document in response.Documents)
			{
				// Only the document with Id 0 is analysed; every other entry in response.Documents
				// is skipped without a message.
				if (document.Id == 0)
				{
					var documentDictionary = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
					var table = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
					if (documentDictionary == null || table == null)
					{
						response.Messages.Add(new MicroEngineMessage()
							                      {
								                      EngineName = GetMicroEngineType(),
								                      Severity = Severity.Warning,
								                      Message = string.Format(Resources.DocumentMissingSeedDataMessage, document.Name)
							                      });
						// A missing document or table seed skips only this document, after the
						// warning is logged; the other documents are still processed.
						continue;
					}

					// Triggers must be collected before the matcher is configured, because the
					// matcher is handed these same sets, not copies. The sets are never cleared
					// here, so triggers persist across calls on this instance.
					ParseFields(document, preferences.WordCategoryToAuthorityType);

					List<TokenResult> results = null;
					// The "as" cast yields null if GetMatcher returns another matcher type. In
					// that case results stays null and nothing is registered for the document.
					var matcher = GetMatcher() as TaCodePatternMatcher;
					if (matcher != null)
					{
						matcher.CitationStateTriggers = _citationStateTriggers;
						matcher.CitationFederalTriggers = _citationFederalTriggers;
						matcher.GeneralCitationTriggers = _generalCitationTriggers;

						matcher.GeneralLegislationTriggers = _generalLegislationTriggers;
						matcher.LegislationFederalTriggers = _legislationFederalTriggers;
						matcher.LegislationStateTriggers = _legislationStateTriggers;

						matcher.GeneralRuleTriggers = _generalRuleTriggers;
						matcher.RuleFederalTriggers = _ruleFederalTriggers;
						matcher.RuleStateTriggers = _ruleStateTriggers;

						matcher.CustomTriggers = _customTriggers;

						int matchCount = 0;
						results = matcher.ProcessTokens(documentDictionary, table, ref matchCount, SpecializedTokenCategories.ExcludedFromResultsEmpty);
					}

					if (results != null)
					{
						// The order matters. String results get their field code data first, then
						// location results are built, then the two are merged. Only after the
						// merge are they split by category.
						ApplyFieldCodesToStringResults(results, document, preferences.WordCategoryToAuthorityType);
						List<TokenResult> resultsByLocation = GetResultsByTaFieldCodeLocation(document, document.TaFieldCodes, preferences.WordCategoryToAuthorityType);
						MergeTaCodeResults(results, resultsByLocation);

						var legislationResults = new List<TokenResult>();
						var ruleResults = new List<TokenResult>();
						var customResults = new List<TokenResult>();
						CategorizeResults(results, legislationResults, ruleResults, customResults, preferences.WordCategoryToAuthorityType);

						if (registerResults)
						{
							document.Matches.TaCodeCitations = results;
							foreach (var tokenResult in results) tokenResult.Message = Resources.CitationMessage;

							document.Matches.TaCodeCustom = customResults;
							foreach (var tokenResult in customResults) tokenResult.Message = Resources.TACustomAuthorityMessage;

							document.Matches.TaCodeLegislation = legislationResults;
							// Rules are stored as a new list, while the other categories store the
							// working list itself.
							document.Matches.TaCodeRules = new List<TokenResult>(ruleResults);
						}
					}
				}
			}
		}

		private void ApplyFieldCodesToStringResults(List<TokenResult> tokenResults, MicroEngineDocument<SequentialTokenPlus> document, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
		{
			// The loop walks a snapshot because matching results are removed from tokenResults
			// inside it.
			foreach (var result in tokenResults.ToList())
			{
				string normalizedLexView = NormalizeAuthorityString(result.MessageTitle);

				TaFieldCode fieldCode;
				if (_searchStringToFieldCodeMap.TryGetValue(normalizedLexView, out fieldCode))
				{
					ApplyTaFieldCodeDataToResult(result, fieldCode, document, preferencesWordCategoryToAuthorityType, false);

					// There are one letter Short Forms that get in here.  We only want them to be captured
					// if they are all uppercase for guarding against something like: d or et or a LAW (it's Am Law... ugly way to get it)
					if (result.CitationForm == CitationForm.ShortForm && result.TaCodeShortForm.Length <= 10)
					{
						// This rule removes lowercase-initial short forms of ten characters or
						// fewer. For example, a match starting with "d" is dropped, but one
						// starting with "D" is kept. Non-letter first characters are always kept.
						char firstChar = result.Tokens.First().Text[0];
						if (Char.IsLetter(firstChar) && Char.IsLower(firstChar))
						{
							tokenResults.Remove(result);
						}
					}
				}
			}
		}

		private List<TokenResult> GetResultsByTaFieldCodeLocation(MicroEngineDocument<SequentialTokenPlus> document, List<TaCode> fieldCodes, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
		{
			var tokenResults = new List<TokenResult>();
			SequentialTokenPlus currentDocumentToken = document.Tokens.FirstOrDefault();
			if (currentDocumentToken == null) return tokenResults;

			// Sort the field codes by position
			fieldCodes.Sort((fc1, fc2) =>
				                {
					                // The sort orders by paragraph, then by character index.
					                // Ascending order is required because currentDocumentToken
					                // only moves forward across calls to
					                // CreateTokenResultFromFieldCode. This sorts
					                // document.TaFieldCodes in place.
					                if (fc1.FieldCode.ParagraphIndex != fc2.FieldCode.ParagraphIndex)
					                {
						                return fc1.FieldCode.ParagraphIndex.CompareTo(fc2.FieldCode.ParagraphIndex);
					                }
					                else
					                {
						                return fc1.FieldCode.CharacterIndex.CompareTo(fc2.FieldCode.CharacterIndex);
					                }
				                });

			foreach (var taFieldCode in fieldCodes)
			{
				// Passing the token by ref lets the next field code resume scanning where this one
				// stopped, instead of restarting from the first token.
				TokenResult result = CreateTokenResultFromFieldCode(taFieldCode, ref currentDocumentToken, document, preferencesWordCategoryToAuthorityType);
				if (result != null)
				{
					tokenResults.Add(result);
				}
			}

			return tokenResults;
		}

		private void MergeTaCodeResults(List<TokenResult> stringMatchTokenResults, List<TokenResult> locationTokenResults)
		{
			// Handle the case in which the text results overlapped the table of authority location.
			// Telling us in which cases to look for ta codes to the left or the right of the text results
			bool expectTaCodesToTheLeftOfText;
			// This must run first. It removes overlapping location results and decides the
			// direction used for the unmatched ones that remain.
			MergeOverlappingTaCodeResults(stringMatchTokenResults, locationTokenResults, out expectTaCodesToTheLeftOfText);

			var locationMatchesLeftOfText = new List<TokenResult>();
			if (expectTaCodesToTheLeftOfText)
			{
				// The loop uses a snapshot because locationTokenResults is modified inside it.
				foreach (var taCodeFieldResult in locationTokenResults.ToList())
				{
					if (taCodeFieldResult.IsTaCodeResultUnmatched)
					{
						// Capture the token immediately to the right
						var tokenToLeft = taCodeFieldResult.HeadToken.Next as SequentialTokenPlus;
						if (tokenToLeft != null)
						{
							var tokens = new List<IToken> { tokenToLeft };
							// This creates a one-token result on the neighbouring token. It copies
							// the form and category data and keeps it flagged as unmatched.
							var taCodeFieldAtText = new TokenResult(tokens, taCodeFieldResult.GroupNameId, taCodeFieldResult.MessageTitle)
							{
								TableOfAuthoritiesCategory = taCodeFieldResult.TableOfAuthoritiesCategory,
								TaCodeLongForm = taCodeFieldResult.TaCodeLongForm,
								TaCodeShortForm = taCodeFieldResult.TaCodeShortForm,
								CitationForm = taCodeFieldResult.CitationForm,
								Text = taCodeFieldResult.Text,
								TaCodeAdjacent = true,
								IsTaCodeResultUnmatched = true,
								EngineName = taCodeFieldResult.EngineName
							};

							locationTokenResults.Remove(taCodeFieldResult);
							locationMatchesLeftOfText.Add(taCodeFieldAtText);
						}
					}
				}
			}

			// Remove results that overlap intrusively
			foreach (var locationResult in locationTokenResults)
			{
				if (locationResult.CitationForm == CitationForm.LongForm)
				{
					// Location results look left of their head token, while the relocated results
					// below look right.
					RemoveShortFormResultsWithinLongForm(stringMatchTokenResults, locationResult, lookLeft: true);
				}
			}
			foreach (var locationResult in locationMatchesLeftOfText)
			{
				if (locationResult.CitationForm == CitationForm.LongForm)
				{
					RemoveShortFormResultsWithinLongForm(stringMatchTokenResults, locationResult, lookLeft: false);
				}
			}

			// Merge the results
			stringMatchTokenResults.AddRange(locationTokenResults);
			// Location results are appended after the string results, so the returned list is not
			// in document order.
			stringMatchTokenResults.AddRange(locationMatchesLeftOfText);
		}

		private void MergeOverlappingTaCodeResults(List<TokenResult> stringMatchTokenResults, List<TokenResult> locationTokenResults, out bool expectTaCodesToTheLeftOfText)
		{
			int rightOverlap = 0;
			int leftOverlap = 0;
			// The inner loop walks this copy, so removals from locationTokenResults do not disturb
			// the iteration. A location result that was already removed can still be compared
			// against later string results.
			var locationResultsCopy = locationTokenResults.ToList();
			// The loop walks a snapshot because string results may be removed while iterating.
			foreach (var stringMatchResult in stringMatchTokenResults.ToList())
			{
				string normalizedStringMatchLexView = NormalizeAuthorityString(stringMatchResult.LexView);

				foreach (var taCodeFieldResult in locationResultsCopy)
				{
					if (TokenResultHelper.TokensOverlap(stringMatchResult, taCodeFieldResult))
					{
						string normalizedLongFormMatch = NormalizeAuthorityString(taCodeFieldResult.TaCodeLongForm);
						string normalizedShortFormMatch = NormalizeAuthorityString(taCodeFieldResult.TaCodeShortForm);

						// If the string based authority subsumes the TA results and the TA result is unmatched or
						// an exact match with one of the Ta Code Strings, reuse the string based results
						if (TokenResultHelper.Subsumes(stringMatchResult, taCodeFieldResult) &&
							(taCodeFieldResult.IsTaCodeResultUnmatched ||
							 string.Equals(normalizedStringMatchLexView, normalizedLongFormMatch, StringComparison.CurrentCultureIgnoreCase) ||
							 string.Equals(normalizedStringMatchLexView, normalizedShortFormMatch, StringComparison.CurrentCultureIgnoreCase)))
						{
							// Remove the location and preserve the short match
							locationTokenResults.Remove(taCodeFieldResult);
							stringMatchResult.TableOfAuthoritiesCategory = taCodeFieldResult.TableOfAuthoritiesCategory;
							stringMatchResult.TaCodeLongForm = taCodeFieldResult.TaCodeLongForm;
							stringMatchResult.TaCodeShortForm = taCodeFieldResult.TaCodeShortForm;
							stringMatchResult.Text = taCodeFieldResult.Text;
							stringMatchResult.MessageTitle = taCodeFieldResult.MessageTitle;
							stringMatchResult.TaCodeAdjacent = true;
							stringMatchResult.TaCodeOnLeft = taCodeFieldResult.TaCodeOnLeft;
							stringMatchResult.IsTaCodeResultUnmatched = false;
							stringMatchResult.GroupNameId = taCodeFieldResult.GroupNameId;
							stringMatchResult.GroupName = taCodeFieldResult.GroupName;
							stringMatchResult.EngineName = taCodeFieldResult.EngineName;
						}
						else
						{
							// Otherwise remove the string match... the location based result should be better.
							stringMatchTokenResults.Remove(stringMatchResult);
							taCodeFieldResult.IsTaCodeResultUnmatched = false;
						}

						// Hack code to detect which presentation method is more common... so we can search for the null ta code results around either the string match results or context field code results
						if (taCodeFieldResult.TaCodeOnLeft)
						{
							leftOverlap++;
						}
						else if (stringMatchResult.TailToken == taCodeFieldResult.HeadToken)
						{
							rightOverlap++;
						}						
					}
					else
					{
						// Hack code to detect which presentation method is more common... so if necessary we can think harder for the facing ta code that didn't resolve with a string match.
						if (taCodeFieldResult.IsTaCodeResultUnmatched)
						{
							// An unmatched code is attached to a non-overlapping string result
							// only when the two are adjacent. A left-side code's tail must follow
							// the text's tail, and a right-side code's tail must precede the
							// text's head. Either case counts as a left overlap.
							if ((taCodeFieldResult.TaCodeOnLeft && taCodeFieldResult.TailToken.Previous != null && taCodeFieldResult.TailToken.Previous == stringMatchResult.TailToken) ||
								(!taCodeFieldResult.TaCodeOnLeft && taCodeFieldResult.TailToken.Next != null && taCodeFieldResult.TailToken.Next == stringMatchResult.HeadToken))
							{
								stringMatchResult.TableOfAuthoritiesCategory = taCodeFieldResult.TableOfAuthoritiesCategory;
								stringMatchResult.TaCodeLongForm = taCodeFieldResult.TaCodeLongForm;
								stringMatchResult.TaCodeShortForm = taCodeFieldResult.TaCodeShortForm;
								stringMatchResult.Text = taCodeFieldResult.Text;
								stringMatchResult.MessageTitle = taCodeFieldResult.MessageTitle;
								stringMatchResult.TaCodeAdjacent = true;
								stringMatchResult.GroupNameId = taCodeFieldResult.GroupNameId;
								stringMatchResult.GroupName = taCodeFieldResult.GroupName;
								stringMatchResult.EngineName = taCodeFieldResult.EngineName;
								locationTokenResults.Remove(taCodeFieldResult);
								leftOverlap++;
							}
						}
					}
				}
			}

			// If most of the ta codes were to the left of the text, we're going to need to look to the right of the ta code results
			// for the text.
			expectTaCodesToTheLeftOfText = leftOverlap > 1 && leftOverlap > rightOverlap;
		}

		// Handle intrusive short form text results.
		// For instance the ta code database may have seeded character sequence "16 At 54" which ends up searching "At 54" which is a string based result too.
		// That creates a weird short character based citation that the ta code census would not count since they didn't put a table of authorities field code around it.
		private static void RemoveShortFormResultsWithinLongForm(List<TokenResult> tokenResults, TokenResult taCodeResult, bool lookLeft)
		{
			string normalizedLongForm = NormalizeAuthorityString(taCodeResult.TaCodeLongForm);
			string normalizedShortForm = NormalizeAuthorityString(taCodeResult.TaCodeShortForm);

			// If the these match exactly they are going to catch the same information so don't remove.
			if (string.Equals(normalizedLongForm, normalizedShortForm, StringComparison.CurrentCultureIgnoreCase))
			{
				return;
			}

			// The window uses the raw long form length, not the normalized one.
			int longFormLength = taCodeResult.TaCodeLongForm.Length;
			var currentDocumentToken = taCodeResult.HeadToken as SequentialTokenPlus;
			if (currentDocumentToken != null)
			{
				int startOffset;
				int endOffset;
				if (lookLeft)
				{
					startOffset = currentDocumentToken.ParagraphCharacterOffset;
					// Here startOffset is the upper bound and endOffset the lower bound. For
					// example, a head at offset 100 with a 30-character long form gives the window
					// 50..100 (100 − 30 − 20).
					endOffset = currentDocumentToken.ParagraphCharacterOffset - longFormLength - 20;
				}
				else
				{
					endOffset = currentDocumentToken.ParagraphCharacterOffsetEnd;
					// In the rightward case, the window runs from the token's end offset up to the
					// offset plus the long form length plus 20. For example, offset 100 and length
					// 30 give an upper bound of 150.
					startOffset = currentDocumentToken.ParagraphCharacterOffset + longFormLength + 20;
				}

				// The loop uses a snapshot because candidates are removed while iterating.
				foreach (var candidate in tokenResults.ToList())
				{
					SequentialTokenPlus candidateComparisonToken;
					if (lookLeft)
					{
						candidateComparisonToken = candidate.TailToken as SequentialTokenPlus;
					}
					else
					{
						candidateComparisonToken = candidate.HeadToken as SequentialTokenPlus;						
					}

					// Candidate short form result falls within the quantity of the new long form 
					if (candidateComparisonToken != null &&
						candidateComparisonToken.LineNumber == currentDocumentToken.LineNumber &&
						candidateComparisonToken.ParagraphCharacterOffset >= endOffset &&
						candidateComparisonToken.ParagraphCharacterOffset <= startOffset &&
						candidate.CitationForm == CitationForm.ShortForm &&
						string.Equals(candidate.TaCodeShortForm, taCodeResult.TaCodeShortForm))
					{
						tokenResults.Remove(candidate);
					}
				}
			}
		}

		private TokenResult CreateTokenResultFromFieldCode(TaFieldCode taFieldCode, ref SequentialTokenPlus currentDocumentToken, MicroEngineDocument<SequentialTokenPlus> document, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
		{
			TokenResult tokenResult = null;
			var fieldCode = taFieldCode.FieldCode;
			var codeParagraphIndex = fieldCode.ParagraphIndex;
			var codeCharacterIndex = fieldCode.CharacterIndex;

			// Each iteration either yields a result or advances one token. When tokens run out,
			// or the scan reaches a later paragraph, the method returns null and the field code
			// produces no result.
			while (tokenResult == null && currentDocumentToken != null)
			{
				if (currentDocumentToken.LineNumber > codeParagraphIndex)
				{
					break;
				}

				if (currentDocumentToken.LineNumber == codeParagraphIndex)
				{
					var previousToken = currentDocumentToken.Previous;

					// If the first token of the paragraph already lies past the code index, the
					// code precedes all text on the line, so the search looks forward.
					if (previousToken == null || currentDocumentToken.LineNumber != previousToken.LineNumber)
					{
						if (currentDocumentToken.ParagraphCharacterOffset > codeCharacterIndex)
						{
							tokenResult = FindFieldCodeMatch(currentDocumentToken, searchForward: true, field: taFieldCode, document: document, preferencesWordCategoryToAuthorityType: preferencesWordCategoryToAuthorityType);
							continue;
						}
					}

					// Make sure we didn't go past the location of the field code index
					if (currentDocumentToken.ParagraphCharacterOffset <= codeCharacterIndex)
					{
						var nextToken = currentDocumentToken.Next as SequentialTokenPlus;
						// The token chosen is the last one on the paragraph at or before the code
						// index. That is the token immediately left of the code.
						if (nextToken == null || nextToken.LineNumber != codeParagraphIndex || nextToken.ParagraphCharacterOffset > codeCharacterIndex)
						{
							tokenResult = FindFieldCodeMatch(currentDocumentToken, searchForward: false, field: taFieldCode, document: document, preferencesWordCategoryToAuthorityType: preferencesWordCategoryToAuthorityType);

							// A left-side result that stays unmatched is replaced by a right-side
							// match on the next token when one exists in the same paragraph.
							if (tokenResult.IsTaCodeResultUnmatched && nextToken != null && nextToken.LineNumber == codeParagraphIndex)
							{
								var rightResult = FindFieldCodeMatch(nextToken, searchForward: true, field: taFieldCode, document: document, preferencesWordCategoryToAuthorityType: preferencesWordCategoryToAuthorityType);
								if (!rightResult.IsTaCodeResultUnmatched)
								{
									tokenResult = rightResult;
								}
							}
						}
					}
				}

				if (tokenResult == null)
				{
					currentDocumentToken = currentDocumentToken.Next as SequentialTokenPlus;
				}
			}

			// If we found a token, set the results data.
			if (tokenResult != null)
			{
				ApplyTaFieldCodeDataToResult(tokenResult, taFieldCode, document, preferencesWordCategoryToAuthorityType, true);
			}

			return tokenResult;
		}

		private TokenResult FindFieldCodeMatch(SequentialTokenPlus fieldCodeToken, bool searchForward, TaCode field, MicroEngineDocument<SequentialTokenPlus> document, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
		{
			// Short forms aren't associated with the authority category as part of the field text.  We need to do a look up to determine the message category
			// to apply to this field result.
			int fieldCategory = field.Category;
			// A short-form-only field takes its category from the long form field with the same
			// short form, when one exists. Otherwise it keeps its own category.
			if (field.LongForm == null)
			{
				TaCode longFormField = document.AssociatedLongFormFieldCode(field.ShortForm);
				if (longFormField != null)
				{
					fieldCategory = longFormField.Category;
				}
			}

			var tokens = new List<IToken> { fieldCodeToken };
			return new TokenResult(tokens, CategoryToGroupNameId(fieldCategory,  preferencesWordCategoryToAuthorityType))
			       	{
			       		IsTaCodeResultUnmatched = true,
						TaCodeAdjacent = true,
						TaCodeOnLeft = searchForward,
						EngineName = CategoryToEngineName(fieldCategory, preferencesWordCategoryToAuthorityType)
			       	};
		}

		private bool IsFieldCodeMatch(SequentialTokenPlus startDocumentToken, SequentialTokenPlus endDocumentToken, TokenLinkedList fieldCodeTokenList)
		{
			if (startDocumentToken == null || endDocumentToken == null || fieldCodeTokenList == null || fieldCodeTokenList.IsEmpty)
			{
				return false;
			}

			bool isMatch = true;
			SequentialTokenPlus docToken = startDocumentToken;
			ISequentialToken fieldToken = fieldCodeTokenList.First;

			const int tokenProximityToSearch = 4;
			// At most four leading tokens are compared pairwise. Reaching endDocumentToken or the
			// end of either list within that span means no match.
			for (int i = 0; i < tokenProximityToSearch; i++)
			{
				// Mismatched text - no match
				if (!string.Equals(docToken.Text, fieldToken.Text, StringComparison.CurrentCultureIgnoreCase))
				{
					isMatch = false;
					break;
				}

				docToken = docToken.Next as SequentialTokenPlus;
				fieldToken = fieldToken.Next;

				// We're out of tokens but require more, no match.
				if (docToken == null || docToken == endDocumentToken || fieldToken == null)
				{
					isMatch = false;
					break;
				}
			}

			if (isMatch)
			{
				// After the leading span matches, the match also requires the end token to equal
				// the last field token.
				isMatch = string.Equals(endDocumentToken.Text, fieldCodeTokenList.Last.Text, StringComparison.CurrentCultureIgnoreCase);
			}

			return isMatch;
		}

		private void CategorizeResults(List<TokenResult> results, List<TokenResult> legislationResults, List<TokenResult> ruleResults, List<TokenResult> customResults, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
		{
			// Delegate the ultimate results to the right engines
			for (int i = results.Count - 1; i >= 0; i--)
			{
				EAuthorityType authorityType;
				var result = results[i];
				// Category 0, or a category absent from the preferences map, counts as Unknown and
				// goes to the custom results.
				if (result.TableOfAuthoritiesCategory != 0)
				{
					EAuthorityType localType;
					authorityType = preferencesWordCategoryToAuthorityType.TryGetValue(result.TableOfAuthoritiesCategory, out localType) ? localType : EAuthorityType.Uncategorized;
				}
				else
				{
					authorityType = EAuthorityType.Uncategorized;
				}

				if (authorityType == EAuthorityType.Uncategorized)
				{
					customResults.Add(result);
					results.RemoveAt(i);
				}
				else if (authorityType != EAuthorityType.UsStateCaseCitation && authorityType != EAuthorityType.UsFederalCaseCitation && authorityType != EAuthorityType.GenericCaseCitation)
				{
					switch (authorityType)
					{
						case EAuthorityType.GenericLegislation:
						case EAuthorityType.UsFederalLegislation:
						case EAuthorityType.UsStateLegislation:
							legislationResults.Add(result);
							results.RemoveAt(i);
							break;

						case EAuthorityType.GenericRule:
						case EAuthorityType.UsFederalRule:
						case EAuthorityType.UsStateRule:
							ruleResults.Add(result);
							results.RemoveAt(i);
							break;

						default:
							break;
					}
				}
			}
		}

		private void ParseFields(MicroEngineDocument<SequentialTokenPlus> document, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
		{
			// Add words to look for
			foreach (var field in document.TaFieldCodes)
			{
				HashSet<string> triggerList;
				EAuthorityType authorityType;
				if (!preferencesWordCategoryToAuthorityType.TryGetValue(field.Category, out authorityType))
				{
					authorityType = EAuthorityType.Uncategorized;
				}

				switch (authorityType)
				{
					case EAuthorityType.GenericCaseCitation:
						triggerList = _generalCitationTriggers;
						break;
					case EAuthorityType.GenericLegislation:
						triggerList = _generalLegislationTriggers;
						break;
					case EAuthorityType.UsFederalLegislation:
						triggerList = _legislationFederalTriggers;
						break;
					case EAuthorityType.UsStateLegislation:
						triggerList = _legislationStateTriggers;
						break;
					case EAuthorityType.GenericRule:
						triggerList = _generalRuleTriggers;
						break;
					case EAuthorityType.UsFederalRule:
						triggerList =  _ruleFederalTriggers;
						break;
					case EAuthorityType.UsStateRule:
						triggerList = _ruleStateTriggers;
						break;
					case EAuthorityType.UsFederalCaseCitation:
						 triggerList = _citationFederalTriggers;
						 break;
					case EAuthorityType.UsStateCaseCitation:
						triggerList = _citationStateTriggers;
						break;
					// Categories not in the preferences, and citation or other types not listed,
					// go to the custom trigger set.
					default:
						triggerList = _customTriggers;
						break;
				}

				string longForm = field.LongForm;
				if (!string.IsNullOrEmpty(longForm))
				{
					triggerList.Add(longForm);
					AddToSearchStringDictionary(longForm, field, document);
				}

				string shortForm = field.ShortForm;
				if (!string.IsNullOrEmpty(shortForm))
				{
					// Short forms of four characters or fewer are not added as triggers. They are
					// still put in the lookup map, so a result for them can still receive field
					// code data.
					if (shortForm.Length > 4) // Don't capture short forms that are too short... our custom matcher will handle them
					{
						triggerList.Add(shortForm);
					}

					AddToSearchStringDictionary(shortForm, field, document);
				}
			}
		}
			
		private void AddToSearchStringDictionary(string authority, TaCode taFieldCode, MicroEngineDocument<SequentialTokenPlus> document)
		{
			TaCode fieldCodeWithBothAuthorityForms;
			if (taFieldCode.LongForm == null)
			{
				// Short forms aren't associated with the authority category as part of the field text.  The CASE did not make it into a field code since we needed to use
				// the short form to look it up, so we have to find it here
				fieldCodeWithBothAuthorityForms = document.AssociatedLongFormFieldCode(authority) ?? taFieldCode;
			}
			else
			{
				fieldCodeWithBothAuthorityForms = taFieldCode;
			}

			string normalizedString = NormalizeAuthorityString(authority);
			// Keys are normalized, so different authorities that normalize alike overwrite each
			// other, and the last field processed wins.
			_searchStringToFieldCodeMap[normalizedString] = fieldCodeWithBothAuthorityForms;
		}
    }
}
