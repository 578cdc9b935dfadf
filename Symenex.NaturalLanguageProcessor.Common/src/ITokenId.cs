namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Represents a interface for a number of reasons all revolving around functionality
    ///     that test for uniqueness among a collection or compartmentalizes on a per-documnet
    ///     basis.
    /// </summary>
    public interface ITokenId
    {
        /// <summary>
        ///     Gets or sets an identifier for this instance unqiue among a type.
        /// </summary>
        /// <value>The unique primary key <see cref="int" />.</value>
        int Id { get; set; }

        /// <summary>
        ///     Gets or sets an identifier for the document in which this class resides.
        ///     So all tokens within the same document should share this identifier.
        /// </summary>
        /// <value>The document primary key <see cref="int" />.</value>
        int DocumentId { get; set; }
    }
}
