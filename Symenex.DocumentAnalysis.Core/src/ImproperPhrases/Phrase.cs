namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    using System;
    using System.Collections.Generic;
    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.NaturalLanguageProcessor;

    /// <summary>
    /// One configured phrase, held as a Subject; IsProper marks it as the proper wording in a
    /// replace group.
    /// </summary>
    internal class Phrase : IPhrase
    {
        /// <summary>
        /// The tokens of this phrase.
        /// </summary>
        protected Subject SubjectTokens { get; }

        /// <summary>
        /// Gets all Tokens in this phrase.
        /// </summary>
        /// <value>
        /// The Tokens.
        /// </value>
        public IEnumerable<IToken> Tokens => SubjectTokens.Tokens;

        /// <summary>
        /// Gets the token id for the first token in the list.
        /// </summary>
        /// <value>The token id for the first token in the list.</value>
        public int LowestTokenId => SubjectTokens.LowestTokenId;

        /// <summary>
        /// Gets the tokens in their find format.
        /// </summary>
        /// <value>The find format tokens.</value>
        public IEnumerable<IToken> FindFormat => SubjectTokens.FindFormat;

        /// <summary>
        /// Gets the first token.
        /// </summary>
        /// <value>The first token.</value>
        public IToken FirstToken => SubjectTokens.FirstToken;

        /// <summary>
        /// Gets a value indicating whether this instance is proper.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is proper; otherwise, <c>false</c>.
        /// </value>
        public bool IsProper { get; }

        /// <summary>Initializes a new instance of the <see cref="Phrase"/> class.</summary>
        /// <param name="tokens">The documentTokens.</param>
        /// <param name="isProper">The token is proper.</param>
        /// <param name="categoryToApply">The category to apply if matched.</param>
        internal Phrase(IEnumerable<IToken> tokens, bool isProper = false, string categoryToApply = null)
        {
            // categoryToApply is accepted but not stored.
            this.SubjectTokens = new Subject(tokens, null, null);
            this.IsProper = isProper;
        }

        /// <summary>
        ///     Determines whether the specified <see cref="ISubject" />, is equal to this instance. Equality
        ///     check is based on tokens.
        /// </summary>
        /// <param name="other">The <see cref="ISubject" /> to compare with the current <see cref="ISubject" />.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="ISubject" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(ISubject other) => this.SubjectTokens.Equals(other);

        /// <summary>
        ///     Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString() => TokenHelper.GetCombinedText(this.Tokens, " ", null, null, true, true, null, false);
    }
}
