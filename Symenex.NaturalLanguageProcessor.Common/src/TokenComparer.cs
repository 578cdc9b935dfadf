/*
 * Describes one pattern element for matching a single token and tests tokens against it. A token
 * can be matched by its text, its categories, or both, and excluded by NotCategories, whitespace
 * flags or a required text length. Texts lives in a HashSet whose comparer follows TextComparison,
 * so changing the comparison rebuilds the set. Category sets always use the default comparer. The
 * static GetCriteria helpers build the compact ToString form, and GetComparersAsString joins whole
 * patterns for display. Clone copies the three sets so that a clone can be changed on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public class TokenComparer : ITokenComparer
    {
        #region Statics
        /// <summary>
        /// Default label GetComparersAsString shows in place of a comparer whose categories fall
        /// outside the kept set.
        /// </summary>
        public const string TokenCategoryIrrelevant = "Irrelevant";
        #endregion

        /// <summary>
        /// Setting this to a new value rebuilds Texts with a matching StringComparer and carries
        /// over the existing entries. Setting it to the current value does nothing.
        /// </summary>
        public StringComparison TextComparison
        {
            get
            {
                return _textComparison;
            }
            set
            {
                SetTextComparison(value);
            }
        }
        /// <summary>
        /// Set only by the IEqualityComparer constructors. A later change to TextComparison
        /// replaces that comparer with a StringComparer, but this flag stays true.
        /// </summary>
        public bool TextComparisonCustom { get; private set; }

        /// <summary>
        /// Ordinal is also what CreateTexts falls back to for any value it does not list.
        /// </summary>
        protected StringComparison _textComparison = StringComparison.Ordinal;

        public TokenComparer(params string[] values)
        {
            AddCategories(values);
        }

        public TokenComparer(HashSet<string> values)
        {
            AddCategories(values);
        }

        public TokenComparer(string value)
        {
            AddCategories(value);
        }

        /// <summary>
        /// The compareToText flag decides whether the values fill Texts (matched with
        /// TextComparison) or Categories.
        /// </summary>
        public TokenComparer(bool compareToText, params string[] values)
        {
            if (compareToText)
            {
                AddTexts(values);
            }
            else
            {
                AddCategories(values);
            }
        }

        public TokenComparer(bool compareToText, HashSet<string> values)
        {
            if (compareToText)
            {
                AddTexts(values);
            }
            else
            {
                AddCategories(values);
            }
        }

        /// <summary>
        /// The comparison is set before adding texts, so the set is built with it. For Ordinal, the
        /// default, the setter does nothing and AddTexts builds the set later with Ordinal.
        /// </summary>
        public TokenComparer(StringComparison stringComparison, params string[] texts)
        {
            TextComparison = stringComparison;
            AddTexts(texts);
        }

        public TokenComparer(StringComparison stringComparison, HashSet<string> texts)
        {
            TextComparison = stringComparison;
            AddTexts(texts);
        }

        public TokenComparer(bool compareToText, string value, bool optional = false)
        {
            Optional = optional;
            if (compareToText)
            {
                AddTexts(value);
            }
            else
            {
                AddCategories(value);
            }
        }

        /// <summary>
        /// Unlike the bool-first overloads, this one always treats value as text, never as a
        /// category.
        /// </summary>
        public TokenComparer(string value, StringComparison stringComparison, bool optional)
        {
            TextComparison = stringComparison;
            Optional = optional;
            AddTexts(value);
        }

        /// <summary>
        /// Only for the obsolete constructors. _textComparison is left as it was.
        /// </summary>
        private HashSet<string> CreateTexts(IEqualityComparer<string> comparer)
        {
            TextComparisonCustom = true;
            return new HashSet<string>(comparer);
        }

        /// <summary>
        /// Also records the comparison, so the field and the set's comparer stay in step. Ordinal
        /// and any unlisted value fall to the default branch.
        /// </summary>
        private HashSet<string> CreateTexts(StringComparison stringComparison)
        {
            _textComparison = stringComparison;
            switch (stringComparison)
            {
                case StringComparison.CurrentCulture:
                    return new HashSet<string>(StringComparer.CurrentCulture);
                case StringComparison.CurrentCultureIgnoreCase:
                    return new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
                case StringComparison.InvariantCulture:
                    return new HashSet<string>(StringComparer.InvariantCulture);
                case StringComparison.InvariantCultureIgnoreCase:
                    return new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                case StringComparison.OrdinalIgnoreCase:
                    return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                default:
                    return new HashSet<string>(StringComparer.Ordinal);
            }
        }

        [Obsolete("This property is obsolete. Use the TextComparison property or appropriate constructor to use a StringComparison method if possible. See Alex Morgan if this is actually needed.")]
        public TokenComparer(IEqualityComparer<string> comparer, params string[] values)
        {
            Texts = CreateTexts(comparer);
            AddTexts(values);
        }
        [Obsolete("This property is obsolete. Use the TextComparison property or appropriate constructor to use a StringComparison method if possible. See Alex Morgan if this is actually needed.")]
        public TokenComparer(IEqualityComparer<string> comparer, string value)
        {
            Texts = CreateTexts(comparer);
            AddTexts(value);
        }

        /// <summary>
        /// Returns true only when the comparison actually changed and Texts was rebuilt. With Texts
        /// still null, it creates an empty set in the new mode.
        /// </summary>
        private bool SetTextComparison(StringComparison stringComparison)
        {
            bool ret = false;
            if (_textComparison != stringComparison)
            {
                _textComparison = stringComparison;
                // make a new HashSet with the new compare method
                var newTexts = CreateTexts(_textComparison);
                // Now transfer the data
                if (Texts != null)
                {
                    foreach (var x in Texts)
                    {
                        newTexts.Add(x);
                    }
                }
                Texts = newTexts;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// A null or empty array leaves Texts as it is, possibly null. Otherwise the set is created
        /// on first use with the current comparison before the entries are added.
        /// </summary>
        public void AddTexts(params string[] texts)
        {
            if (texts != null && texts.Length > 0)
            {
                if (Texts == null)
                {
                    Texts = CreateTexts(_textComparison);
                }
                this.Texts.AddAllNotNullOrEmpty(texts);
            }
        }

        public void AddTexts(HashSet<string> texts)
        {
            if (texts != null && texts.Count > 0)
            {
                if (Texts == null)
                {
                    Texts = CreateTexts(_textComparison);
                }
                this.Texts.AddAllNotNullOrEmpty(texts);
            }
        }

        /// <summary>
        /// Null or empty text is ignored. Unlike AddCategories, text made only of whitespace is
        /// still added.
        /// </summary>
        public void AddTexts(string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                if (Texts == null)
                {
                    Texts = CreateTexts(_textComparison);
                }
                Texts.Add(text);
            }
        }

        /// <summary>
        /// Category sets use the default string comparer, so category matching ignores
        /// TextComparison. Null and empty arrays are ignored.
        /// </summary>
        public void AddCategories(params string[] categories)
        {
            if (categories != null && categories.Length > 0)
            {
                if (Categories == null)
                {
                    Categories = new HashSet<string>();
                }
                this.Categories.AddAllNotNullOrWhitespace(categories);
            }
        }

        public void AddCategories(HashSet<string> categories)
        {
            if (categories != null && categories.Count > 0)
            {
                if (Categories == null)
                {
                    Categories = new HashSet<string>();
                }
                this.Categories.AddAllNotNullOrWhitespace(categories);
            }
        }

        public void AddCategories(string category)
        {
            if (!String.IsNullOrWhiteSpace(category))
            {
                if (Categories == null)
                {
                    Categories = new HashSet<string>();
                }
                Categories.Add(category);
            }
        }

        /// <summary>
        /// Categories listed here veto a match in Equals, even for wildcard comparers.
        /// </summary>
        public void AddNotCategories(params string[] categories)
        {
            if (categories != null && categories.Length > 0)
            {
                if (NotCategories == null)
                {
                    NotCategories = new HashSet<string>();
                }
                this.NotCategories.AddAllNotNullOrWhitespace(categories);
            }
        }

        public void AddNotCategories(string category)
        {
            if (!String.IsNullOrWhiteSpace(category))
            {
                if (NotCategories == null)
                {
                    NotCategories = new HashSet<string>();
                }
                NotCategories.Add(category);
            }
        }

        public void AddNotCategories(HashSet<string> categories)
        {
            if (categories != null && categories.Count > 0)
            {
                if (NotCategories == null)
                {
                    NotCategories = new HashSet<string>();
                }
                this.NotCategories.AddAllNotNullOrEmpty(categories);
            }
        }

        /// <summary>
        /// When false, whitespace before the token is not checked. When true, the token's
        /// HasWhiteSpaceBefore must equal WhiteSpaceBeforeMustMatchThis.
        /// </summary>
        public bool CareAboutWhiteSpaceBefore
        {
            get;
            set;
        }

        public bool WhiteSpaceBeforeMustMatchThis
        {
            get;
            set;
        }

        public void MustHaveWhiteSpaceBefore()
        {
            CareAboutWhiteSpaceBefore = true;
            WhiteSpaceBeforeMustMatchThis = true;
        }

        public void MustNotHaveWhiteSpaceBefore()
        {
            CareAboutWhiteSpaceBefore = true;
            WhiteSpaceBeforeMustMatchThis = false;
        }

        public bool CareAboutWhiteSpaceAfter
        {
            get;
            set;
        }

        public bool WhiteSpaceAfterMustMatchThis
        {
            get;
            set;
        }

        public void MustHaveWhiteSpaceAfter()
        {
            CareAboutWhiteSpaceAfter = true;
            WhiteSpaceAfterMustMatchThis = true;
        }

        public void MustNotHaveWhiteSpaceAfter()
        {
            CareAboutWhiteSpaceAfter = true;
            WhiteSpaceAfterMustMatchThis = false;
        }

        public HashSet<string> NotCategories
        {
            get;
            set;
        }

        /// <summary>
        /// A wildcard accepts any token that passes the whitespace, length and NotCategories
        /// checks.
        /// </summary>
        public bool IsWildcard
        {
            get;
            set;
        }

        public HashSet<string> Categories
        {
            get;
            set;
        }

        public HashSet<string> Texts
        {
            get;
            set;
        }

        /// <summary>
        /// When true, a token must match both a text and a category. When Texts is null, only the
        /// category check applies.
        /// </summary>
        public bool MustContainBothCategoryAndText
        {
            get;
            set;
        }

        /// <summary>
        /// Within this class, Optional only changes ToString output, where it wraps the criteria in
        /// square brackets.
        /// </summary>
        public bool Optional
        {
            get;
            set;
        }

        /// <summary>
        /// Zero or a negative value turns the length check off.
        /// </summary>
        public int TextMustBeThisLength
        {
            get;
            set;
        }

        public bool Debug
        {
            get; set;
        }

        /// <summary>
        /// Checks run in order: null token, whitespace flags, length, NotCategories veto, wildcard,
        /// text, category. For example, with Texts {"the"}, Categories {"DET"} and no flags, a
        /// token "the" matches by text and a token "a" tagged DET matches by category.
        /// </summary>
        public virtual bool Equals(IToken token)
        {
            if (token != null 
                && (!CareAboutWhiteSpaceBefore || WhiteSpaceBeforeMustMatchThis == token.HasWhiteSpaceBefore)
                && (!CareAboutWhiteSpaceAfter || WhiteSpaceAfterMustMatchThis == token.HasWhiteSpaceAfter))
            {
                if (TextMustBeThisLength > 0)
                {
                    if (token.Text.Length != TextMustBeThisLength)
                    {
                        return false;
                    }
                }
                if (this.NotCategories != null && token.HasCategory(this.NotCategories))
                {
                    return false;
                }
                if (IsWildcard)
                {
                    return true;
                }
                // A text match ends the test here. Categories are only checked as well when both
                // are required.
                if (Texts != null && token.IsTextEqual(Texts))
                {
                    return MustContainBothCategoryAndText ? token.HasCategory(Categories) : true;
                }
                // Both are required but the text did not match, so the category check is skipped.
                if (MustContainBothCategoryAndText && Texts != null)
                {
                    return false;
                }
                return token.HasCategory(Categories);
            }

            return false;
        }

        /// <summary>
        /// Adds "moniker: criteria" with a "^" separator when the builder already has content.
        /// Empty criteria add nothing.
        /// </summary>
        protected static void GetCriteria(StringBuilder sb, string criteria, string typeMoniker)
        {
            if (!String.IsNullOrEmpty(criteria))
            {
                if (sb.Length > 0)
                {
                    sb.Append("^");
                }
                sb.Append(String.Format("{0}: {1}", typeMoniker, criteria));
            }
        }

        /// <summary>
        /// Adds a bare flag label such as "WC", using the same "^" separator.
        /// </summary>
        protected static void GetCriteria(StringBuilder sb, string typeMoniker)
        {
            if (!String.IsNullOrEmpty(typeMoniker))
            {
                if (sb.Length > 0)
                {
                    sb.Append("^");
                }
                sb.Append(String.Format("{0}", typeMoniker));
            }
        }

        /// <summary>
        /// Build a string of criteria
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="criteria"></param>
        /// <param name="typeMoniker"></param>
        /// <param name="onlyFirstCategory"></param>
        protected static void GetCriteria(StringBuilder sb, IEnumerable<string> criteria, string typeMoniker, bool onlyFirstCategory = false)
        {
            // Joins the entries with "*". For example, Categories {"Noun","Verb"} followed by
            // Texts {"run"} gives "C: Noun*Verb^T: run". A null set adds nothing, and an empty set
            // still adds "C: ". With onlyFirstCategory, only the first entry is shown.
            if (criteria != null)
            {
                var subSb = new StringBuilder();
                foreach (var c in criteria)
                {
                    if (subSb.Length > 0)
                    {
                        subSb.Append("*");
                    }
                    subSb.Append(c);
                    if (onlyFirstCategory)
                    {
                        break;
                    }
                }
                if (sb.Length > 0)
                {
                    sb.Append("^");
                }
                sb.Append(String.Format("{0}: {1}", typeMoniker, subSb));
            }
        }

        /// <summary>
        /// Build a string of criteria
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="criteria"></param>
        /// <param name="typeMoniker"></param>
        /// <param name="onlyFirstCategory"></param>
        protected static void GetCriteria(StringBuilder sb, IDictionary<string, HashSet<string>> criteria, string typeMoniker, bool onlyFirstCategory = false)
        {
            // Each dictionary entry is rendered by the enumerable overload into a sub-builder,
            // with its key as the moniker. A space goes in before each entry that has a non-empty
            // key.
            if (criteria != null)
            {
                var subSb = new StringBuilder();
                foreach (var c in criteria)
                {
                    if (!String.IsNullOrEmpty(c.Key))
                    {
                        subSb.Append(" ");
                    }
                    TokenComparer.GetCriteria(subSb, c.Value, c.Key, onlyFirstCategory);
                }
                if (sb.Length > 0)
                {
                    sb.Append("^");
                }
                sb.Append(String.Format("{0}: {1}", typeMoniker, subSb));
            }
        }

        /// <summary>
        /// For example, "C: Noun" becomes "[C: Noun]" for an optional comparer, unless
        /// ignoreOptional is set.
        /// </summary>
        protected string ApplyOptionalFormattingIfRequired(StringBuilder stringBuilder, bool ignoreOptional)
        {
            if (!Optional || ignoreOptional)
            {
                return stringBuilder.ToString();
            }
            return String.Format("[{0}]", stringBuilder);
        }

        public virtual String ToString(bool ignoreOptional)
        {
            StringBuilder sb = new StringBuilder();
            GetCriteria(sb, this.Categories, "C");
            GetCriteria(sb, this.NotCategories, "NC");
            GetCriteria(sb, this.Texts, "T");
            if (IsWildcard)
            {
                GetCriteria(sb, "WC");
            }
            if (this.CareAboutWhiteSpaceBefore)
            {
                GetCriteria(sb, "WSB");
            }
            if (this.CareAboutWhiteSpaceAfter)
            {
                GetCriteria(sb, "WSA");
            }
            // Each flag is printed by itself, so WSBM can appear even when
            // CareAboutWhiteSpaceBefore is false. TL shows only that a length is set, not the
            // length itself.
            if (this.WhiteSpaceBeforeMustMatchThis)
            {
                GetCriteria(sb, "WSBM");
            }
            if (this.WhiteSpaceAfterMustMatchThis)
            {
                GetCriteria(sb, "WSAM");
            }
            if (TextMustBeThisLength > 0)
            {
                GetCriteria(sb, "TL");
            }
            if (this.MustContainBothCategoryAndText)
            {
                GetCriteria(sb, "CAT");
            }
            return ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
        }

        /// <summary>
        /// Joins each comparer's text with " | ". For example, with categoriesToKeep {"Noun"} and
        /// comparers for Noun and Verb, the result is "C: Noun | Irrelevant".
        /// </summary>
        public static String GetComparersAsString<T>(List<T> tokenComparers, bool ignoreOptional, HashSet<string> categoriesToKeep = null, string irrelevantCategoryString = TokenCategoryIrrelevant)
            where T : ITokenComparer
        {
            StringBuilder sb = new StringBuilder();
            if (tokenComparers != null && tokenComparers.Count > 0)
            {
                foreach (ITokenComparer c in tokenComparers)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" | ");
                    }
                    String value;
                    // Comparers with no Categories, or with no filter given, are always shown in
                    // full. A null or empty label falls back to the constant.
                    if (categoriesToKeep == null || c.Categories == null || c.Categories.Overlaps(categoriesToKeep))
                    {
                        value = c.ToString(ignoreOptional);
                    }
                    else
                    {
                        // for irrelevant we do not need to show the optional markers so ignore them
                        value = (String.IsNullOrEmpty(irrelevantCategoryString)) ? TokenCategoryIrrelevant : irrelevantCategoryString;
                    }
                    sb.Append(value);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// MemberwiseClone copies the flags and the comparison. The three sets are then copied so
        /// that changes to the clone do not reach this instance. Texts keeps its comparer, and the
        /// category copies use the default one.
        /// </summary>
        public virtual Object Clone()
        {
            TokenComparer newCopy = (TokenComparer) this.MemberwiseClone();
            if (this.Categories != null)
            {
                newCopy.Categories = new HashSet<string>(this.Categories);
            }
            if (this.Texts != null)
            {
                newCopy.Texts = new HashSet<string>(this.Texts, this.Texts.Comparer);
            }
            if (this.NotCategories != null)
            {
                newCopy.NotCategories = new HashSet<string>(this.NotCategories);
            }
            return newCopy;
        }
    }
}
