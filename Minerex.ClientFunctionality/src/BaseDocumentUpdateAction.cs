/*
 * Holds a CheckCiteFormat, its Word document and a helper built over that same document, for use
 * by derived update actions. It also offers a way to put tag-free text into a bookmark while
 * keeping the bookmark's name.
 */
using System;
using System.Linq;

namespace Minerex.ClientFunctionality
{
    public class BaseDocumentUpdateAction
    {
        #region Private and Protected Variables

        protected CheckCiteFormat _ccf;
        protected Microsoft.Office.Interop.Word.Document oDoc;
        protected CheckCiteFormatHelpers ccfHelperMethods;

        #endregion

        #region Constructors

        public BaseDocumentUpdateAction(CheckCiteFormat ccf)
        {
            _ccf = ccf;
            oDoc = ccf.ODoc;
            ccfHelperMethods = new CheckCiteFormatHelpers(this.oDoc);
        }

        #endregion
        // this method is used to remove the formatting of the Text Fragment
        protected void ReplaceBookmarkText(Microsoft.Office.Interop.Word.Bookmark bm, string text)
        {
            Microsoft.Office.Interop.Word.Range r = bm.Range;
            string n = bm.Name;

            // Strip markup tags from the text
            text = System.Text.RegularExpressions.Regex.Replace(text, "<.*?>", "");
            // Writing only on a change leaves the range alone when tags were the only difference,
            // e.g. "<i>Roe</i>" strips to "Roe".
            if (r.Text != text)
                r.Text = text;
            // Setting Range.Text deletes the bookmark, so it is re-added under its saved name over
            // r.
            object bookmarkRange = r;
            oDoc.Bookmarks.Add(n, ref bookmarkRange);
        }
    }
}
