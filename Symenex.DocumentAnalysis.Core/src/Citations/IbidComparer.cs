/*
 * Matches one "Ibid" or "Ibid." token by wrapping four text comparers in an
 * AnySingleTokenComparer. The optional flag goes both to the base and to Optional.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal class IbidComparer : AnySingleTokenComparer
    {
        internal IbidComparer(bool optional)
            : base(new List<ITokenComparerPlus>
                       {
                           IbidItalicComparer,
                           IbidUnderlineComparer,
                           IbidDotItalicComparer,
                           IbidDotUnderlineComparer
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
        private static readonly TokenComparerPlus IbidItalicComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Ibid", false);
        private static readonly TokenComparerPlus IbidUnderlineComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Ibid", false);
        private static readonly TokenComparerPlus IbidDotItalicComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Ibid.", false);
        private static readonly TokenComparerPlus IbidDotUnderlineComparer = new TokenCompererPlusTextStyleEffectAndUnderline("Ibid.", false);

        #endregion
    }

}
