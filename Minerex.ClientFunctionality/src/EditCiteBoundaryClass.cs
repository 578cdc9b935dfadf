/*
 * Lets the boundary of one cite be changed against a wider window of document text. IncreaseRange
 * widens the window around the cite, and Text, citeStart and citeEnd give the window's text and
 * where the cite sits in it. Commit finds the new cite text inside the window, runs the boundary
 * edit through EditCiteBoundaryAction, and reports the first bookmark found on the new span. For
 * the edit, the cite is taken out of the shared CheckCiteFormat cite list, and it is put back only
 * if the edit throws.
 */
using System;
using System.Collections.Generic;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Microsoft.Office.Interop.Word;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
    public class EditCiteBoundaryClass : IDisposable
    {
        /// <summary>
        /// Shared cite-checking state: Commit edits its Cites list, uses ODoc to read the edited
        /// span again, and sets SelectedCitation.
        /// </summary>
        private CheckCiteFormat ccf;
        private Range textRange;
        private Range citeRange;
        /// <summary>
        /// Running totals of characters added on each side of the cite; each IncreaseRange call
        /// adds to them instead of replacing them.
        /// </summary>
        private int leftOffset, rightOffset;
        public DocToolsCite cite;
        public string Commit(string newText, Object progressScreen = null)
        {
            // Takes the first occurrence of the new text in the window, so an earlier identical
            // span wins. Example: window "see Smith v Jones, at 4" and newText "Smith v Jones"
            // give 4, so the cite covers window start +4 to +17.
            int citePositionInText = Text.IndexOf(newText);
            this.citeRange.Start = textRange.Start + citePositionInText;
            this.citeRange.End = this.citeRange.Start + newText.Length;
            // Boxed copies of the new bounds are needed because the document Range call below
            // takes its arguments by ref, and they let the same span be read again after the edit.
            object start = this.citeRange.Start;
            object end = this.citeRange.End;
            // removing the cite from list so that, we donot end up pairing with the same cite internal mark
            int citeIndex = this.ccf.Cites.IndexOf(this.cite);
            if (citeIndex >= 0)
                this.ccf.Cites.RemoveAt(citeIndex);
            EditCiteBoundaryAction editCiteBoundaryAction = new EditCiteBoundaryAction();

            try
            {
                editCiteBoundaryAction.EditCiteBoundary(this.ccf, citeRange, (dynamic)progressScreen, this.ccf.GetParentListForCite(cite, citeRange));
            }
            catch
            {
                // On failure the cite goes back at its old index, clamped to the list's current
                // count, and the original exception is rethrown.
                if (citeIndex >= 0)
                    this.ccf.Cites.Insert(Math.Min(citeIndex, this.ccf.Cites.Count), this.cite);
                throw;
            }
            Range changedCitationRange                    = this.ccf.ODoc.Range(ref start, ref end);
            string bookmarkName                           = string.Empty;
            // Only the first bookmark in the edited span is used; if the span has none, the name
            // stays empty.
            foreach (Bookmark bookmark in changedCitationRange.Bookmarks)
            {
                bookmarkName = bookmark.Name;
                break;
            }
            // The selection moves to the cite whose name equals that bookmark's name, and the same
            // name is returned to the caller.
            ccf.SelectedCitation = ccf.Cites.Find(citation => citation.name.Equals(bookmarkName));              
           
            return bookmarkName;

}
        /// <summary>
        /// Increase the Business Logic Range which adapter uses to work
        /// </summary>
        /// <param name="increaseLeft">Increase on the left of the cite</param>
        /// <param name="increaseRight">Increase on the right of the cite</param>
        public void IncreaseRange(int increaseLeft, int increaseRight)
        {
            leftOffset += increaseLeft;
            rightOffset += increaseRight;
            this.setRange();
            
        }
        private void setRange()
        {
            textRange.Start = textRange.Start - leftOffset;
            textRange.End = citeRange.End + rightOffset;
        }
        public string Text
        {
            get
            {
                return this.textRange.Text;
            }
            protected set
            {

            }
        }
     
        public int citeStart
        {
            get
            {
                // Found by an ordinal search of the cite text inside the window rather than worked
                // out from range starts; the result is -1 when the text does not occur.
                return this.Text.IndexOf(citeRange.Text, StringComparison.Ordinal);
            }
            protected set
            {

            }
        }     

        public int citeEnd
        {
            get
            {
                // Start plus the cite text length, giving the index just past the cite within
                // Text.
                return citeStart + citeRange.Text.Length;
            }
            protected set
            {
            

            }
        }
        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Only drops the CheckCiteFormat reference and leaves the Word ranges alone; disposedValue
        /// makes any later call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ccf = null;
                  
                }

                disposedValue = true;
            }
        }

        
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
