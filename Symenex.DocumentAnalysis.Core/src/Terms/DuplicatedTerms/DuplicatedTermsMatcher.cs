/*
 * Reports term texts that appear in more than one match. Matches whose first source token carries
 * the TermDefinitionALike category are left out, and the rest are grouped by exact text. Each
 * group with two or more entries becomes one error result that holds the definition tokens of
 * every member, sorted by position.
 */
using System.Collections.Generic;

using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Properties;
using TokensLookup = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Terms.DuplicatedTerms
{
    /// <summary>
    /// <para>Finds the terms that with more than one definition</para>
    /// </summary>
    internal static class DuplicatedTermsMatcher
    {
        #region methods

        internal static List<TokenResult> ProcessTokens(List<TokenResult> listToProcess)
        {
            var lstReturn = new List<TokenResult>();

            // Null or empty input gives an empty list rather than null, so callers can sort the
            // result directly.
            if (listToProcess == null || listToProcess.Count == 0)
            {
                return lstReturn;
            }

            // group by string representation of the definition
            var dctDuplicates = new Dictionary<string, List<TokenResult>>();

            foreach (var currentMatch in listToProcess)
            {
                // Matches with no sources or no first token are kept; only a first token with the
                // TermDefinitionALike category excludes a match.
                if (currentMatch.TextSources == null || currentMatch.TextSources.Count <= 0 || currentMatch.TextSources[0].Tokens == null || currentMatch.TextSources[0].Tokens.Count <= 0 || !currentMatch.TextSources[0].Tokens[0].HasCategory(TokensLookup.TermDefinitionALike))
                {
                    // Grouping uses the dictionary's default comparer, so texts that differ only
                    // in case form separate groups.
                    if (!dctDuplicates.ContainsKey(currentMatch.Text))
                    {
                        dctDuplicates[currentMatch.Text] = new List<TokenResult>();
                    }

                    dctDuplicates[currentMatch.Text].Add(currentMatch);
                }
            }

            // now add the suspect terms
            foreach (var kvpDuplicates in dctDuplicates)
            {
                if (kvpDuplicates.Value != null && kvpDuplicates.Value.Count > 1)
                {
                    // The constructor receives Info severity, but the initializer sets Error after
                    // it runs, so each report ends up as an error.
                    var reportableMatch = new TokenResult(new List<IToken>(), MicroEngineGroupNames.GroupsByGroup[EGroupName.DefinedTermsGroup].GroupNameId, null, null, TokenResultSeverity.Info)
                                              {
                                                  Text = kvpDuplicates.Key,
                                                  MessageTitle = Resources.DuplicatedTermsMessageTitle,
                                                  Message = Resources.DuplicatedTermsMessage,
                                                  Severity = TokenResultSeverity.Error,

                                              };

                    foreach (var currentDuplicate in kvpDuplicates.Value)
                    {
                        reportableMatch.AddToTextSources(Shared.GetDefinitionTokens(currentDuplicate));
                    }

                    // Sources are sorted by phrase position, ascending, so each report lists its
                    // definitions in order.
                    reportableMatch.TextSources.Sort(Comparisons.GetCompareTokenResultPhrasePositionAsc());

                    lstReturn.Add(reportableMatch);
                }
            }

            return lstReturn;
        }

        #endregion
    }
}
