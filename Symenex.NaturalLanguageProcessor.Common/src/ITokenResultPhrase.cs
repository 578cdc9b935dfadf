using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Represents a class containing a phrase (collection of tokens) that a
    ///     result is interesed in marking or otherwise indicating in a workflow or other
    ///     view.  May even have a marktoken that indiciates the center of the phrase
    ///     tokens.
    /// </summary>
    public interface ITokenResultPhrase
    {
        /// <summary>
        /// Gets or sets if this instance is to be ignored if diagnostics which when enabled (they're disabled by default).
        /// </summary>
        /// <value><c>true</c> if [only show if diagnostics enabled]; otherwise, <c>false</c>.</value>
        bool OnlyShowIfDiagnosticsEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the tokens that compose the phrase.
        /// </summary>
        /// <value>The tokens.</value>
        List<IToken> Tokens { get; set; }

        /// <summary>
        ///     Gets or sets a certain token to be the mark token (My having this reference), for instance,
        ///     in the case where a list of inclusive tokens mostly represents something, this mark token
        ///     indicates the main one for which to derive the rest of the formatting, expression, etc.
        /// </summary>
        /// <value>The mark.</value>
        IToken Mark { get; set; }

        /// <summary>
        ///     Gets or sets a bool that defines if the phrase corresponds to the tokens of the source being
        ///     anchored to the beginning of the source.
        /// </summary>
        /// <value><c>true</c> if anchor; otherwise, <c>false</c>.</value>
        bool Anchor { get; set; }

        /// <summary>
        ///     Gets or sets the diagnostic message.
        /// </summary>
        /// <value>The diagnostic message.</value>
        string DiagnosticMessage { get; set; }

        /// <summary>
        ///     Returns the lowest token id in the <see cref="Tokens" /> list.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetLowestTokenId();


        /// <summary>
        ///     Gets or sets <see cref="Dictionary{TKey,TValue}" /> of <see cref="int" /> and <see cref="string" />
        ///     representing the key as the connected token id and the value as how the text should be
        ///     presented as a suggestion for fix.  This may consist of word-ml, RTF, HTML and is up to your
        ///     library.
        /// </summary>
        /// <value>The fix markups.</value>
        Dictionary<int, string> FixMarkups { get; set; }
    }
}
