using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    /// <summary>
    /// GroupedTypeComparer is a composite comparer consisting of a <see cref="TokenComparerPlus"/> and a set of
    /// <b>separator</b> <see cref="ITokenComparerPlus"/>s. The set of separators is used to get the equality results
    /// between more than one instance of the type, using the other base <see cref="TokenComparerPlus"/>
    /// </summary>
    public class GroupedTypeComparer : CustomComparerBase
    {
        /// <summary>
        /// Separators are only tried for a token the type comparer does not fully match, so a token
        /// that matches both counts as the type.
        /// </summary>
        private List<ITokenComparerPlus> _separatorComparers;
        private TokenComparerPlus _typeComparer;

        /// <summary>
        /// Constructs an instance of the class with passed values for member variables
        /// </summary>
        /// <param name="typeComparer"></param>
        /// <param name="separatorComparers"></param>
        /// <param name="optional"></param>
        public GroupedTypeComparer(TokenComparerPlus typeComparer, List<ITokenComparerPlus> separatorComparers, bool optional)
            : base(typeComparer.Categories, true)
        {
            // The type comparer is used without a null check in EqualsPlus, so it must not be null
            // even though ToString and Clone allow it.
            _typeComparer = typeComparer;
            _separatorComparers = separatorComparers;
            Optional = optional;
        }

        /// <summary>
        /// Returns a string representation of the object's criteria
        /// </summary>
        /// <param name="ignoreOptional"></param>
        /// <returns></returns>
        public override string ToString(bool ignoreOptional)
        {
            // base.ToString(true) always drops the optional marker here, so it is applied once at
            // the end of this method.
            var builder = new StringBuilder(base.ToString(true));

            if (_typeComparer != null)
            {
                TokenComparer.GetCriteria(builder, _typeComparer.ToString(true));
            }

            // Each separator is written after a space, so with no separators the text ends with
            // the type criteria.
            foreach (ITokenComparerPlus separatorComparer in _separatorComparers)
            {
                builder.Append(" ");
                TokenComparer.GetCriteria(builder, separatorComparer.ToString(true));
            }

            return ApplyOptionalFormattingIfRequired(builder, ignoreOptional);
        }

        /// <summary>
        /// Clones this instance and returns the clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The clone gets its own copies of the type and separator comparers, so matching on
            // the clone does not change the state of this instance's children.
            var clone = (GroupedTypeComparer)base.Clone();
            if (_typeComparer != null)
            {
                clone._typeComparer = (TokenComparerPlus)_typeComparer.Clone();
            }

            clone._separatorComparers = TokenComparerPlus.CloneComparers(_separatorComparers);

            return clone;
        }

        /// <summary>
        /// Gets the equality result between the criteria against a specified token
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            var result = CompareResult.NoMatch;

            if (token == null)
            {
                return result;
            }

            // Only a full match of the type counts as the type; a partial type match falls through
            // to the separators.
            if (_typeComparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
            {
                result = OnTypeMatch(searchContext, token, CompareResult.FullMatch | CompareResult.PartialMatch);
                // The first test is already covered by the second, since any value holding
                // FullMatch passes it; both lead to ResetLastFullMatch.
                if (result == (CompareResult.FullMatch | CompareResult.PartialMatch) || (result & CompareResult.FullMatch) != 0)
                {
                    ResetLastFullMatch(searchContext);
                }
            }
            else if (CheckSeparators(searchContext, token))
            {
                // A separator is never a full match by default, so the group cannot end on a
                // separator unless a derived class changes the result.
                result = OnSeparatorMatch(searchContext, token, CompareResult.PartialMatch);
            }
            else
            {
                result = OnNoMatch(searchContext, token);
            }

            // Only a non-zero result is stacked, so the results count grows by one per matched
            // type or separator token.
            PushResultIfMatch(searchContext, result);
            return result;
        }

        private bool CheckSeparators(SearchContext searchContext, ISequentialTokenPlus token)
        {
            bool separatorMatched = false;

            // The first separator that fully matches wins; later separators are not evaluated for
            // this token.
            foreach (var comparer in _separatorComparers)
            {
                if (comparer.EqualsPlus(searchContext, token) == CompareResult.FullMatch)
                {
                    separatorMatched = true;
                    break;
                }
            }

            return separatorMatched;
        }

        /// <summary>
        /// Makes further adjustments to the compare results for an input token which matched the main composite type.
        /// Derived classes may override this method to customize this behaviour.
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected virtual CompareResult OnTypeMatch(SearchContext searchContext, ISequentialTokenPlus token, CompareResult result)
        {
            return result;
        }

        /// <summary>
        /// Makes further adjustments to the compare results for an input token which matched a separator within the
        /// composite type.
        /// Derived classes may override this method to customize this behaviour.
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected virtual CompareResult OnSeparatorMatch(SearchContext searchContext, ISequentialTokenPlus token, CompareResult result)
        {
            return result;
        }

        /// <summary>
        /// Makes further adjustments to the compare results for an input token which was not part of the composite
        /// type or its separators.
        /// Derived classes may override this method to customize this behaviour.
        /// </summary>
        /// <param name="searchContext"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        protected virtual CompareResult OnNoMatch(SearchContext searchContext, ISequentialTokenPlus token)
        {
            // NoMatch here ends the grouped sequence at the first token that is neither the type
            // nor a separator.
            return CompareResult.NoMatch;
        }
    }
}
