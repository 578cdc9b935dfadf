/*
 * A set of keywords that stores each one only in the form returned by
 * NaturalWordHelper.RemovePluralAndPossessive. Contains and Remove accept either that form or the
 * word as given. Because these methods hide rather than override, calls made through a
 * HashSet<string> reference skip the reduction. The comparer is chosen by the creator.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceSingularizedKeywords : HashSet<string>
    {
        #region Constructors

        public ReferenceSingularizedKeywords(IEqualityComparer<string> comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Copies entries through the base constructor, so they are not reduced again.
        /// </summary>
        public ReferenceSingularizedKeywords(ReferenceSingularizedKeywords referenceSingularizedKeywords) : base(referenceSingularizedKeywords)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Empty input, or input that reduces to empty, returns false and adds nothing. A duplicate
        /// reduced form also returns false.
        /// </summary>
        public new bool Add(string keyword)
        {
            if (!string.IsNullOrEmpty(keyword))
            {
                string singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if (!string.IsNullOrEmpty(singularKeyword))
                {
                    return base.Add(singularKeyword);
                }
            }

            return false;
        }

        public new bool Contains(string keyword)
        {
            if (!string.IsNullOrEmpty(keyword))
            {
                // The raw form is tried first, so an entry stored unreduced, through the base
                // class or the copy constructor, can still be found.
                if (base.Contains(keyword))
                {
                    return true;
                }

                var singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if (!string.IsNullOrEmpty(singularKeyword))
                {
                    return base.Contains(singularKeyword);
                }
            }

            return false;
        }

        public new bool Remove(string keyword)
        {
            if (!string.IsNullOrEmpty(keyword))
            {
                if (base.Contains(keyword))
                {
                    return base.Remove(keyword);
                }

                var singularKeyword = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if ((!string.IsNullOrEmpty(singularKeyword)) && (base.Contains(singularKeyword)))
                {
                    return base.Remove(singularKeyword);
                }
            }

            return false;
        }

        #endregion
    }
}
