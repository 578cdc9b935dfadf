/*
 * Reports the contractions found in the document as one informational result. GetResults runs the
 * search and then copies the collected issue into the caller's list. The search looks up each
 * dictionary contraction in the document's token-text index once for every quote character. This
 * finds a contraction typed with any of those characters in place of its apostrophe.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Contractions
{
    class EditingMistakesContractions
    {
        MicroEngineDocument<SequentialTokenPlus> Document;
        HashSet<TokenResult> Issues;
        string ContractionGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.EditingMistakesContractions].GroupNameId;

        public EditingMistakesContractions(MicroEngineDocument<SequentialTokenPlus> document)
        {
            Document = document;
            Issues = new HashSet<TokenResult>();
        }

        public void GetResults(List<TokenResult> results)
        {
            FindDocumentContractions();
            results.AddRange(Issues);
        }
        
        /// <summary>
        /// All matches share a single TokenResult, with each found token added as its own text
        /// source. The result is kept only when at least one token was found.
        /// </summary>
        public void FindDocumentContractions()
        {
            TokenResult tokenResult = new TokenResult(new List<IToken>(), ContractionGroup, "", "", TokenResultSeverity.Info);
            tokenResult.Message = Properties.Resources.ContractionECMessage;
            tokenResult.Text = Properties.Resources.ContractionECTitle;

            foreach (var contraction in MicroDictionaries.Shared.Contractions)
            {
                foreach(var quote in StringHelper.QuoteCharacters)
                {
                    var cleanedContraction = contraction.Replace('\'', quote);
                    if (Document.Seeds.GetMicroEngineSeedDictionary(Document.Id, EMicroEngineSeedType.TokenText).TryGetValue(cleanedContraction, out List<ISequentialTokenPlus> contractionInstances))
                    {
                        foreach(var contractionInstance in contractionInstances)
                        {
                            tokenResult.AddToTextSources(new List<IToken>() { contractionInstance });
                        }
                    }
                    // This runs after the lookup, so a contraction without an apostrophe is still
                    // searched once, with its text unchanged.
                    if(contraction.Contains('\'') == false)
                    {
                        break; // Without an apostrophe every quote variant is the same text.
                    }
                }                
            }

            if (tokenResult.TextSources.Any() && tokenResult.TextSources.First().Tokens.Any())
            {
                Issues.Add(tokenResult);
            }
        }
    }
}
