/*
 * Orders DocToolsCite items for sorting, first by read order index and then by range start.
 */
using System.Collections.Generic;
using Minerex.AbstractDocLibrary;
using Microsoft.Office.Interop.Word;

namespace Minerex.ClientFunctionality
{
    public class DocToolsCiteComparer : IComparer<DocToolsCite>
    {
        private Document doc;

		public DocToolsCiteComparer(Document document)
		{
			doc = document;
		}

	    /// <summary>
	    /// Returns -1 or 1 by readOrderIndex, and on a tie by start; for example, indices 2 and 2
	    /// with starts 10 and 40 give -1, while equal values in both give 0.
	    /// </summary>
	    public int Compare(DocToolsCite cite, DocToolsCite nextCite)
        {
			long citeOrderIndex = cite.readOrderIndex;
			long nextCiteOrderIndex = nextCite.readOrderIndex;

			long citeRangeStart = cite.start;
			long nextCiteRangeStart = nextCite.start;

			if (citeOrderIndex < nextCiteOrderIndex)
			{
				return -1;
			}

			if (citeOrderIndex > nextCiteOrderIndex)
			{
				return 1;
			}

			if (citeOrderIndex == nextCiteOrderIndex &&
			    citeRangeStart < nextCiteRangeStart)
			{
				return -1;
			}

			if (citeOrderIndex == nextCiteOrderIndex &&
			    citeRangeStart > nextCiteRangeStart)
			{
				return 1;
			}

			return 0;
        }
    }
}
