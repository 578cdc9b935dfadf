/*
 * Three-level lookup of keyword substitutes: keyword, then format, then a set of substitute
 * keywords. Add stores the keyword only in the form returned by
 * NaturalWordHelper.RemovePluralAndPossessive, and the inner ReferenceSingularizedKeywords stores
 * substitutes the same way. Get tries the keyword as given first and falls back to its reduced
 * form, so a query works with either form. HasSubstitute and IsSubstitute let a non-empty
 * specifiedKeyword replace the source keyword before calling Get.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceKeywordSubstitutes : Dictionary<string, KeywordSubstitutesByFormat>
    {
        #region Constructors

        public ReferenceKeywordSubstitutes(IEqualityComparer<string> comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Copies by replaying every keyword, format and substitute through Add. The copy therefore
        /// uses the comparer given here, and its inner collections are rebuilt rather than shared.
        /// </summary>
        public ReferenceKeywordSubstitutes(ReferenceKeywordSubstitutes referenceKeywordSubstitutes, IEqualityComparer<string> comparer) : base(comparer)
        {
            if (referenceKeywordSubstitutes != null)
            {
                foreach (var keyword in referenceKeywordSubstitutes)
                {
                    foreach (var format in keyword.Value)
                    {
                        foreach (string keywordSubstitute in format.Value)
                        {
                            Add(keyword.Key, format.Key, keywordSubstitute);
                        }
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every argument must be non-empty and the keyword must reduce to a non-empty form;
        /// otherwise false is returned and nothing is created. When both hold, the result is the
        /// inner format map's Add result.
        /// </summary>
        public bool Add(string keyword, string format, string keywordSubstitute)
        {
            if ((!string.IsNullOrEmpty(keyword)) && (!string.IsNullOrEmpty(format)) && (!string.IsNullOrEmpty(keywordSubstitute)))
            {
                string singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if (!string.IsNullOrEmpty(singularKeyword))
                {
                    KeywordSubstitutesByFormat substitutesByFormat;
                    if (!TryGetValue(singularKeyword, out substitutesByFormat))
                    {
                        // Format keys under every keyword compare without regard to case, whatever
                        // comparer the outer dictionary uses.
                        substitutesByFormat = new KeywordSubstitutesByFormat(StringComparer.OrdinalIgnoreCase);
                        Add(singularKeyword, substitutesByFormat);
                    }

                    return substitutesByFormat.Add(format, keywordSubstitute);
                }
            }

            return false;
        }

        public KeywordSubstitutesByFormat Get(string keyword)
        {
            string singularKeyword = keyword;
            if (!string.IsNullOrEmpty(singularKeyword))
            {
                KeywordSubstitutesByFormat substitutesByFormat;
                if (TryGetValue(singularKeyword, out substitutesByFormat))
                {
                    return substitutesByFormat;
                }

                // This is reached only when the raw key misses; the reduced form is tried second
                // so that an exact stored match wins.
                string singularKeyword2 = NaturalWordHelper.RemovePluralAndPossessive(singularKeyword);
                if ((!string.IsNullOrEmpty(singularKeyword2)) && (TryGetValue(singularKeyword2, out substitutesByFormat)))
                {
                    return substitutesByFormat;
                }
            }

            return null;
        }

        /// <summary>
        /// Example: HasSubstitute("a", "b", "f") looks up "b", not "a". An empty format returns
        /// false without any lookup.
        /// </summary>
        public bool HasSubstitute(string keyword, string specifiedKeyword, string format)
        {
            string singularKeyword = keyword;
            if (!string.IsNullOrEmpty(specifiedKeyword))
            {
                singularKeyword = specifiedKeyword;
            }

            if (!string.IsNullOrEmpty(format))
            {
                KeywordSubstitutesByFormat substitutesByFormat = Get(singularKeyword);
                if (substitutesByFormat != null)
                {
                    return (substitutesByFormat.HasSubstitute(format));
                }
            }

            return false;
        }

        public bool IsSubstitute(string sourceKeyword, string specifiedKeyword, string format, string targetKeyword)
        {
            string singularKeyword = sourceKeyword;
            if (!string.IsNullOrEmpty(specifiedKeyword))
            {
                singularKeyword = specifiedKeyword;
            }

            // Only the keyword is checked here. The format and target are left to
            // KeywordSubstitutesByFormat.IsSubstitute, which returns false for an empty format or
            // target.
            if (!string.IsNullOrEmpty(singularKeyword))
            {
                KeywordSubstitutesByFormat substitutesByFormat = Get(singularKeyword);
                if (substitutesByFormat != null)
                {
                    return (substitutesByFormat.IsSubstitute(format, targetKeyword));
                }
            }

            return false;
        }

        #endregion
    }
}
