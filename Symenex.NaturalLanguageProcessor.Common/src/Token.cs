using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// A single piece of text within a collection of tokens.
    /// </summary>
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    [KnownType(typeof(SequentialToken))]
    public class Token : IToken, ITokenId
    {
        public const int TextIndexInvalid = -1;
        #region Constructors

        public Token()
        {
        }

        /// <summary>
        /// Initializes an instance of Token class.
        /// </summary>
        /// <param name="text">The <see cref="Text"/> associated with this <see cref="Token"/>.</param>
        /// <param name="textIndex">The zero-based index of the <see cref="Text"/> within a document or string.</param>
        /// <param name="lineNumber">The one-based line number containing the Text within a file.</param>
        public Token(string text, int textIndex = 0, int lineNumber = 0)
        {
            Text = text;
            TextIndex = textIndex;
            LineNumber = lineNumber;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The text associated with this <see cref="Token"/>.
        /// </summary>
        [DataMember(Order = 10)]
        public string Text
        {
            // A null text reads back as an empty string, so callers never see null. Storing null
            // is still allowed and is kept in the field.
            get { return _text ?? string.Empty; }
            set { _text = value; }
        }
        private string _text;

        /// <summary>
        /// A <see cref="bool"/> true indicating the instance has already been processed and is excluded from further searching.
        /// This is initialized as <c>false</c> immediately prior to searching within a string or a collection of tokens.
        /// </summary>
        [IgnoreDataMember]
        public bool IsClaimed { get; set; }

        /// <summary>
        /// The numeric value associated with the <see cref="Text"/> associated with this <see cref="Token"/>.
        /// If the text has no numeric value, this should be and the value is <c>0</c>.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 20)]
        public decimal NumericValue { get; set; }

        /// <summary>
        /// An <see cref="int"/> version of the <see cref="NumericValue"/> associated with the <see cref="Text"/> associated with this <see cref="Token"/>,
        /// if the <see cref="NumericValue"/> can be represented as an int; otherwise, <see cref="int.MaxValue"/> or <see cref="int.MinValue"/>.
        /// If the text has no numeric value, this should be and the value is <c>0</c>.
        /// </summary>
        [IgnoreDataMember]
        public int NumericValueAsInt
        {
            // Values outside the int range saturate instead of throwing. The cast truncates toward
            // zero, so 2.9 gives 2 and -2.9 gives -2.
            get
            {
                if (NumericValue > int.MaxValue)
                    return int.MaxValue;
                if (NumericValue < int.MinValue)
                    return int.MinValue;
                try { return (int)NumericValue; }
                catch (Exception) { }
                return 0;
            }
        }

        /// <summary>
        /// An optional identifying number associated with this token, if any.
        /// </summary>
        [DataMember(Order = 30)]
        public int Id { get; set; }

        /// <summary>
        /// The identifier of the document associated with this <see cref="Token"/>, if any.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 40)]
        public int DocumentId { get; set; }

        /// <summary>
        /// The zero-based text index of this <see cref="Token"/> within a larger document or collection of text.
        /// If this <see cref="Token"/> is not associated with a larger document or collection of text, this will be <c>0</c>.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 50)]
        public int TextIndex { get; set; }

        /// <summary>
        /// The one-based line number of the larger document or collection of text containing this <see cref="Token"/>.
        /// If this <see cref="Token"/> is not associated with a larger document or collection of text, this will be <c>0</c>.
        /// </summary>
        [DataMember(Name = "Line", EmitDefaultValue = false, Order = 60)]
        public int LineNumber { get; set; }

        /// <summary>
        /// The optional one-based sentence number of the larger document or collection of text containing this <see cref="Token"/>.
        /// If this <see cref="Token"/> is not associated with a larger document or collection of text, this will be <c>0</c>.
        /// </summary>
        [DataMember(Name = "Sentence", EmitDefaultValue = false, Order = 70)]
        public int SentenceNumber { get; set; }

        /// <summary>
        /// The optional one-based word number of the larger document or collection of text containing this <see cref="Token"/>.
        /// If this <see cref="Token"/> is not associated with a larger document or collection of text, this will be <c>0</c>.
        /// </summary>
        [DataMember(Name = "Word", EmitDefaultValue = false, Order = 80)]
        public int WordNumber { get; set; }

        /// <summary>
        /// A private flags type used only to serialize whitespace compactly. The members are
        /// combinable bits, and Both is their union.
        /// </summary>
        [Flags]
        [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
        private enum TokenWhiteSpace
        {
            [EnumMember]
            None = 0,
            [EnumMember]
            Before = 1,
            [EnumMember]
            After = 2,
            [EnumMember]
            Both = Before | After
        }

        /// <summary>
        /// Indicates whether this token has whitespace before and/or after (usually a standard Space character).
        /// Used for Serialization - not for general code use.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 90)]
        private TokenWhiteSpace Space
        {
            get
            {
                if (HasWhiteSpaceBefore)
                {
                    if (HasWhiteSpaceAfter)
                        return TokenWhiteSpace.Both;
                    return TokenWhiteSpace.Before;
                }
                if (HasWhiteSpaceAfter)
                    return TokenWhiteSpace.After;
                return TokenWhiteSpace.None;
            }
            set
            {
                // Each flag is tested on its own, so Both (3) sets both properties and an unknown
                // higher bit is ignored.
                HasWhiteSpaceBefore = (value & TokenWhiteSpace.Before) != 0;
                HasWhiteSpaceAfter = (value & TokenWhiteSpace.After) != 0;
            }
        }

        /// <summary>
        /// Indicates whether this token has whitespace before (usually a standard Space character).
        /// </summary>
        [IgnoreDataMember]
        public bool HasWhiteSpaceBefore { get; set; }

        /// <summary>
        /// Indicates whether this token has whitespace after (usually a standard Space character).
        /// </summary>
        [IgnoreDataMember]
        public bool HasWhiteSpaceAfter { get; set; }

        /// <summary>
        /// Indicates whether this token has a tab before.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 105)]
        public bool HasTabBefore { get; set; }

        /// <summary>
        /// Indicates whether this token has a tab after.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 107)]
        public bool HasTabAfter { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 110)]
        public object Tag { get; set; }

        /// <summary>
        /// A 1-based index for this <see cref="Token"/> within a larger set of tokens. Used for sorting.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 130)]
        public int SortId { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 120)]
        private HashSet<string> _categories;

        [IgnoreDataMember]
        public virtual bool IsEmpty
        {
            get
            {
                // A token counts as empty when it is the shared Empty instance or when every field
                // that Clear resets is at its default. IsClaimed, SortId and LineBreakBefore are
                // not considered.
                return (this == Empty)
                || (string.IsNullOrEmpty(Text)
                    && (NumericValue == 0)
                    && (Id == 0)
                    && (DocumentId == 0)
                    && (TextIndex == 0)
                    && (LineNumber == 0)
                    && (SentenceNumber == 0)
                    && (WordNumber == 0)
                    && (!HasWhiteSpaceBefore)
                    && (!HasWhiteSpaceAfter)
                    && (!HasTabBefore)
                    && (!HasTabAfter)
                    && (Tag == null)
                    && CategoriesCount == 0);
            }
        }

        /// <summary>
        /// Indicates whether this token has a line break (usually a carriage return character) before it.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool LineBreakBefore { get; set; }

        #endregion Properties

        #region Static Methods

        /// <summary>
        /// This is a shared mutable instance. Anything that alters it changes what every caller
        /// sees as Empty.
        /// </summary>
        public static readonly Token Empty = new Token();

        /// <summary>
        /// Clears the Text and NumericValue fields of this <see cref="IToken"/>.
        /// </summary>
        public virtual void Clear()
        {
            Text = string.Empty;
            NumericValue = 0;
            Id = 0;
            DocumentId = 0;
            TextIndex = 0;
            LineNumber = 0;
            SentenceNumber = 0;
            WordNumber = 0;
            HasWhiteSpaceBefore = false;
            HasWhiteSpaceAfter = false;
            HasTabBefore = false;
            HasTabAfter = false;
            Tag = null;
            ClearCategories();
        }

        /// <summary>
        /// Copies every field except IsClaimed, SortId and LineBreakBefore. Categories are added to
        /// the target's existing set rather than replacing it, so categories the target already had
        /// stay in place.
        /// </summary>
        public void CopyTo(IToken token)
        {
            // Copying onto itself is skipped. Otherwise the category copy would read and write the
            // same set.
            if (token != null && token != this)
            {
                token.Text = Text;
                token.NumericValue = NumericValue;
                token.Id = Id;
                token.DocumentId = DocumentId;
                token.TextIndex = TextIndex;
                token.LineNumber = LineNumber;
                token.SentenceNumber = SentenceNumber;
                token.WordNumber = WordNumber;
                token.HasWhiteSpaceBefore = HasWhiteSpaceBefore;
                token.HasWhiteSpaceAfter = HasWhiteSpaceAfter;
                token.HasTabBefore = HasTabBefore;
                token.HasTabAfter = HasTabAfter;
                token.Tag = Tag;

                if (_categories != null)
                {
                    var theseCategories = _categories;
                    lock (theseCategories)
                    {
                        token.AddCategories(theseCategories);
                    }
                }
            }
        }

        /// <summary>
        /// Appends this token onto token, which is taken to come before it in text order. Text is
        /// joined and numeric values are summed, so merging "twenty" (20) into a token worth 100
        /// gives 120.
        /// </summary>
        public void MergeTo(IToken token, bool keepExistingCategories)
        {
            if (token != null && token != this)
            {
                // The space between the two pieces is taken from the earlier token's trailing
                // flag, because tokens are merged in order of text index.
                if (token.HasWhiteSpaceAfter) // Versus the opposite case, since we process tokens in order of text index.
                    token.Text += " ";

                token.Text += Text;
                token.NumericValue += NumericValue;

                // token.TextIndex CANNOT change because token could already be in a sorted list.
                // So the first token's index should be used for the final token's index.
                token.HasWhiteSpaceAfter = HasWhiteSpaceAfter;
                token.HasTabAfter = HasTabAfter;
                // The earlier token's Tag takes precedence, and this token's Tag is used only when
                // there is none.
                if (token.Tag == null)
                    token.Tag = Tag;

                // When keepExistingCategories is false, the categories of this token are dropped.
                // The target keeps its own in either case.
                if (keepExistingCategories && _categories != null)
                {
                    var theseCategories = _categories;
                    // The source set is locked while it is read, and the target set is then locked
                    // inside it. Two tokens merging into each other at once from different threads
                    // could take these locks in opposite order.
                    lock (theseCategories)
                    {
                        token.MergeCategories(theseCategories);
                    }
                }
            }
        }

        /// <summary>
        /// <para>An <see cref="IToken"/> helper method.</para>
        /// Compares the <see cref="Text"/> of this <see cref="IToken"/> to the <see cref="string"/>(s) passed as an argument.
        /// </summary>
        /// <param name="texts">An array of <see cref="string"/>(s) to be compared with the <see cref="Text"/> of this <see cref="IToken"/>.</param>
        /// <returns></returns>
        public bool IsTextEqual(params string[] texts)
        {
            return IsTextNow(StringComparison.CurrentCulture, texts);
        }

        /// <summary>
        /// <para>An <see cref="IToken"/> helper method.</para>
        /// Compares the <see cref="Text"/> of this <see cref="IToken"/> to the <see cref="string"/>(s) passed as an argument.
        /// </summary>
        /// <param name="comparison">The case-sensitivity parameter.</param>
        /// <param name="texts">One or more <see cref="string"/>(s) to be compared with the <see cref="Text"/> of this <see cref="IToken"/>.</param>
        /// <returns></returns>
        public bool IsTextEqual(StringComparison comparison, params string[] texts)
        {
            return IsTextNow(comparison, texts);
        }

        /// <summary>
        /// <para>An <see cref="IToken"/> helper method.</para>
        /// Compares the <see cref="Text"/> of this <see cref="IToken"/> to the <see cref="string"/>(s) passed as an argument.
        /// </summary>
        /// <param name="comparison">The case-sensitivity parameter.</param>
        /// <param name="texts">If non-NULL, one or more <see cref="string"/>(s) to be compared with the <see cref="Text"/> of this <see cref="IToken"/>.</param>
        /// <returns></returns>
        public bool IsTextEqual(StringComparison comparison, HashSet<string> texts)
        {
            return IsTextNow(comparison, texts);
        }

        /// <summary>
        /// The params array and IEnumerable overloads come here. With a null list the result is
        /// false, even when Text is empty.
        /// </summary>
        private bool IsTextNow(StringComparison comparison, IEnumerable<string> texts)
        {
            if (texts != null)
            {
                string text = Text; // We don't know how "expensive" the Text property is, so get it once.
                foreach (string candidate in texts)
                {
                    if (string.Equals(text, candidate, comparison))
                        return true;
                }
            }
            return false;
        }

        private bool IsTextNow(StringComparison comparison, HashSet<string> texts)
        {
            if (texts != null)
            {
                string text = Text; // We don't know how "expensive" the Text property is, so get it once.
                foreach (string candidate in texts)
                {
                    if (string.Equals(text, candidate, comparison))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// <para>An <see cref="IToken"/> helper method.</para>
        /// Compares the <see cref="Text"/> of this <see cref="IToken"/> to the <see cref="string"/>s contained in the <see cref="HashSet{string}"/> passed as an argument.
        /// The comparison is case-sensitive.
        /// </summary>
        /// <param name="texts">A <see cref="HashSet{String}"/> of <see cref="string"/>s to be compared with the <see cref="Text"/> of this <see cref="IToken"/>.</param>
        /// <returns>A <see cref="bool"/> true indicating the <see cref="Text"/> of this <see cref="IToken"/> is equal to one of the <see cref="string"/>s in the <see cref="HashSet{string}"/> passed as an argument.</returns>
        public bool IsTextEqual(HashSet<string> texts)
        {
            // Contains uses the set's own comparer, not the StringComparison-based overloads
            // above. Text is never null, so an empty text matches only an empty entry.
            return texts != null && texts.Contains(Text);
        }

        /// <summary>
        /// A helper method for this <see cref="IToken"/> instance.
        /// Clears the categories assigned to this <see cref="IToken"/>
        /// </summary>
        /// <param name="retainEmptyCollection">A <see cref="bool"/> indicating whether to retain the collection in an empty state.</param>
        public void ClearCategories(bool retainEmptyCollection)
        {
            // Passing false drops the set itself, so the next add builds a new one. Passing true
            // keeps the instance and only empties it.
            if (!retainEmptyCollection)
                _categories = null;
            else
                ClearCategories();
        }

        /// <summary>
        /// A helper method for this <see cref="IToken"/> instance.
        /// Clears the categories assigned to this <see cref="IToken"/>
        /// </summary>
        public void ClearCategories()
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    _categories.Clear();
                }
            }
        }

        /// <summary>
        /// A helper method for this <see cref="IToken"/> instance.
        /// Gets the number of categories assigned to this <see cref="IToken"/>
        /// </summary>
        public int CategoriesCount
        {
            get
            {
                if (_categories != null)
                {
                    lock (_categories)
                    {
                        return _categories.Count;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// A helper method for this <see cref="IToken"/> instance.
        /// Gets a <see cref="string"/> representing the categories assigned to this <see cref="IToken"/>,
        /// </summary>
        public string CategoriesCommaDelimited
        {
            get
            {
                string all = string.Empty;
                if (_categories != null)
                {
                    lock (_categories)
                    {
                        foreach (string s in _categories)
                        {
                            if (!string.IsNullOrEmpty(all))
                                all += ", ";
                            all += s;
                        }
                    }
                }
                return all;
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains the specified category.
        /// </summary>
        /// <param name="category">The category to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether the requested category is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(string category)
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    return _categories.Contains(category);
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains the specified category.
        /// </summary>
        /// <param name="category">The category to be checked.</param>
        /// <param name="category2">Another category to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether the requested category is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(string category, string category2)
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    return _categories.Contains(category) || _categories.Contains(category2);
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains the specified category.
        /// </summary>
        /// <param name="category">The category to be checked.</param>
        /// <param name="category2">Another category to be checked.</param>
        /// <param name="category3">Another category to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether the requested category is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(string category, string category2, string category3)
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    return _categories.Contains(category) || _categories.Contains(category2) || _categories.Contains(category3);
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains the specified category.
        /// </summary>
        /// <param name="category">The category to be checked.</param>
        /// <param name="category2">Another category to be checked.</param>
        /// <param name="category3">Another category to be checked.</param>
        /// <param name="category4">Another category to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether the requested category is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(string category, string category2, string category3, string category4)
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    return _categories.Contains(category) || _categories.Contains(category2) || _categories.Contains(category3) || _categories.Contains(category4);
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains one or more of the categories in the <see cref="HashSet{string}"/> passed as an argument.
        /// </summary>
        /// <param name="categories">A number of categories to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether at least one of the requested categories is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(HashSet<string> categories)
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    return _categories.ContainsAny(categories);
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains one or more of the categories in the <see cref="HashSet{string}"/> passed as an argument.
        /// </summary>
        /// <param name="categories">A number of categories to be checked.</param>
        /// <param name="firstFound">The first category found within this <see cref="Token"/> instance matching one of the requested categories.</param>
        /// <returns>A <see cref="bool"/> indicating whether at least one of the requested categories is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(HashSet<string> categories, out string firstFound)
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    return _categories.ContainsAny(categories, out firstFound);
                }
            }
            firstFound = string.Empty;
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains one or more of the specified categories.
        /// </summary>
        /// <param name="categories">A number of categories to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether at least one of the requested categories is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(params string[] categories)
        {
            if (_categories != null && categories != null)
            {
                lock (_categories)
                {
                    // An empty set, or an empty array of names, yields false without the loop
                    // running.
                    if (_categories.Count > 0)
                    {
                        foreach (string category in categories)
                        {
                            if (_categories.Contains(category))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains one or more of the categories in the <see cref="IEnumerable{T}"/> where T specifies a <see cref="string"/> passed as an argument.
        /// </summary>
        /// <param name="categories">A number of categories to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether at least one of the requested categories is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(IEnumerable<string> categories)
        {
            if (_categories != null && categories != null)
            {
                lock (_categories)
                {
                    if (_categories.Count > 0)
                    {
                        foreach (string category in categories)
                        {
                            if (_categories.Contains(category))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains one or more of the categories in the <see cref="List{string}"/> passed as an argument.
        /// </summary>
        /// <param name="categories">A number of categories to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether at least one of the requested categories is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(List<string> categories)
        {
            if (_categories != null && categories != null && categories.Count > 0)
            {
                lock (_categories)
                {
                    if (_categories.Count > 0)
                    {
                        foreach (string category in categories)
                        {
                            if (_categories.Contains(category))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains one or more of the categories in the <see cref="IEnumerable{T}"/> where T specifies a <see cref="string"/> passed as an argument.
        /// </summary>
        /// <param name="categories">A number of categories to be checked.</param>
        /// <param name="firstFound">The first category found within this <see cref="Token"/> instance matching one of the requested categories.</param>
        /// <returns>A <see cref="bool"/> indicating whether at least one of the requested categories is contained in this <see cref="Token"/> instance.</returns>
        public bool HasCategory(List<string> categories, out string firstFound)
        {
            if (_categories != null)
            {
                lock (_categories)
                {
                    if (_categories.Count > 0 && categories != null)
                    {
                        foreach (string category in categories)
                        {
                            if (_categories.Contains(category))
                            {
                                firstFound = category;
                                return true;
                            }
                        }
                    }
                }
            }
            firstFound = string.Empty;
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains all of the specified categories.
        /// </summary>
        /// <param name="categories">A number of categories to be checked.</param>
        /// <returns>A <see cref="bool"/> indicating whether this <see cref="Token"/> instance contains all of the requested categories.</returns>
        public bool HasCategories(params string[] categories)
        {
            // Returns true only when every requested category is present. An empty request, or a
            // token with no categories, returns false rather than the vacuous true.
            if (_categories != null && categories != null && categories.Length > 0)
            {
                lock (_categories)
                {
                    if (_categories.Count > 0)
                    {
                        foreach (string category in categories)
                        {
                            if (!_categories.Contains(category))
                                return false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Checks if this <see cref="Token"/> instance contains at least one category that starts with the <paramref name="categoryStartsWith"/> argument.
        /// </summary>
        /// <param name="categoryStartsWith">A <see cref="string"/> the category is checked to see if it starts with.</param>
        /// <param name="comparisonType">The <see cref="StringComparison"/> with which the comparison should be performed.</param>
        /// <returns>
        /// A <see cref="string"/> representing a category that starts with the <paramref name="categoryStartsWith"/> argument,
        /// or <c>null</c> if no category starts with <paramref name="categoryStartsWith"/>.
        /// </returns>
        public string GetCategoryThatStartsWith(string categoryStartsWith, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            // Sets have no order, so with several matches the category returned is arbitrary. The
            // result is null when nothing matches or the prefix is empty.
            if (_categories != null && !string.IsNullOrEmpty(categoryStartsWith))
            {
                lock (_categories)
                {
                    if (_categories.Count > 0)
                    {
                        foreach (string category in _categories)
                        {
                            if (category.StartsWith(categoryStartsWith, comparisonType))
                                return category;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A helper method for this instance.
        /// Copies all categories from the <paramref name="token"/> argument to this <see cref="IToken"/> if they do not already exist.
        /// </summary>
        /// <param name="token">An <see cref="IToken"/> to copy categories from.</param>
        public void AddCategories(Token token)
        {
            if (token != null && token._categories != null)
            {
                // The source's set is locked while its contents are copied. This token's own set
                // is then locked inside that lock.
                lock (token._categories)
                {
                    AddCategories(token._categories);
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Adds the <paramref name="category"/> argument to the categories of this <see cref="IToken"/> if it does not already exist.
        /// </summary>
        /// <param name="category">Another category to be added.</param>
        public void AddCategories(string category)
        {
            if (!string.IsNullOrWhiteSpace(category))
            {
                // The set is created lazily, using a double check under a lock on this token, so
                // two threads adding at once never create two sets and lose one set's additions.
                if (_categories == null)
                {
                    lock (this)
                    {
                        if (_categories == null)
                            _categories = new HashSet<string>();
                    }
                }
                // Every read or write of the set locks the set itself. Code outside this class
                // that reads Categories should do the same.
                lock (_categories)
                {
                    _categories.Add(category);
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Adds the <paramref name="category"/> and <paramref name="secondCategory"/> arguments to the categories of this <see cref="IToken"/> if they do not already exist.
        /// </summary>
        /// <param name="category">A category to be added.</param>
        /// <param name="secondCategory">Another category to be added.</param>
        public void AddCategories(string category, string secondCategory)
        {
            AddCategories(category);
            AddCategories(secondCategory);
        }

        /// <summary>
        /// A helper method for this instance.
        /// Copies all categories from the <paramref name="categories"/> argument to this <see cref="IToken"/> if they do not already exist.
        /// </summary>
        /// <param name="categories">A number of categories to be added.</param>
        public void AddCategories(params string[] categories)
        {
            if (categories != null)
            {
                if (_categories == null)
                {
                    lock (this)
                    {
                        if (_categories == null)
                            _categories = new HashSet<string>();
                    }
                }
                lock (_categories)
                {
                    // Null and whitespace entries are skipped here, just as the single-category
                    // overload skips them.
                    _categories.AddAllNotNullOrWhitespace(categories);
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Copies all categories from the <paramref name="categories"/> argument to this <see cref="IToken"/> if they do not already exist.
        /// </summary>
        /// <param name="categories">A number of categories to be added.</param>
        public void AddCategories(IEnumerable<string> categories)
        {
            if (categories != null)
            {
                if (_categories == null)
                {
                    lock (this)
                    {
                        if (_categories == null)
                            _categories = new HashSet<string>();
                    }
                }
                lock (_categories)
                {
                    _categories.AddAllNotNullOrWhitespace(categories);
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Merges all categories from the <paramref name="categories"/> <see cref="HashSet{String}"/> argument to this <see cref="IToken"/> if they do not already exist.
        /// </summary>
        /// <param name="categories">A number of categories to be added.</param>
        public void MergeCategories(HashSet<string> categories)
        {
            AddCategoriesNow(categories);
        }

        /// <summary>
        /// A helper method for this instance.
        /// Copies all categories from the <paramref name="categories"/> <see cref="HashSet{String}"/> argument to this <see cref="IToken"/> if they do not already exist.
        /// </summary>
        /// <param name="categories">A number of categories to be added.</param>
        public void AddCategories(HashSet<string> categories)
        {
            AddCategoriesNow(categories);
        }

        /// <summary>
        /// The shared body for both the merge and add paths on a HashSet source. The caller is
        /// responsible for locking the source.
        /// </summary>
        private void AddCategoriesNow(HashSet<string> categories)
        {
            if (categories != null)
            {
                if (_categories == null)
                {
                    lock (this)
                    {
                        if (_categories == null)
                            _categories = new HashSet<string>();
                    }
                }
                lock (_categories)
                {
                    _categories.AddAllNotNullOrWhitespace(categories);
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Removes the <paramref name="category"/> from the categories of this <see cref="IToken"/> if it exists.
        /// </summary>
        /// <param name="category">A category to be removed.</param>
        public void RemoveCategories(string category)
        {
            if (_categories != null && !string.IsNullOrEmpty(category))
            {
                lock (_categories)
                {
                    _categories.Remove(category);
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Removes the <paramref name="categories"/> one by one in order of the arguments from the categories this <see cref="IToken"/> if they exist.
        /// </summary>
        /// <param name="categories">A number of categories to be removed.</param>
        public void RemoveCategories(params string[] categories)
        {
            if (_categories != null && categories != null && categories.Length > 0)
            {
                lock (_categories)
                {
                    foreach (string category in categories)
                    {
                        _categories.Remove(category);
                        // Stops as soon as the set is empty, since further removals could not
                        // change anything.
                        if (_categories.Count == 0)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Removes the <paramref name="categories"/> one by one in order of the arguments from the categories this <see cref="IToken"/> if they exist.
        /// </summary>
        /// <param name="categories">A number of categories to be removed.</param>
        public void RemoveCategories(IEnumerable<string> categories)
        {
            if (_categories != null && categories != null)
            {
                lock (_categories)
                {
                    foreach (string category in categories)
                    {
                        _categories.Remove(category);
                        if (_categories.Count == 0)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Removes the <paramref name="categories"/> one by one in order of the arguments from the categories this <see cref="IToken"/> if they exist.
        /// </summary>
        /// <param name="categories">A number of categories to be removed.</param>
        public void RemoveCategories(HashSet<string> categories)
        {
            if (_categories != null && categories != null)
            {
                lock (_categories)
                {
                    foreach (string category in categories)
                    {
                        _categories.Remove(category);
                        if (_categories.Count == 0)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// A helper method for the <see cref="Token.RemoveCategoriesThatStartWith(string,StringComparison)"/> method.
        /// If the token passed as an argument implements <see cref="IToken"/>, calls <see cref="IToken.RemoveCategoriesThatStartWith"/> on the token if the token is not <c>null</c>.
        /// </summary>
        /// <param name="tokens">A collection of tokens to be evaluated.</param>
        /// <param name="categoryStartsWith">A <see cref="string"/> the category is checked to see if equals.</param>
        /// <param name="comparisonType">The <see cref="StringComparison"/> with which the comparison should be performed.</param>
        public static void RemoveCategoriesThatStartWith(IEnumerable<IToken> tokens, string categoryStartsWith, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            if (tokens != null)
            {
                foreach (IToken token in tokens)
                {
                    if (token != null)
                        token.RemoveCategoriesThatStartWith(categoryStartsWith, comparisonType);
                }
            }
        }

        /// <summary>
        /// A helper method for this instance.
        /// Removes any category in this <see cref="IToken"/> if that category starts with <paramref name="categoryStartsWith"/>.
        /// </summary>
        /// <param name="categoryStartsWith">A <see cref="string"/> the category is checked to see if equals.</param>
        /// <param name="comparisonType">The <see cref="StringComparison"/> with which the comparison should be performed.</param>
        public void RemoveCategoriesThatStartWith(string categoryStartsWith, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            // Matches are gathered first and removed afterwards, because a HashSet cannot be
            // changed while it is being enumerated. The lock is released between the two steps, so
            // a matching category added meanwhile is not removed.
            if (_categories != null && !string.IsNullOrEmpty(categoryStartsWith))
            {
                List<string> toRemove = null;
                lock (_categories)
                {
                    if (_categories.Count > 0)
                    {
                        foreach (string category in _categories)
                        {
                            if (category.StartsWith(categoryStartsWith, comparisonType))
                            {
                                if (toRemove == null)
                                    toRemove = new List<string>();
                                toRemove.Add(category);
                            }
                        }
                    }
                }
                if (toRemove != null)
                    RemoveCategories(toRemove);
            }
        }

        /// <summary>
        /// A helper method for <see cref="IToken"/> instances.
        /// Processes an <see cref="IEnumerable{T}"/>, where T specifies an <see cref="IToken"/>, and counts the number of times a category occurs.
        /// It then returns a list of KeyValuePairs of categories to counts, sorted by count from largest to smallest.
        /// </summary>
        /// <param name="tokens">The collection of tokens to be counted.</param>
        /// <returns>A Key/Value pair with a string categories and an int count of times the category appeared in the collection.</returns>
        public static List<KeyValuePair<string, int>> CountCategories(IEnumerable<Token> tokens)
        {
            // Each token adds at most one to a category's count, because its categories form a
            // set.
            Dictionary<string, int> toReturn = new Dictionary<string, int>();
            if (tokens != null)
            {
                foreach (Token token in tokens)
                {
                    if (token != null && token._categories != null)
                    {
                        lock (token._categories)
                        {
                            foreach (string category in token._categories)
                            {
                                int count;
                                // A missing key leaves count at 0, so the first occurrence is
                                // stored as 1.
                                toReturn.TryGetValue(category, out count);
                                toReturn[category] = count + 1;
                            }
                        }
                    }
                }
            }
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(toReturn.Count);
            list.AddRange(toReturn);
            // Sorted by count, highest first. Categories with equal counts come out in no
            // guaranteed order, since List.Sort is not stable.
            list.Sort(LargestToSmallestCompareByCount);
            return list;
        }

        /// <summary>
        /// A helper method for the <see cref="Token.AddCategory"/> method.
        /// Adds the <paramref name="category"/> argument to each <see cref="IToken"/> in the <paramref name="tokens"/> collection if they do not already exist.
        /// </summary>
        /// <param name="tokens">A collection of tokens to be referenced.</param>
        /// <param name="category">Another category to be added to each <see cref="IToken"/>in the collection</param>
        public static void AddCategory(IEnumerable<IToken> tokens, string category)
        {
            if (tokens != null && !string.IsNullOrEmpty(category))
            {
                foreach (IToken token in tokens)
                {
                    if (token != null)
                        token.AddCategories(category);
                }
            }
        }

        /// <summary>
        /// A helper method for the <see cref="Token.AddCategory"/> method.
        /// Copies all categories from the <paramref name="categories"/> <see cref="HashSet{String}"/> argument to each <see cref="IToken"/> in the <paramref name="tokens"/> collection if they do not already exist.
        /// </summary>
        /// <param name="tokens">A collection of tokens to be referenced.</param>
        /// <param name="categories">A number of categories to be added.</param>
        public static void AddCategory(IEnumerable<IToken> tokens, HashSet<string> categories)
        {
            if (tokens != null && categories != null && categories.Count > 0)
            {
                foreach (IToken token in tokens)
                {
                    if (token != null)
                        token.AddCategories(categories);
                }
            }
        }

        /// <summary>
        /// Returns the live set, or null when no category was ever added. Callers that enumerate it
        /// should lock it.
        /// </summary>
        public HashSet<string> Categories
        {
            get { return _categories; }
        }

        /// <summary>
        /// Returns a snapshot copy, which callers may change freely. With no categories it returns
        /// a new empty set, never null.
        /// </summary>
        public HashSet<string> GetCategoriesAsHashSet()
        {
            if (_categories == null)
                return new HashSet<string>();
            lock (_categories)
            {
                return new HashSet<string>(_categories);
            }
        }

        /// <summary>
        /// Tags a run of tokens: every token gets the "all" label and the optional technique and is
        /// claimed, then the first token gets start and the last gets end. The start and end labels
        /// are added even when "all" is empty. With a single token, that token receives both start
        /// and end.
        /// </summary>
        public static void AddCategoriesToTokens<T>(List<T> tokens, string start, string end, string all, string technique = null, bool claim = true, bool removeExistingStartEnd = true) where T : class, IToken
        {
            if (tokens != null && tokens.Count > 0)
            {
                if (!string.IsNullOrEmpty(all))
                {
                    // Add all categories to all tokens.
                    foreach (T token in tokens)
                    {
                        // Start and end labels are removed from every token before being re-added,
                        // so only the current first and last tokens carry them.
                        if (removeExistingStartEnd)
                        {// Remove any start/end categories which may have already been added, to avoid confusion upstream.
                            if (!string.IsNullOrEmpty(start))
                                token.RemoveCategories(start);
                            if (!string.IsNullOrEmpty(end))
                                token.RemoveCategories(end);
                        }
                        // Add the "all" and technique categories.
                        token.AddCategories(all);
                        if (!string.IsNullOrEmpty(technique))
                            token.AddCategories(technique);
                        if (claim)
                            token.IsClaimed = true;
                    }
                }
                // This runs after the loop, so the removal pass cannot strip the start and end
                // labels just added.
                if (!string.IsNullOrEmpty(start))
                    tokens[0].AddCategories(start);
                if (!string.IsNullOrEmpty(end))
                    tokens[tokens.Count - 1].AddCategories(end);
            }
        }

        /// <summary>
        /// The arguments are reversed in the comparison, which sorts in descending order, so counts
        /// 5, 2 and 9 come out as 9, 5, 2.
        /// </summary>
        private static int LargestToSmallestCompareByCount(KeyValuePair<string, int> first, KeyValuePair<string, int> second)
        {
            // This bizarre return value is to sort from largest to smallest.
            return second.Value.CompareTo(first.Value);
        }

        /// <summary>
        /// Returns the most frequently occurring letter case category thatcan appear in multiple places: Uppercase, Capitalized, Lowercase, Mixedcase, or None.
        /// </summary>
        /// <param name="tokens">The tokens to be counted.</param>
        /// <returns>The most frequently occurring letter case category.</returns>
        public static string MostCommonCase(IEnumerable<IToken> tokens)
        {
            string mostCommonCategory = "None";
            if (tokens != null)
            {
                int highest = 0;
                int mixed = 0;
                int upper = 0;
                int lower = 0;
                int capitalize = 0;

                foreach (IToken token in tokens)
                {
                    if (token != null)
                    {
                        if (token.HasCategory("Lowercase")
                        ) ++lower;
                        if (token.HasCategory("MixedCase")
                        ) ++mixed;
                        if (token.HasCategory("Uppercase")
                        ) ++upper;
                        if (token.HasCategory("Capitalized")
                        ) ++capitalize;
                    }
                }

                // On a tie, Lowercase beats Uppercase beats Capitalized beats MixedCase beats None.
                if (highest < lower)
                {
                    highest = lower;
                    mostCommonCategory = "Lowercase";
                }
                if (highest < upper)
                {
                    highest = upper;
                    mostCommonCategory = "Uppercase";
                }
                if (highest < capitalize)
                {
                    highest = capitalize;
                    mostCommonCategory = "Capitalized";
                }
                if (highest < mixed)
                {
                    mostCommonCategory = "MixedCase";
                }
            }
            return mostCommonCategory;
        }

        /// <summary>
        /// Checks whether the text may be an acronym or initialism, possibly plural. When
        /// allButFinalSMustBeUppercase is set, a MixedCase token qualifies only as letters that are
        /// all uppercase followed by a lowercase final 's', such as "CDs". Tokens tagged
        /// MixedLettersAndDigits never qualify unless they already carry Initialism or Acronym.
        /// </summary>
        [SuppressMessage("ReSharper", "LoopCanBeConvertedToQuery")]
        public bool MayBeAcronymOrInitialismAndCanBePlural(bool allButFinalSMustBeUppercase = true)
        {
            bool mayBe = false;
            if (HasCategory("Initialism", "Acronym"))
                mayBe = true;
            else if (!HasCategory("MixedLettersAndDigits"))
            {
                if (HasCategory("Uppercase"))
                    mayBe = true;
                else if (HasCategory("MixedCase"))
                {
                    if (!allButFinalSMustBeUppercase)
                        mayBe = true;
                    else
                    {
                        string text = Text;
                        if (!string.IsNullOrEmpty(text))
                        {
                            int last = text.Length - 1;
                            if (text[last] == 's')
                            {
                                mayBe = true; // until proven false in the loop below
                                // The final 's' is excluded, and every earlier character must be a
                                // letter that is not lowercase. A text of just "s" therefore
                                // passes, because the loop never runs.
                                for (int idx = 0; idx < last; idx++)
                                {
                                    char chr = text[idx];
                                    if (!char.IsLetter(chr) || char.IsLower(chr))
                                    {
                                        mayBe = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return mayBe;
        }

        public bool IsCapitalizedButNotAtStartOfSentence()
        {
            // Word numbers are one-based, so a word past the first is capitalized somewhere other
            // than the start of its sentence. A WordNumber of 0, which means unknown, never
            // counts.
            return HasCategory("Capitalized") && WordNumber > 1;
        }

        /// <summary>
        /// Returns the <see cref="IToken"/> that precedes the other one, within a string of text.
        /// </summary>
        /// <param name="tokenA">One of the tokens to compare.</param>
        /// <param name="tokenB">One of the tokens to compare.</param>
        /// <returns>
        /// Returns the <see cref="IToken"/> that precedes the other one.
        /// If only one <see cref="IToken"/> is not <c>null</c>, it is returned.
        /// Returns <c>null</c> if both tokens are <c>null</c>.
        /// </returns>
        public static IToken Precedes(IToken tokenA, IToken tokenB)
        {
            if (tokenA != null)
            {
                // On equal text indexes the first argument counts as preceding, whereas Follows
                // returns the second. The same pair can therefore come back from both.
                if (tokenB == null || (tokenA.TextIndex <= tokenB.TextIndex))
                    return tokenA;
            }
            return tokenB;
        }

        /// <summary>
        /// Returns the <see cref="IToken"/> that follows the other one, within a string of text.
        /// </summary>
        /// <param name="tokenA">One of the tokens to compare.</param>
        /// <param name="tokenB">One of the tokens to compare.</param>
        /// <returns>
        /// Returns the <see cref="IToken"/> that follows the other one.
        /// If only one <see cref="IToken"/> is not <c>null</c>, it is returned.
        /// Returns <c>null</c> if both tokens are <c>null</c>.
        /// </returns>
        public static IToken Follows(IToken tokenA, IToken tokenB)
        {
            if (tokenA != null)
            {
                if (tokenB == null || (tokenA.TextIndex > tokenB.TextIndex))
                    return tokenA;
            }
            return tokenB;
        }

        public static int TextOrdinalIgnoreCaseComparison(IToken first, IToken second)
        {
            // Null sorts before any token. Tokens whose text differs only in case fall back to
            // text position, so an ordering holds among distinct positions.
            if (first == second)
                return 0;
            if (first == null)
                return -1;
            if (second == null)
                return 1;
            int compare = string.Compare(first.Text, second.Text, StringComparison.OrdinalIgnoreCase);
            if (compare == 0)
            {
                compare = first.TextIndex.CompareTo(second.TextIndex);
            }
            return compare;
        }

        public static int TextIndexComparison(IToken first, IToken second)
        {
            // Tokens at the same position are ordered by Id, so a merged token and its parts still
            // sort in a fixed order.
            if (first == second)
                return 0;
            if (first == null)
                return -1;
            if (second == null)
                return 1;
            int compare = first.TextIndex.CompareTo(second.TextIndex);
            if (compare == 0)
            {
                compare = first.Id.CompareTo(second.Id);
            }
            return compare;
        }

        public static int ReverseTextIndexComparison(IToken first, IToken second)
        {
            // Multiplying by -1 reverses the order. The comparison only ever returns -1, 0 or 1
            // (or int.CompareTo's sign), so the negation never overflows.
            return TextIndexComparison(first, second)*-1;
        }

        /// <summary>
        /// A plain range check, with both ends included: 1900 and 2100 both count.
        /// </summary>
        public static bool IsLikelyYear(decimal numericValue)
        {
            return numericValue >= 1900 && numericValue <= 2100;
        }

        public static bool IsLikelyMonth(decimal numericValue)
        {
            // Both ends of the range are included, 1 through 31.
            return numericValue >= 1 && numericValue <= 31;
        }

        /// <summary>
        /// Compares the entries by reference, position by position. Two separate lists holding the
        /// same instances in the same order are equal, while equal-valued copies are not.
        /// </summary>
        public static bool HasExactlyTheSameTokensInExactlyThisSameOrder(List<IToken> theseTokens, List<IToken> thoseTokens)
        {
            if (theseTokens == thoseTokens)
                return true;
            if (theseTokens == null || thoseTokens == null || theseTokens.Count != thoseTokens.Count)
                return false;
            for (int index = 0; index < theseTokens.Count; ++index)
            {
                if (theseTokens[index] != thoseTokens[index])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the lists in order as one token stream, pairing openers with closers on a stack,
        /// and returns the first enclosing punctuation left unmatched. It returns default(T) when
        /// every mark pairs up or when no list is given. tokenIndex runs on across list boundaries,
        /// so a stored index is a position in the joined stream and not within one list.
        /// </summary>
        public static T GetFirstUnpairedEnclosingPunctuation<T>(HashSet<string> punctuationExclusions, IList<Dictionary<T, int>> punctuationProcessed, int minimumNumberOfListsToStore, int minimumNumberOfListsToCheck, params List<T>[] tokenListsToCheck) where T : IToken
        {
            T unpairedToken = default(T);
            if (tokenListsToCheck != null && tokenListsToCheck.Length > 0)
            {
                Stack<Tuple<T, int, int>> stack = new Stack<Tuple<T, int, int>>();

                // Asking for more lists than were passed is capped one below the count. The loop
                // decrements before it tests, so with 3 lists and a request of 5 the value becomes
                // 2, then 1, 0 and -1 across the three passes.
                if (minimumNumberOfListsToCheck > tokenListsToCheck.Length)
                    minimumNumberOfListsToCheck = tokenListsToCheck.Length - 1;

                int tokenIndex = 0;
                bool foundEnough = false;

                // The loop stops as soon as a stray closer is found, or once the stack is empty
                // after enough lists have been checked.
                for (int listIndex = 0; listIndex < tokenListsToCheck.Length && !foundEnough; ++listIndex)
                {
                    // This is decremented before the list is scanned, so the stop test after the
                    // list sees the count of lists still required beyond this one.
                    --minimumNumberOfListsToCheck;

                    List<T> tokenList = tokenListsToCheck[listIndex];
                    if (tokenList != null)
                    {
                        foreach (T tokn in tokenList)
                        {
                            if (tokn != null)
                            {
                                StringHelper.EnclosingPunctuationType punctuation = StringHelper.GetEnclosingPunctuationType(tokn.Text, punctuationExclusions);
                                if (punctuation != StringHelper.EnclosingPunctuationType.None)
                                {
                                    Dictionary<T, int> punctuationRef = null;
                                    // Only the first minimumNumberOfListsToStore lists record
                                    // results. Each processed list gets one dictionary, added in
                                    // list order, so entry listIndex lines up with its list.
                                    if (punctuationProcessed != null && minimumNumberOfListsToStore > listIndex)
                                    {
                                        if(punctuationProcessed.Count > listIndex)
                                            punctuationRef = punctuationProcessed[listIndex];
                                        else
                                        {
                                            punctuationRef = new Dictionary<T, int>();
                                            punctuationProcessed.Add(punctuationRef);
                                        }
                                        // -1 marks a mark that has no partner yet. It is
                                        // overwritten with the partner's stream position once the
                                        // pair closes.
                                        punctuationRef[tokn] = -1;
                                    }

                                    // With nothing open, an opener or an ambiguous mark (Both, as
                                    // with a straight quote) starts a new pair. A pure closer at
                                    // this point can never pair, so it is the answer at once.
                                    if (stack.Count == 0)
                                    {
                                        stack.Push(new Tuple<T, int, int>(tokn, listIndex, tokenIndex));
                                        if (punctuation == StringHelper.EnclosingPunctuationType.Open || punctuation == StringHelper.EnclosingPunctuationType.Both)
                                        {
                                            // This advances the position by hand because continue
                                            // skips the shared increment at the end of the loop.
                                            ++tokenIndex;
                                            continue;
                                        }
                                        unpairedToken = tokn;
                                        foundEnough = true;
                                        break;
                                    }

                                    if (punctuation == StringHelper.EnclosingPunctuationType.Open)
                                        stack.Push(new Tuple<T, int, int>(tokn, listIndex, tokenIndex));
                                    else
                                    {
                                        string closing;
                                        Tuple<T, int, int> top = stack.Peek();
                                        // A closer pairs only when its text maps, through
                                        // EnclosingPunctuationPairStrings, to the text of the
                                        // innermost open token. A Both mark that does not close
                                        // the top is treated as a new opener, so in "( ' )" the
                                        // quote is pushed and the ")" then meets the quote and is
                                        // returned.
                                        if (!StringHelper.EnclosingPunctuationPairStrings.TryGetValue(tokn.Text, out closing) || top.Item1.Text != closing)
                                        {
                                            if(punctuation == StringHelper.EnclosingPunctuationType.Both)
                                                stack.Push(new Tuple<T, int, int>(tokn, listIndex, tokenIndex));
                                            else
                                            {
                                                unpairedToken = tokn;
                                                foundEnough = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            stack.Pop();
                                            if (punctuationRef != null)
                                                punctuationRef[tokn] = top.Item3;
                                            // The opener may sit in an earlier list, so its own
                                            // list's dictionary is updated. That dictionary exists
                                            // only if that list was within the storage limit.
                                            if (punctuationProcessed != null && minimumNumberOfListsToStore > top.Item2)
                                                punctuationProcessed[top.Item2][top.Item1] = tokenIndex;
                                        }
                                    }
                                }
                            }
                            // Every token, whether punctuation or not, and including null entries,
                            // advances the stream position.
                            ++tokenIndex;
                        }
                    }

                    // The check may stop early only between lists, with all pairs closed and the
                    // required number of lists covered. Otherwise the search goes on into the next
                    // list to find closers.
                    if (stack.Count == 0 && minimumNumberOfListsToCheck <= 0)
                        foundEnough = true;
                }
                // If the lists run out with openers still on the stack, the innermost, most
                // recently opened one is reported. An earlier stray closer will already have set
                // foundEnough.
                if (!foundEnough && stack.Count > 0)
                {
                    unpairedToken = stack.Peek().Item1;
                }
            }
            return unpairedToken;
        }

        /// <summary>
        /// This overload stores no pairing results. It passes no dictionary list and a storage
        /// limit of 0.
        /// </summary>
        public static T GetFirstUnpairedEnclosingPunctuation<T>(HashSet<string> punctuationExclusions, int minimumNumberOfListsToCheck, params List<T>[] tokenListsToCheck) where T : IToken
        {
            return GetFirstUnpairedEnclosingPunctuation(punctuationExclusions, null, 0, minimumNumberOfListsToCheck, tokenListsToCheck);
        }

        public static IToken Contains(IEnumerable<IToken> tokens, string text, StringComparison comparer)
        {
            if (tokens != null)
            {
                foreach (IToken token in tokens)
                {
                    // The first token in enumeration order whose text matches is returned. Because
                    // Text never returns null, a null text argument matches nothing.
                    if (token != null && string.Equals(token.Text, text, comparer))
                        return token;
                }
            }
            return null;
        }

        public static bool HasWordsOtherThanUppercase(List<IToken> tokens)
        {
            if (tokens != null)
            {
                foreach (IToken token in tokens)
                {
                    // Returns true on the first token carrying any non-uppercase case label.
                    // Tokens with no case label at all do not count.
                    if (token != null && token.HasCategory("Lowercase", "Capitalized", "MixedCase"))
                        return true;
                }
            }
            return false;
        }
        #endregion Static Methods
    }
}
