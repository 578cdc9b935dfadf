namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common;

    /// <summary>
    /// A set of related phrases with their settings; subclasses set whether the group is only
    /// reviewed or also replaced.
    /// </summary>
    internal abstract class PhraseGroup : IPhraseGroup
    {
        /// <summary>
        /// Gets the Phrases in this Group
        /// </summary>
        /// <value>The Phrases.</value>
        public IEnumerable<IPhrase> Phrases { get; set; }

        /// <summary>
        /// Gets the settings for this Phrase Group.
        /// </summary>
        /// <value>The settings.</value>
        public EProperPhraseSetting Settings { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // An empty or null group prints as an empty string; otherwise the phrases are joined
            // with "|".
            return this.Phrases != null && this.Phrases.Any()
                       ? string.Join("|", this.Phrases)
                       : "";
        }
    }

    internal class ReviewPhraseGroup : PhraseGroup
    {

    }

    /// <summary>
    /// A group holding at least one proper phrase, which is offered as the replacement wording.
    /// </summary>
    internal class ReplacePhraseGroup : PhraseGroup
    {
        public IEnumerable<IPhrase> CorrectPhrases
        {
            get
            {
                // Throws if Phrases is null; ToString checks for null first.
                return this.Phrases.Where(x => x.IsProper);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Prints the proper phrases, then "::", then all phrases, e.g. "a|b::a|b|c|d".
            return this.Phrases != null && this.Phrases.Any()
                       ? string.Format("{0}::{1}", string.Join("|", this.CorrectPhrases), string.Join("|", this.Phrases))
                       : "";
        }
    }
}
