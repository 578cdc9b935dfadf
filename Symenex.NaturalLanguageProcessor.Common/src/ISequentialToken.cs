namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Represents a token that can be connected to other tokens via Previous and Next properties.
    /// </summary>
    public interface ISequentialToken : IToken, ITokenId
    {
        /// <summary>
        ///     Gets or sets the master collection that this token belongs to.
        /// </summary>
        /// <value>The master collection.</value>
        /// <remarks>
        ///     Whenever a token gets added to a collection via a derived instance of the
        ///     <see cref="ISequentialTokenCollection" /> interface, the token's
        ///     <see cref="MasterCollection" /> and <see cref="IsAMemberOfACollection" />
        ///     properties get automatically populated at the time the token is added to the collection.
        /// </remarks>
        ISequentialTokenCollection MasterCollection { get; set; }

        /// <summary>
        ///     Returns true if the token is a member of a collection false otherwise.
        /// </summary>
        /// <value><c>true</c> if this instance is a member of a collection; otherwise, <c>false</c>.</value>
        bool IsAMemberOfACollection { get; }

        /// <summary>
        ///     Gets or sets the next token.
        /// </summary>
        /// <value>The next token.</value>
        ISequentialToken Next { get; set; }

        /// <summary>
        ///     Gets or sets the previous token.
        /// </summary>
        /// <value>The previous token.</value>
        ISequentialToken Previous { get; set; }
    }
}
