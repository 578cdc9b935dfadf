namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Represents a list of tokens connected via the <see cref="ISequentialToken.Previous" /> and
    ///     <see cref="ISequentialToken.Next" /> properties.
    /// </summary>
    public interface ISequentialTokenCollection : ISequentialTokenCollectionIterator
    {
        /// <summary>
        ///     Adds the given token to the collection.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <remarks>
        ///     If the collection is empty (i.e., <see cref="First" /> is <c>null</c>),
        ///     then the given token is set to <see cref="First" />.
        ///     Also a pointer to this collection is set the token's
        ///     <see cref="ISequentialToken.MasterCollection" /> property and the
        ///     token's <see cref="ISequentialToken.IsAMemberOfACollection" />
        ///     becomes <c>true</c>.
        /// </remarks>
        void Add(ISequentialToken token);

        /// <summary>
        ///     Locates the token in this collection and removes it and relevant properties
        ///     of adjacent tokens (e.g., <see cref="ISequentialToken.Next" /> and
        ///     <see cref="ISequentialToken.Previous" />) as well as the token's
        ///     properties: <see cref="ISequentialToken.Next" />, <see cref="ISequentialToken.Previous" />,
        ///     <see cref="ISequentialToken.MasterCollection" /> and
        ///     <see cref="ISequentialToken.IsAMemberOfACollection" />.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>
        ///     <c>true</c> if token is removed, <c>false</c> otherwise (e.g., the token is not found in this collection).
        /// </returns>
        bool Remove(ISequentialToken token);
    }
}
