/*
 * Collects numbering components in order and keeps running tallies of keywords, formats and
 * numbers, so callers can read these counts without rescanning the list.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class NumberingComponents : List<NumberingComponent>
    {
        public Int32 KeywordCount { get; private set; }
        public Int32 FormatCount { get; private set; }
        public Int32 NumberCount { get; private set; }

        /// <summary>
        /// The tallies are kept only by this hiding Add, so calls made through a
        /// List&lt;NumberingComponent&gt; reference, and other list methods such as Remove, leave
        /// them unchanged.
        /// </summary>
        public new Boolean Add(NumberingComponent numberingComponent)
        {
            if (numberingComponent != null)
            {
                base.Add(numberingComponent);

                // Unknown and FormatInterior components are stored but counted in no tally: adding
                // a Keyword and then a FormatInterior gives Count 2, KeywordCount 1 and
                // FormatCount 0.
                switch (numberingComponent.Type)
                {
                    case NumberingComponent.ComponentType.Keyword: KeywordCount++; break;
                    case NumberingComponent.ComponentType.Format: FormatCount++; break;
                    case NumberingComponent.ComponentType.Number: NumberCount++; break;
                }

                return true;
            }

            // A null argument is ignored and reported as false instead of being thrown.
            return false;
        }
    }
}
