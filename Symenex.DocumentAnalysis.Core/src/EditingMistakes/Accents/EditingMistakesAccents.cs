/*
 * Finds accented words in a document and, for each one, gathers the tokens spelled with the accent
 * and those spelled without it, passing both groups to a result builder whose non-null results
 * become issues. GetResults runs the steps in order: collect accented keys, check each key, then
 * append the issues to the caller's list. AccentWords and Issues keep their contents between
 * calls.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Accents
{
    internal class EditingMistakesAccents
    {
        #region Methods

        public EditingMistakesAccents(MicroEngineDocument<SequentialTokenPlus> document)
        {
            Document = document;
            AccentWords = new HashSet<string>();
            Issues = new HashSet<TokenResult>();
        }

        public void GetResults(List<TokenResult> results)
        {
            FindDocumentAccentTokens();

            CheckDocumentAccents();

            results.AddRange(Issues);
        }

        public void FindDocumentAccentTokens()
        {
            foreach (var token in Document.Tokens)
            {
                // Single-character tokens are skipped, and keys are lowercased with plural and
                // possessive endings removed, so variants of one word share a single key.
                if (token.Text.Length != 1 && StringHelper.HasAccent(token.Text))
                {
                    var key = NaturalWordHelper.RemovePluralAndPossessive(token.Text).ToLower();

                    AccentWords.Add(key);
                }
            }
        }

        public void CheckDocumentAccents()
        {
            foreach (var searchText in AccentWords)
            {
                var accentResultBuilder = new AccentECResultBuilder();

                foreach (var seed in FindTextMatches(searchText))
                {
                    accentResultBuilder.Instances[InstanceCategory.Accent].Add(seed);
                }

                // The unaccented form of the same key is searched too, so mixed spellings land in
                // the two categories of one builder.
                var searchTextNoAccent = searchText.NormalizeAccents();

                foreach (var seed in FindTextMatches(searchTextNoAccent))
                {
                    accentResultBuilder.Instances[InstanceCategory.NoAccent].Add(seed);
                }

                var issue = accentResultBuilder.GetResult();

                // A null result means the builder found nothing to report for this key.
                if (issue != null)
                {
                    Issues.Add(issue);
                }
            }
        }

        public IEnumerable<IToken> FindTextMatches(string searchText)
        {
            // Variations are tried in order and only the first one present in the token-text seed
            // dictionary is returned; later variations are not searched.
            using (var enumerator = new PluralPossessiveHelper(searchText, true, true, true, false).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var variation = enumerator.Current;

                    if (Document.Seeds.GetMicroEngineSeedDictionary(Document.Id, EMicroEngineSeedType.TokenText).TryGetValue(variation, out var matches))
                    {
                        return matches;
                    }
                }
            }

            // No matching variation gives an empty list rather than null.
            return new List<IToken>();
        }

        #endregion

        #region Properties and indexers

        private MicroEngineDocument<SequentialTokenPlus> Document { get; }
        
        private HashSet<string> AccentWords { get; }
        
        private HashSet<TokenResult> Issues { get; }

        #endregion
    }
}
