/*
 * Turns alphabetical-order findings into warnings for the document with Id 0. Think runs
 * OutOfAlphabeticalOrderMatcher over the document's table matches and section matches, merges the
 * two lists and drops results whose expression level is near zero. It copies the rest as warnings
 * tagged with the TermDefinitionOutOfAlphabeticalOrder engine and group. The resulting list is
 * both stored on the document's matches and registered with the response under that same group.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Terms.OutOfAlphabeticalOrder
{
    public class MicroEngineOutOfAlphabeticalOrder : AEngine
    {
        private const double Tolerance = 0.01;

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                // Documents with any other Id get no results here, and their
                // OutOfAlphabeticalOrderTerms is left untouched.
                if (document.Id != 0)
                    continue;

                var listTable = OutOfAlphabeticalOrderMatcher.ProcessTokens(document.Matches.Tables);
                var listParagraph = OutOfAlphabeticalOrderMatcher.ProcessTokens(document.Matches.Sections);

                // Section results are appended after table results, so listTable now holds both,
                // with tables first.
                listTable.AddRange(listParagraph);

                var tokenResultsToIgnore = new List<TokenResult>();

                foreach (var list in listTable)
                {
                    // Results with an expression level of zero, within 0.01 to allow for rounding,
                    // are not reported.
                    if (Math.Abs(list.ExpressionLevel) < Tolerance)
                    {
                        continue;
                    }

                    // Copied so the group, engine and severity can change without altering the
                    // matcher's result.
                    var tokenResult = list.GetShallowCopy(string.Empty, string.Empty);
                    tokenResult.Severity = TokenResultSeverity.Warning;
                    // Only the first text source is carried over, so the result must have at least
                    // one.
                    tokenResult.AddToTextSources(list.TextSources[0].Tokens);
                    // The engine name and group id come from the same group entry used at
                    // registration, so stored and registered results agree.
                    tokenResult.EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionOutOfAlphabeticalOrder].EngineName;
                    tokenResult.GroupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionOutOfAlphabeticalOrder].GroupNameId;

                    tokenResultsToIgnore.Add(tokenResult);
                }

                // The same list instance is stored and registered, and the property name passed to
                // Register is read from the lambda by Member.GetName.
                document.Matches.OutOfAlphabeticalOrderTerms = tokenResultsToIgnore;

                response.Register(tokenResultsToIgnore, document.Id, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionOutOfAlphabeticalOrder].EngineName, MicroEngineGroupNames.GroupsByGroup[EGroupName.TermDefinitionOutOfAlphabeticalOrder].GroupNameId,
                Member.GetName(() => document.Matches.OutOfAlphabeticalOrderTerms));
            }
        }
    }
}
