/*
 * Orders bookmark wrappers by ROI ascending, then by Start ascending; the wrapper only pairs a
 * Word bookmark with the two integers the comparer reads.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Manager
{
    public class BookmarkSortObject
    {
        public readonly Bookmark Bm;
        public readonly int ROI;
        public readonly int Start;

        public BookmarkSortObject(Bookmark bm, int roi, int start)
        {
            Bm = bm;
            ROI = roi;
            Start = start;
        }
    }

    public class BmComparer : IComparer<BookmarkSortObject>
    {
        /// <summary>
        /// Returns 0 only when both ROI and Start match. For example, ROI 1 with Start 50 sorts
        /// before ROI 2 with Start 10.
        /// </summary>
        public int Compare(BookmarkSortObject bm, BookmarkSortObject nextBm)
        {
            if (bm.ROI != nextBm.ROI)
                return bm.ROI < nextBm.ROI ? -1 : 1;

            if (bm.Start < nextBm.Start)
                return -1;

            if (bm.Start > nextBm.Start)
                return 1;

            return 0;
        }
    }
}
