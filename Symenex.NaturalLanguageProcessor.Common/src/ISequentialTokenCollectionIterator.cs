using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Provides common iteration methods for a class implementing
    ///     a sequence of tokens connected to eath other via
    ///     <see cref="ISequentialToken.Previous" /> and <see cref="ISequentialToken.Next" /> properties
    ///     of the <see cref="ISequentialToken" /> interface.
    /// </summary>
    public interface ISequentialTokenCollectionIterator : IEnumerable<ISequentialToken>
    {
        /// <summary>
        ///     Gets or sets the first token in the collection.
        /// </summary>
        /// <value>The first token.</value>
        ISequentialToken First { get; set; }

        /// <summary>
        ///     Gets or sets the last token in the collection.
        /// </summary>
        /// <value>The last token.</value>
        ISequentialToken Last { get; set; }

        /// <summary>
        ///     Locates the given in token in the collection and
        ///     returns the one after it.
        /// </summary>
        /// <param name="item">The token to begin traversing from.</param>
        /// <returns>The token after the given one or <c>null</c> if a non-existing token is requested.</returns>
        ISequentialToken Next(ISequentialToken item);

        /// <summary>
        ///     Locates the given in token in the collection and
        ///     returns the one after it in which multiple forward traversals are persuedd until
        ///     the desired amount reaches zero.
        /// </summary>
        /// <param name="item">The token to begin traversing from.</param>
        /// <param name="howMany">The amount to skip forward. A value of <c>0</c> returns the given <paramref name="item" />.</param>
        /// <returns>The token found <paramref name="howMany" /> forward or <c>null</c> if a non-existing token is requested.</returns>
        ISequentialToken Next(ISequentialToken item, int howMany);

        /// <summary>
        ///     Locates the given in token in the collection and
        ///     returns the one before it.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The token before the given one or <c>null</c> if a non-existing token is requested.</returns>
        ISequentialToken Previous(ISequentialToken item);

        /// <summary>
        ///     Locates the given in token in the collection and
        ///     returns the one before it in which multiple backward traversals are persuedd until
        ///     the desired amount reaches zero.
        /// </summary>
        /// <param name="item">The token to begin traversing from.</param>
        /// <param name="howMany">The amount to skip backward. A value of <c>0</c> returns the given <paramref name="item" />.</param>
        /// <returns>The token found <paramref name="howMany" /> backward or <c>null</c> if a non-existing token is requested.</returns>
        ISequentialToken Previous(ISequentialToken item, int howMany);
    }
}
