/*
 * Runs raw numbering detection for the document with Id 0, then stores and registers the results.
 * It needs both the TokenText and the TokenCategoryType seed dictionaries; if either is null, it
 * adds only a critical message. Otherwise it appends the list-token results from
 * ProcessTokensListInfo to the pattern matches from DetectRawNumberingMatcher. It then sorts them
 * by position and registers them.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Numbering.Raw
{
    public class MicroEngineDetectRawNumbering : AEngine
    {
        public override EMicroEngineSeedType GetSeedType()
        {
            // The two flags are combined and match the two seed dictionaries Think reads.
            return ((EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType));
        }

        public override void Think(
            SoftResponse response,
            PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                // Documents with any other Id are skipped.
                if (document.Id == 0)
                {
                    var resultTypeDictionary = document.Seeds.GetMicroEngineSeedDictionary(
                        document.Id, EMicroEngineSeedType.TokenText);
                    var tokenTypeDictionary = document.Seeds.GetMicroEngineSeedDictionary(
                        document.Id, EMicroEngineSeedType.TokenCategoryType);

                    if (resultTypeDictionary == null || tokenTypeDictionary == null)
                    {
                        response.Messages.Add(
                            new MicroEngineMessage
                                {
                                    EngineName = GetMicroEngineType(),
                                    Severity = Severity.Critical,
                                    Message = string.Format(
                                        "Document: {0} - missing seed data", document.Name)
                                });
                    }
                    else
                    {
                        // Starts at 0 for this document and is passed by ref to ProcessTokens and
                        // then to ProcessTokensListInfo.
                        var resultId = 0;


                        var matches =
                            new DetectRawNumberingMatcher().ProcessTokens(resultTypeDictionary,
                                                tokenTypeDictionary, ref resultId,
                                                SpecializedTokenCategories.ExcludedFromResultsEmpty);

                        // List results are appended after the pattern results, so the two sets are
                        // not interleaved until the sort below.
                        matches.AddRange(
                            DetectRawNumberingMatcher.ProcessTokensListInfo(tokenTypeDictionary, ref resultId));
                        
                        document.Matches.NumberingInstances = matches;
						// NumberingInstances and matches are the same list object, so this sort
						// also orders the list passed to Register.
						document.Matches.NumberingInstances.Sort(Comparisons.GetCompareTokenResultPositionAsc());
						

						// No single group name is passed, because each result carries its own
						// group. They are listed one result per instance instead.
						response.Register(matches, document.Id, GetMicroEngineType(),
                            null, Member.GetName(() => document.Matches.NumberingInstances),EResultGroupingType.InstanceChildrenNotNecessary);
                    }
                }
            }
        }
    }
}
