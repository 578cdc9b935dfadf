/*
 * Turns stored phrase group settings into phrase groups registered with the PhraseGroupAggregator
 * passed to the constructor. LoadPhraseGroups walks the groups and calls LoadPhraseGroup for each
 * one. That method parses each phrase's stored XML into a paragraph, makes a Phrase from its
 * tokens and offers the group to the aggregator, optionally collecting the aggregator's results.
 */
namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DatabasePhraseList
{
    using System.Collections.Generic;
    using System.Linq;

    using Symenex.DocumentAnalysis.Core.Common;
    using static Symenex.DocumentAnalysis.Core.Common.Helpers.WordML;
    using Symenex.NaturalLanguageProcessor;

    /// <summary>
    /// The phrase group list loader.
    /// </summary>
    internal class PhraseGroupListLoader : IPhraseGroupListLoader
    {
        private PhraseGroupAggregator PhraseGroupAggregator;

        public PhraseGroupListLoader(PhraseGroupAggregator aggregator)
        {
            this.PhraseGroupAggregator = aggregator;
        }

        /// <inheritdoc/>
        public void LoadPhraseGroups(
            ICollection<PhraseGroupSetting> phraseGroups,
            ICollection<TokenResult> runningResults)
        {
            // A null group collection does nothing. Without a results collection the groups are
            // still added to the aggregator and only the outcomes are discarded.
            if (phraseGroups != null)
            {
                if (runningResults != null)
                {
                    foreach (var phraseGroup in phraseGroups)
                    {
                        var tokenResult = this.LoadPhraseGroup(phraseGroup) as TokenResult;
                        // Results that are null or are not a TokenResult are left out of
                        // runningResults.
                        if (tokenResult != null)
                        {
                            runningResults.Add(tokenResult);
                        }
                    }
                }
                else
                {
                    foreach (var phraseGroup in phraseGroups)
                    {
                        this.LoadPhraseGroup(phraseGroup);
                    }
                }
            }
        }

        /// <param name="phraseGroupSetting">The group</param>
        /// <returns>Result of attempting to add the group loaded from database</returns>
        private ITokenResult LoadPhraseGroup(
            PhraseGroupSetting phraseGroupSetting)
        {
            if (phraseGroupSetting?.Phrases != null)
            {
                IPhraseGroup phraseGroup;
                var phrases = new List<IPhrase>();
                foreach (var phrase in phraseGroupSetting.Phrases)
                {
                    // A phrase whose stored value does not parse into a paragraph is skipped
                    // rather than failing the whole group.
                    var paragraph = Paragraph.FromXml(phrase.EscapedValue);
                    if (paragraph != null)
                    {
                        var phraseFromParagraph = new Phrase(paragraph.ToTokens(), phrase.IsProper);
                        phrases.Add(phraseFromParagraph);
                    }
                }

                // A group is offered only when at least one phrase parsed. The out group returned
                // by the aggregator is not used here.
                if (phrases.Any())
                {
                    return this.PhraseGroupAggregator.TryAddPhraseGroup(phrases, phraseGroupSetting.Settings, out phraseGroup);
                }
            }

            return null;
        }
    }
}
