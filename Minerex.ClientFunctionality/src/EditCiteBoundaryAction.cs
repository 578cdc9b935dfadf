/*
 * Moves one existing citation bookmark to new bounds and then re-analyzes that range. Checks run
 * in order: document, selection length, then exactly one recognized mark. The old mark is removed
 * before a bookmark with the same name is added over range, and the selection is collapsed before
 * FocusedAnalyzeAction runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.ExceptionHandler;

namespace Minerex.ClientFunctionality
{
    public class EditCiteBoundaryAction
    {

        #region Public Methods
        public void EditCiteBoundary(CheckCiteFormat ccf, Range range, dynamic progressScreen = null, List<string> parentList = null)
        {
            if (ccf.ODoc == null)
                throw new ArgumentNullException("Document");
            // Length is tested on the current selection, not on range, so a one-character
            // selection fails even if range is longer.
            if (ccf.ODoc.Application.Selection.Range.Text == null || ccf.ODoc.Application.Selection.Range.Text.Length < 2)
                throw new CheckCiteFormatException("Selection too short to contain a valid citation.");
            List<string> marks = WordHelpers.GetDocToolsMarksInRange(ccf.ODoc, range);
            if (marks.Count == 0)
                throw new CheckCiteFormatException("Selection contains no recognized citation.");
            if (marks.Count > 1)
                throw new CheckCiteFormatException("Selection contains multiple recognized citations.");
            // Deleting first frees the name, so the cite keeps its name but takes range as its new
            // bounds.
            WordHelpers.DeleteMarkIfExists(ccf.ODoc, marks[0]);
            object bookmarkRange = range;
            ccf.ODoc.Bookmarks.Add(marks[0], ref bookmarkRange);

            // If cancelled here, the moved bookmark stays in place but is not re-analyzed.
            if (progressScreen != null && progressScreen.CancelToken.IsCancellationRequested)
                return;
            Selection selection = ccf.ODoc.Application.Selection;
            object collapseDirection = WdCollapseDirection.wdCollapseEnd;
            selection.Collapse(ref collapseDirection);
            FocusedAnalyzeAction analyzeAction = new FocusedAnalyzeAction(ccf);
            analyzeAction.FocusedAnalyze(range, false, progressScreen, true, parentList);
        }

        #endregion

    }
}
