/*
 * Base for abbreviation tables: subclasses supply the rows, and the public method strips header
 * rows out of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public abstract class LoaTable<TRow> where TRow : ILoaRow
    {
        #region Abstract functions

        protected abstract IEnumerable<TRow> GetLoaRows();

        #endregion

        #region Public functions

        public IEnumerable<TRow> GetAbbreviationRows()
        {
            List<TRow> loaRows = GetLoaRows()?.ToList();
            if (loaRows == null)
            {
                return null;
            }
            
            // A row is a header if it is flagged, or if it is at index 0 with keywords. If every
            // row is flagged, the flag is ignored, so three flagged rows with keywords on row 0
            // yield rows 1 and 2.
            Predicate<ILoaRow> isHeader = x => x.HasHeaderRowProperty ||
                                               (x.Index == 0 && x.HasHeaderRowKeywords);
            if (loaRows.All(x => x.HasHeaderRowProperty))
            {
                isHeader = x => x.HasHeaderRowKeywords && x.Index == 0;
            }
            return loaRows.Where(x => !isHeader(x));
        }

        #endregion
    }
}
