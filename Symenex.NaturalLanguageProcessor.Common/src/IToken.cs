using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Represents a interface for a token object.  Tokens are used whenever processing text with the library.
    /// </summary>
    public interface IToken : ITokenId
    {
        /// <summary>
        ///     Gets or sets the text of the token
        /// </summary>
        /// <value>The text.</value>
        string Text { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is claimed.
        ///     Claimed is typically used when looping the collection (e.g., foreach).
        /// </summary>
        /// <value><c>true</c> if this instance is claimed; otherwise, <c>false</c>.</value>
        bool IsClaimed { get; set; }

        /// <summary>
        ///     Gets or sets the numeric value.  Used when a token represents a number.
        /// </summary>
        /// <value>The numeric value.</value>
        decimal NumericValue { get; set; }

        /// <summary>
        ///     Gets the numeric value as integer.
        /// </summary>
        /// <value>The numeric value as integer.</value>
        int NumericValueAsInt { get; }

        /// <summary>
        ///     Gets or sets the index of the token's <see cref="Text" /> in its containing source.
        /// </summary>
        /// <value>The index of the text.</value>
        int TextIndex { get; set; }

        /// <summary>
        ///     The line number, if contained.
        /// </summary>
        int LineNumber { get; set; }

        /// <summary>
        ///     The sentence number, if contained.
        /// </summary>
        int SentenceNumber { get; set; }

        /// <summary>
        ///     The word number, if contained.
        /// </summary>
        int WordNumber { get; set; }

        /// <summary>
        ///     If true, indicates that the token has white space before it.
        /// </summary>
        bool HasWhiteSpaceBefore { get; set; }

        /// <summary>
        ///     If true, indicates that the token has white space after it.
        /// </summary>
        bool HasWhiteSpaceAfter { get; set; }

        /// <summary>
        ///     If true, indicates that the token has a tab before it.
        /// </summary>
        bool HasTabBefore { get; set; }

        /// <summary>
        ///     If true, indicates that the token has a tab after it.
        /// </summary>
        bool HasTabAfter { get; set; }

        /// <summary>
        ///     Gets or sets a custom object.  This property is ignored, however, it can be used
        ///     for anything a developer might need.
        /// </summary>
        /// <value>The tag.</value>
        object Tag { get; set; }

        /// <summary>
        ///     Indicates the token has a line break just before it.
        /// </summary>
        bool LineBreakBefore { get; set; }

        /// <summary>
        ///     Indicates if this instance of the token is fully cleared of its <see cref="Text" />, <see cref="Categories" />,
        ///     <see cref="NumericValue" />, <see cref="Tag" />, and all the other properties set to default (e.g., <c>false</c> for
        ///     bool, <c>0</c> for numeric, <c>null</c> for strings, etc.).  Note that just because the value is empty doesn't mean
        ///     the code has the same value as say calling <see cref="IToken.Clear()" /> method.  The latter piece of code is
        ///     explicit,
        ///     while checking <see cref="IsEmpty" /> could yield <c>true</c> or <c>false</c> depending upon what else is going on
        ///     in the code.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        bool IsEmpty { get; }

        /// <summary>
        ///     Clears this instance of <see cref="IToken" /> by nullifying the <see cref="Text" /> property, clearing the
        ///     <see cref="Categories" />, and setting all boolean and numeric properties to <c>false</c> or
        ///     <c>0</c> respectively.
        /// </summary>
        void Clear();

        /// <summary>
        ///     Clones this instance to the specified token.
        /// </summary>
        /// <param name="token">The token to which all properties should be copied.</param>
        void CopyTo(IToken token);

        /// <summary>
        ///     Merges the properties of this instance to the specified token.  Only properties that are not set in the target token
        ///     are set.
        /// </summary>
        /// <param name="token">The token to which properties should be copied if they each currently contain default values.</param>
        /// <param name="keepExistingCategories">
        ///     if set to <c>true</c> then the target token's categories will be augmented
        ///     with the source ones.
        /// </param>
        void MergeTo(IToken token, bool keepExistingCategories);

        /// <summary>
        ///     Determines whether the given array of text matches this instance (uses OR logic).
        /// </summary>
        /// <param name="texts">The texts to check.</param>
        /// <returns><c>true</c> if [is text equal] [the specified texts]; otherwise, <c>false</c>.</returns>
        bool IsTextEqual(params string[] texts);

        /// <summary>
        ///     Determines whether the text of this instance is equal to one of the given <paramref name="texts" />
        /// </summary>
        /// <param name="comparison">The comparison type.</param>
        /// <param name="texts">The texts to check.</param>
        /// <returns><c>true</c> if [is text equal] [the specified texts]; otherwise, <c>false</c>.</returns>
        bool IsTextEqual(System.StringComparison comparison, params string[] texts);

        /// <summary>
        ///     Determines whether the text of this instance is equal to one of the given <paramref name="texts" />
        /// </summary>
        /// <param name="comparison">The comparison.</param>
        /// <param name="texts">The texts.</param>
        /// <returns><c>true</c> if [is text equal] [the specified texts]; otherwise, <c>false</c>.</returns>
        bool IsTextEqual(System.StringComparison comparison, HashSet<string> texts);

        /// <summary>
        ///     Determines whether the token's <see cref="Text" />
        ///     is the same as any of the given texts.
        /// </summary>
        /// <param name="texts">The texts.</param>
        /// <returns><c>true</c> if [is text equal]; otherwise, <c>false</c>.</returns>
        bool IsTextEqual(HashSet<string> texts);

        /// <summary>
        ///     Clears all the categories (e.g., sets <see cref="Categories" /> to <c>null</c>).
        /// </summary>
        void ClearCategories();

        /// <summary>
        /// Overload of ClearCategories() that takes retainEmptyCollection. The parameterless form
        /// is documented to set Categories to null, so code that reads Categories after clearing
        /// without a null check depends on which form was called.
        /// </summary>
        void ClearCategories(bool retainEmptyCollection);

        /// <summary>
        ///     Gets the count of how many categories are in <see cref="Categories" />.
        /// </summary>
        int CategoriesCount { get; }

        /// <summary>
        ///     Gets the token's categories merged together in comma-delimited format.
        /// </summary>
        string CategoriesCommaDelimited { get; }

        /// <summary>
        ///     Gets the categories that this token belongs to.
        /// </summary>
        /// <value>The categories.</value>
        HashSet<string> Categories { get; }

        /// <summary>
        ///     Gets the categories as hash set.
        /// </summary>
        /// <returns>HashSet{System.String}.</returns>
        HashSet<string> GetCategoriesAsHashSet();

        /// <summary>
        ///     Determines whether the token has the given category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns><c>true</c> if it has the specified category; otherwise, <c>false</c>.</returns>
        bool HasCategory(string category);

        /// <summary>
        ///     Determines whether the token has one of the two given categories.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="category2">The category2.</param>
        /// <returns><c>true</c> if it has one of the categories; otherwise, <c>false</c>.</returns>
        bool HasCategory(string category, string category2);

        /// <summary>
        ///     Determines whether the given token has one of the three given categories.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="category2">The category2.</param>
        /// <param name="category3">The category3.</param>
        /// <returns><c>true</c> if it has one of the categories; otherwise, <c>false</c>.</returns>
        bool HasCategory(string category, string category2, string category3);

        /// <summary>
        ///     Determines whether the given token has one of the four given categories.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="category2">The category2.</param>
        /// <param name="category3">The category3.</param>
        /// <param name="category4">The category4.</param>
        /// <returns><c>true</c> if it has one of the categories; otherwise, <c>false</c>.</returns>
        bool HasCategory(string category, string category2, string category3, string category4);


        /// <summary>
        ///     Determines whether the given token has one of the given categories.
        /// </summary>
        /// <param name="categories">The categories as a <see cref="HashSet{T}" />.</param>
        /// <returns><c>true</c> if it has one of the categories, <c>false</c> otherwise</returns>
        bool HasCategory(HashSet<string> categories);

        /// <summary>
        ///     Determines whether the given token has one of the given categories and provides which one out of list if a match is found.
        /// </summary>
        /// <param name="categories">The categories as a <see cref="HashSet{T}" />.</param>
        /// <param name="firstFound">Is outputted to as the first category found when searching the HashSet.</param>
        /// <returns><c>true</c> if has category; otherwise, <c>false</c>.</returns>
        bool HasCategory(HashSet<string> categories, out string firstFound);

        /// <summary>
        ///     Determines whether the given token has one of the categories specified.
        /// </summary>
        /// <param name="categories">The categories.</param>
        /// <returns><c>true</c> if it has one of the categories, <c>false</c> otherwise.</returns>
        bool HasCategory(params string[] categories);

        /// <summary>
        ///     Determines whether the given token has one of the categories specified.
        /// </summary>
        /// <param name="categories">The categories, a <see cref="IEnumerable{T}" />.</param>
        /// <returns>true if it has any matching category, false otherwise.</returns>
        bool HasCategory(IEnumerable<string> categories);

        /// <summary>
        ///     Determines whether the given token has one of the given categories.
        /// </summary>
        /// <param name="categories">The categories.</param>
        /// <returns><c>true</c> if it has one of the categories, <c>false</c> otherwise</returns>
        bool HasCategory(List<string> categories);

        /// <summary>
        /// Determines whether the given token has one of the given categories and outputs the first one found.
        /// </summary>
        /// <param name="categories">The categories.</param>
        /// <param name="firstFound">First other category matching, null otherwise.</param>
        /// <returns><c>true</c> if has category; otherwise, <c>false</c>.</returns>
        bool HasCategory(List<string> categories, out string firstFound);

        /// <summary>
        ///     Determines whether the given token has all the given categories.
        /// </summary>
        /// <param name="categories">The categories to see if match this token.</param>
        /// <returns><c>true</c> if it has all the categories, <c>false</c> otherwise.</returns>
        bool HasCategories(params string[] categories);



        /// <summary>
        ///     Returns the first category found matching or having a start (or prefix) as the parameter.
        /// </summary>
        /// <param name="categoryStartsWith">The beginning of the category to test.</param>
        /// <param name="comparisonType">The comparison type.</param>
        /// <returns>System.String.  Actual category matching (unchanged), <c>null</c> if no category found matching.</returns>
        string GetCategoryThatStartsWith(string categoryStartsWith,
            System.StringComparison comparisonType = System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        ///     Adds the given category (if not already existing) to the <see cref="Categories" /> collection.
        /// </summary>
        /// <param name="category">The category to add, if needed.</param>
        void AddCategories(string category);

        /// <summary>
        ///     Adds the given categories (if not already existing) to the <see cref="Categories" /> collection.
        /// </summary>
        /// <param name="category">The first category to add, if needed.</param>
        /// <param name="secondCategory">The second category to add, if needed.</param>
        void AddCategories(string category, string secondCategory);

        /// <summary>
        ///     Adds the given categories (if not already existing) to the <see cref="Categories" /> collection.
        /// </summary>
        /// <param name="categories">The categories to add, if needed.</param>
        void AddCategories(params string[] categories);

        /// <summary>
        ///     Adds to <see cref="Categories" /> the given categories listed in the <paramref name="categories" />
        ///     if they are not already contained in the <see cref="Categories" />.
        ///     A new collection is created for <see cref="Categories" /> if it is <c>null</c>..
        /// </summary>
        /// <param name="categories">The categories to add.</param>
        void AddCategories(IEnumerable<string> categories);

        /// <summary>
        ///     Adds to <see cref="Categories" /> the given categories listed in the <paramref name="categories" />
        ///     if they are not already contained in the <see cref="Categories" />.
        ///     A new collection is created for <see cref="Categories" /> if it is <c>null</c>..
        /// </summary>
        /// <param name="categories">The categories to add.</param>
        void AddCategories(HashSet<string> categories);

        /// <summary>
        ///     Adds all of the categories to the token.
        /// </summary>
        /// <param name="categories">The categories to add.</param>
        void MergeCategories(HashSet<string> categories);

        /// <summary>
        ///     Removes the specified category (if any)
        /// </summary>
        /// <param name="category">The category.</param>
        void RemoveCategories(string category);

        /// <summary>
        ///     Removes the specified categories (if any).
        /// </summary>
        /// <param name="categories">The categories.</param>
        void RemoveCategories(params string[] categories);

        /// <summary>
        ///     Removes the specified categories (if any).
        /// </summary>
        /// <param name="categories">The categories.</param>
        void RemoveCategories(IEnumerable<string> categories);

        /// <summary>
        ///     Removes the specified categories (if any).
        /// </summary>
        /// <param name="categories">The categories.</param>
        void RemoveCategories(HashSet<string> categories);


        /// <summary>
        ///     Removes any categories that begin with the given string.
        /// </summary>
        /// <param name="categoryStartsWith">The beginning of the category to test.</param>
        /// <param name="comparisonType">The comparison type.</param>
        void RemoveCategoriesThatStartWith(string categoryStartsWith,
            System.StringComparison comparisonType = System.StringComparison.OrdinalIgnoreCase);
    }
}
