/*
 * Groups keyword substitutes by format. Each format key owns a set of substitute strings, and that
 * set is created the first time a substitute is added for its format. Format keys compare with the
 * comparer given to the constructor, while each inner set is always built with OrdinalIgnoreCase.
 * Get returns null instead of throwing, and HasSubstitute and IsSubstitute both build on Get.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class KeywordSubstitutesByFormat : Dictionary<string, ReferenceSingularizedKeywords>
    {
        #region Constructors

        public KeywordSubstitutesByFormat(IEqualityComparer<string> comparer) : base(comparer)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Empty format or substitute returns false. Otherwise the result is the inner set's Add
        /// result, so adding the same substitute twice under one format returns true and then
        /// false.
        /// </summary>
        public bool Add(string format, string keywordSubstitute)
        {
            if ((!string.IsNullOrEmpty(format)) && (!string.IsNullOrEmpty(keywordSubstitute)))
            {
                ReferenceSingularizedKeywords keywordSubstitutes;
                if (!TryGetValue(format, out keywordSubstitutes))
                {
                    keywordSubstitutes = new ReferenceSingularizedKeywords(StringComparer.OrdinalIgnoreCase);
                    // This resolves to the inherited Dictionary.Add because the value is a set,
                    // not a string.
                    Add(format, keywordSubstitutes);
                }

                return keywordSubstitutes.Add(keywordSubstitute);
            }

            return false;
        }

        public ReferenceSingularizedKeywords Get(string format)
        {
            ReferenceSingularizedKeywords keywordSubstitutes;
            if ((!string.IsNullOrEmpty(format)) && (TryGetValue(format, out keywordSubstitutes)))
            {
                return keywordSubstitutes;
            }

            return null;
        }

        public bool HasSubstitute(string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                ReferenceSingularizedKeywords keywordSubstitutes = Get(format);
                if (keywordSubstitutes != null)
                {
                    return (keywordSubstitutes.Count > 0);
                }
            }

            return false;
        }

        public bool IsSubstitute(string format, string targetKeyword)
        {
            ReferenceSingularizedKeywords keywordSubstitutes = Get(format);
            return ((keywordSubstitutes != null) && keywordSubstitutes.Contains(targetKeyword));
        }

        #endregion
    }
}
