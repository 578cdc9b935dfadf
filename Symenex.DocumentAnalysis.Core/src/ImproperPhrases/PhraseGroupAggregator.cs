namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    using System;
    using System.Collections.Generic;
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.NaturalLanguageProcessor;
    using System.Linq;

    /// <summary>
    /// Adds phrases and groups into shared destination collections and builds a token result for
    /// each added group.
    /// </summary>
    internal abstract class PhraseGroupAggregator : IPhraseGroupAggregator
    {
        /// <summary>
        /// The phrase groups to aggregate to
        /// </summary>
        protected ICollection<IPhraseGroup> PhraseGroups;

        /// <summary>
        /// The phrase destination
        /// </summary>
        protected ICollection<IPhrase> Phrases;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhraseGroupAggregator"/> class.
        /// </summary>
        /// <param name="phraseGroupDestination">The phrase groups destination.</param>
        /// <param name="phraseDestination">The phrases destination.</param>
        internal PhraseGroupAggregator(ICollection<IPhraseGroup> phraseGroupDestination, ICollection<IPhrase> phraseDestination)
        {
            this.PhraseGroups = phraseGroupDestination;
            this.Phrases = phraseDestination;
        }

        /// <summary>
        /// Create a phrase group, given a set of phrases.
        /// </summary>
        /// <param name="phrases">The phrases to create a phrase group with.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>Resulting phrase group.</returns>
        protected abstract IPhraseGroup CreatePhraseGroup(ICollection<IPhrase> phrases, EProperPhraseSetting settings);

        /// <summary>
        /// Attempt to add the phrases and phrases groups supplied.
        /// </summary>
        /// <param name="phrases">The phrases to add.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="phraseGroup">If successful group created from phrases.</param>
        /// <returns>The token result for the added phrases, or null if nothing was added.</returns>
        public virtual ITokenResult TryAddPhraseGroup(
            IReadOnlyCollection<IPhrase> phrases,
            EProperPhraseSetting settings,
            out IPhraseGroup phraseGroup)
        {
            // Null or empty input, or a null group destination, adds nothing and returns null with
            // a null group.
            if (phrases != null
                && phrases.Count > 0
                && PhraseGroups != null)
            {
                var phraseCollection = new List<IPhrase>();
                foreach (var phrase in phrases)
                {
                    phraseCollection.Add(phrase);
                    // A phrase already present by equality is not added again, so the destination
                    // stays free of duplicates even when groups share phrases.
                    if (!Phrases.Contains(phrase))
                    {
                        Phrases.Add(phrase);
                    }
                }

                phraseGroup = CreatePhraseGroup(phraseCollection, settings);
                // Group types here do not override equality, so in practice every new group
                // instance is added.
                if (!PhraseGroups.Contains(phraseGroup))
                {
                    PhraseGroups.Add(phraseGroup);
                }

                // The result lists every token of the supplied phrases, including ones already
                // known.
                return new TokenResult(
                    new List<IToken>(phrases.SelectMany(x => x.Tokens)),
                    string.Empty, 
                    null,
                    string.Empty,
                    TokenResultSeverity.Success);
            }

            phraseGroup = null;
            return null;
        }

        /// <summary>
        /// Phrases the group exists.
        /// </summary>
        /// <param name="phraseGroup">The phrase group.</param>
        /// <returns>
        /// True if the Phrase Group is known already.
        /// </returns>
        public bool PhraseGroupExists(IPhraseGroup phraseGroup)
        {
            // A null group always reports false.
            return phraseGroup != null && PhraseGroups.Contains(phraseGroup);
        }
    }
}
