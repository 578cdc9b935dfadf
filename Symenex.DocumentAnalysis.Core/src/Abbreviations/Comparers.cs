/*
 * Supplies a comparer that sorts abbreviation definitions so that CollidingAbbreviationDefinition
 * objects come after all other definitions.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    internal static class Comparers
    {
        internal const Int32 xLessThanY = -1;
        internal const Int32 xEqualToY = 0;
        internal const Int32 xGreaterThanY = 1;



        internal class CollidingDefinitionComparer<TSubject> : IComparer<TSubject> where TSubject : IAbbreviationDefinition
        {
            public Int32 Compare(TSubject x, TSubject y)
            {
                // Only the kind of each definition is checked. If x is colliding and y is not, the
                // result is 1, so x goes after y. Two colliding definitions, or two that are not,
                // compare as 0.
                if (x is CollidingAbbreviationDefinition && !(y is CollidingAbbreviationDefinition))
                {
                    return xGreaterThanY;
                }
                else if (!(x is CollidingAbbreviationDefinition) && y is CollidingAbbreviationDefinition)
                {
                    return xLessThanY;
                }
                else
                {
                    return xEqualToY;
                }
            }
        }
    }
}
