/*
 * Closes WordRake on a document and resets its pane and ribbon state: it closes the rake,
 * collapses the selection, removes the wrapper's task pane, marks the window's WordRake operation
 * as off, and invalidates the three WordRake buttons. Any exception is traced and swallowed, so a
 * caller such as SwitchPanes continues and returns true even when a step failed.
 */
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using Application = Microsoft.Office.Interop.Word.Application;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    public class WordRakeHelpers
    {
        /// <summary>
        /// May be null; InvalidateRibbon then skips invalidation.
        /// </summary>
        IRibbonUI m_ribbon = null;
        WordRakeHelpers()
        {
        }

        public WordRakeHelpers(IRibbonUI ribbon)
        {
            this.m_ribbon = ribbon;
        }
        
        public void UndoWordRake(Document document)
        {
            try
            {
                DocumentWrapper wrapper = AddinContext.GetDocumentWrapper(document);
                //To hide or close the existing WordRake pane
                WordRakeManager.Current.CloseRake(document);
                Selection selection = document.ActiveWindow.Selection;
                IOfficeWindow officeWindow;
                // Type.Missing lets Word use its default collapse direction, so the selection
                // shrinks to an insertion point.
                object Unit = Type.Missing;
                selection.Collapse(ref Unit);
                wrapper.RemoveTaskPane();
                officeWindow = OfficeWindowManager.Current.GetOfficeWindow(document.ActiveWindow);
                if (officeWindow != null)
                {
                    // Clears the window's clicked state for the WordRake-off operation so the
                    // ribbon no longer shows it as active.
                    SetRibbonButtonClicked.SetControlClicked(false, DocumentOperation.WordRakeOffOperation, officeWindow);
                }
                InvalidateWordRakeButtons();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Public, so other code can refresh the three WordRake controls without undoing anything.
        /// </summary>
        public void InvalidateWordRakeButtons()
        {
            InvalidateRibbon("btnWordRake");
            InvalidateRibbon("btnWordRakeAccept");
            InvalidateRibbon("btnWordRakeReject");
        }

        private void InvalidateRibbon(string control)
        {
            if (m_ribbon != null)
            {
                this.m_ribbon.InvalidateControl(control);
            }
        }
    }
}
