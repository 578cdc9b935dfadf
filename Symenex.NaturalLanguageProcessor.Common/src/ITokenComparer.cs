using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Represents a class that compares an instance of <see cref="IToken" /> to see if it
    ///     has the desired properties specified in an implementation of this interface.
    /// </summary>
    public interface ITokenComparer
    {
        /// <summary>
        ///     Gets or sets whether the compared token should not have white space before it.
        /// </summary>
        /// <value><c>true</c> if white space should not be before the token; otherwise, <c>false</c>.</value>
        bool CareAboutWhiteSpaceBefore { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this
        ///     <see cref="ITokenComparer" /> should test if the token
        ///     has or does not have white space before it.
        /// </summary>
        /// <value><c>true</c> if [white space before must match this]; otherwise, <c>false</c>.</value>
        bool WhiteSpaceBeforeMustMatchThis { get; set; }

        /// <summary>
        ///     Gets or sets whether the compared token should not have white space after it.
        /// </summary>
        /// <value><c>true</c> if white space should not be after the token; otherwise, <c>false</c>.</value>
        bool CareAboutWhiteSpaceAfter { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this
        ///     <see cref="ITokenComparer" /> should test if the token
        ///     has or does not have white space after it.
        /// </summary>
        /// <value><c>true</c> if [white space after must match this]; otherwise, <c>false</c>.</value>
        bool WhiteSpaceAfterMustMatchThis { get; set; }

        /// <summary>
        ///     Sets if the compared token should disregarded during the <see cref="Equals" /> test.
        /// </summary>
        /// <value><c>true</c> if optional; otherwise, <c>false</c>.</value>
        bool Optional { get; set; }

        /// <summary>
        ///     Sets if the compared token's <see cref="IToken.Text" /> should have a length
        ///     of exactly this amount.
        /// </summary>
        /// <value>The text must be this value.</value>
        int TextMustBeThisLength { get; set; }

        /// <summary>
        ///     Gets or sets the categories the compared token must
        ///     not have as specified in this instance of
        ///     <see cref="ITokenComparer" />.
        /// </summary>
        /// <value>The not categories.</value>
        HashSet<string> NotCategories { get; set; }

        /// <summary>
        ///     Gets or sets if the compared token is accepted no matter what, basically a wild-card.
        /// </summary>
        /// <value><c>true</c> if this instance is wildcard; otherwise, <c>false</c>.</value>
        bool IsWildcard { get; set; }

        /// <summary>
        ///     Gets or sets the categories the compared token MUST have as specified in this instance of
        ///     <see cref="ITokenComparer" />.
        /// </summary>
        /// <value>The categories.</value>
        HashSet<string> Categories { get; set; }

        /// <summary>
        ///     Gets the texts that the compared token's <see cref="IToken.Text" /> should have.
        /// </summary>
        /// <value>The texts if any.</value>
        HashSet<string> Texts { get; }

        /// <summary>
        ///     Gets or sets the string comparison to be used when comparing text with
        ///     <see cref="Texts" />.
        /// </summary>
        /// <value>The string comparison.</value>
        StringComparison TextComparison { get; set; }
        
        /// <summary>
        ///     Gets whether <see cref="TextComparison" /> has been set to something OTHER than
        ///     the default of <see cref="StringComparison.Ordinal" />.
        /// </summary>
        /// <value><c>true</c> if [text comparison custom]; otherwise, <c>false</c>.</value>
        bool TextComparisonCustom { get; }

        /// <summary>
        ///     Gets or sets the property that controls what comparison
        ///     is performed on the properties of this class.
        /// </summary>
        /// <value>The comparison type.</value>
        bool MustContainBothCategoryAndText { get; set; }

        /// <summary>
        /// Diagnostic switch on the comparer. It is not one of the matching criteria that
        /// Equals(IToken) documents (text, categories, whitespace, length, wildcard, optional).
        /// </summary>
        bool Debug { get; set; }

        /// <summary>
        ///     Marks that the compared token should have white space before it.
        /// </summary>
        void MustHaveWhiteSpaceBefore();

        /// <summary>
        ///     Marks that the compared token should NOT have white space before it.
        /// </summary>
        void MustNotHaveWhiteSpaceBefore();

        /// <summary>
        ///     Marks that the compared token should have white space after it.
        /// </summary>
        void MustHaveWhiteSpaceAfter();

        /// <summary>
        ///     Marks that the compared token should NOT have white space after it.
        /// </summary>
        void MustNotHaveWhiteSpaceAfter();

        /// <summary>
        ///     Adds the text texts to be used when comparing tokens.
        /// </summary>
        /// <param name="texts">The texts to use.</param>
        void AddTexts(params string[] texts);

        /// <summary>
        ///     Adds the categories to be used when comparing tokens.
        /// </summary>
        /// <param name="categories">The categories.</param>
        void AddCategories(params string[] categories);

        /// <summary>
        ///     Adds the categories to be used when comparing tokens.
        /// </summary>
        /// <param name="categories">The categories.</param>
        void AddCategories(HashSet<string> categories);

        /// <summary>
        ///     Adds the categories to be used when comparing tokens.  Tokens
        ///     that have the given categories will not be the target of the
        ///     comparison.
        /// </summary>
        /// <param name="categories">The categories.</param>
        void AddNotCategories(params string[] categories);

        /// <summary>
        ///     Adds the categories to be used when comparing tokens.  Tokens
        ///     that have the given categories will not be the target of the
        ///     comparison.
        /// </summary>
        /// <param name="categories">The categories.</param>
        void AddNotCategories(HashSet<string> categories);

        /// <summary>
        ///     Determines whether the specified <see cref="IToken" /> matches this instance according to the the
        ///     <see cref="IToken.Text" />, <see cref="IToken.Categories" />, etc.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if the specified token matches; otherwise, <c>false</c>.</returns>
        bool Equals(IToken token);

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <param name="ignoreOptional">Ignore if <see cref="Optional"/> is true, basically don't show the phrase between optional bounds.</param>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        string ToString(bool ignoreOptional);

        /// <summary>
        ///     Makes a copy of this instance.
        /// </summary>
        /// <returns>object.</returns>
        object Clone();
    }
}
