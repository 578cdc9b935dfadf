/*
 * Matches the running name of an In re case as a run of word, hyphen, period, comma and ampersand
 * tokens. The base receives the categories Capitalized, Uppercase and WholeNumber with a true
 * flag. NotCategories lists reporter and table-of-contents categories, and CustomComparerBase
 * decides how both sets are used. EqualsPlus tests each token against the word group first, then
 * against the separators, and records any match through PushResultIfMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal class InReNameOfTheCase : CustomComparerBase
    {
        internal InReNameOfTheCase(bool optional)
            : base(new HashSet<string> { "Capitalized", "Uppercase", "WholeNumber" }, true)
        {
            Optional = optional;
            NotCategories = new HashSet<string>
                                {
                                    "UsCitationReporter",
                                    "Toc",
                                    "TocTyped"
                                };
        }

        #region Members

        private static readonly TokenComparerPlus SeparatorTextComparer =
            new TokenComparerPlus(StringComparison.OrdinalIgnoreCase,
                new HashSet<string> { ",", "&" });

        private static readonly TokenComparerPlus PunctuationTextComparer =
            new TokenComparerPlus(StringComparison.OrdinalIgnoreCase,
                new HashSet<string> { "." });

        private static readonly TokenComparerPlus WordComparer =
            new TokenComparerPlus(false, "Word", false, false);

        /// <summary>
        /// Built from the characters in Characters.Hyphens.
        /// </summary>
        private static readonly TokenComparerPlus HyphenComparer =
            new TokenComparerPlus(true, false, false, false, Characters.Hyphens.ToArray());

        /// <summary>
        /// A token passes if any one of the word, hyphen or period comparers matches it.
        /// </summary>
        private static readonly TokenComparerPlus WordsComparer =
            new AnySingleTokenComparer(new List<ITokenComparerPlus>
                                           {
                                               WordComparer,
                                               HyphenComparer,
                                               PunctuationTextComparer
                                           });


        /// <summary>
        /// Returns FullMatch|PartialMatch for a word, hyphen or period, and PartialMatch alone for
        /// ',' or '&amp;'. For any other token it returns what SeparatorTextComparer gave.
        /// </summary>
        public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
        {
            CompareResult res = WordsComparer.EqualsPlus(searchContext, token);

            // Word, hyphen and period tokens keep FullMatch so the run can end on them, and add
            // PartialMatch so the run goes on.
            if (res == CompareResult.FullMatch) res |= CompareResult.PartialMatch;
            else
            {
                // A comma or ampersand only links parts of the name, so a hit becomes
                // PartialMatch without FullMatch and the run cannot end on a separator.
                res = SeparatorTextComparer.EqualsPlus(searchContext, token);

                if (res == CompareResult.FullMatch)
                    res = CompareResult.PartialMatch;
            }

            PushResultIfMatch(searchContext, res);
            
            return res;
        }
        #endregion
    }
}
