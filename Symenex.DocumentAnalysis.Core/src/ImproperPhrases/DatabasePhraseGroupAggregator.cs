namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    using System.Collections.Generic;
    using System.Linq;
    using Symenex.DocumentAnalysis.Core.Common;

    internal class DatabasePhraseGroupAggregator : PhraseGroupAggregator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabasePhraseGroupAggregator" /> class.
        /// </summary>
        /// <param name="phraseGroupDestination">The phrase groups destination.</param>
        /// <param name="phraseDestination">The phrases destination.</param>
        public DatabasePhraseGroupAggregator(ICollection<IPhraseGroup> phraseGroupDestination, ICollection<IPhrase> phraseDestination) : base(phraseGroupDestination, phraseDestination)
        {
        }

        /// <summary>
        /// Create a phrase group, given a set of phrases.
        /// </summary>
        /// <param name="phrases">The phrases to create a phrase group with.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// Resulting phrase group.
        /// </returns>
        protected override IPhraseGroup CreatePhraseGroup(ICollection<IPhrase> phrases, EProperPhraseSetting settings)
        {
            // Any proper phrase makes this a replace group; a group with none is review only.
            if(phrases.Where(x => x.IsProper).ToList().Any())
            {
                return new ReplacePhraseGroup { Phrases = phrases, Settings = settings };
            }

            return new ReviewPhraseGroup { Phrases = phrases, Settings = settings };
        }
    }
}
