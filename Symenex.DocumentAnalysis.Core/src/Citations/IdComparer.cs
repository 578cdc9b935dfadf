/*
 * Matches one "Id" or "Id." token by wrapping four text comparers in an AnySingleTokenComparer.
 * The optional flag goes both to the base and to Optional.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal class IdComparer : AnySingleTokenComparer
    {
        internal IdComparer(bool optional)
            : base(new List<ITokenComparerPlus>
                       {
                           IdItalicComparer,
                           IdUnderlineComparer,
                           IdDotItalicComparer,
                           IdDotUnderlineComparer
                       }, optional)
        {
            Optional = optional;
        }

        #region Members

        /// <summary>
        /// Each comparer is built from text and optional=false only, so style and underline keep
        /// their None and Undefined defaults and a case-insensitive text test alone decides. The
        /// pairs differ only in the trailing period.
        /// </summary>
        private static readonly TokenComparerPlus IdItalicComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Id", false);
        private static readonly TokenComparerPlus IdUnderlineComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Id", false);
        private static readonly TokenComparerPlus IdDotItalicComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Id.", false);
        private static readonly TokenComparerPlus IdDotUnderlineComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Id.", false);

        #endregion
    }

}
