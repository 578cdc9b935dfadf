/*
 * Handles Word's file commands (save, save as, send as attachment, close) by first clearing add-in
 * state in the active window and then telling Word whether to go on through the ref cancel flag.
 * The save paths call undoRake, which asks whether to reject Rake suggestions when any exist. Send
 * as attachment also runs undoMarkup, and it cancels the command when the user picks Cancel. Track
 * changes is switched off around these edits and then restored. OnFileSaveOrSaveAs drives Word's
 * own Save As dialog or a plain save, and reports what happened through two ref flags. Windows are
 * looked up through the shared OfficeWindowManager.Current instance.
 */
using System;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Logger;
using Office = Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using Telbeno.Zalsatia.WordRake;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class OnFileActions
    {
        /// <summary>
        /// Used to invalidate controls so that Word asks the add-in for their state again.
        /// </summary>
        IRibbonUI m_ribbon;

        private OfficeWindowManager Manager { get; set; }
        private Microsoft.Office.Interop.Word.Application _application;

        private OnFileActions()
        {
        }

        public OnFileActions(IRibbonUI ribbon, Office.Application Application)
        {
            m_ribbon = ribbon;
            Manager = OfficeWindowManager.Current;
            _application = Application;
        }

        /// <summary>
        /// The result of undoRake is not checked here, so a Cancel in the Rake prompt still lets
        /// the built-in save run. If an exception is thrown, cancel keeps the value it came in
        /// with.
        /// </summary>
        public void OnFileSaveAction(IRibbonControl ctrl, ref bool cancel)
        {
            try
            {
                this.undoRake(ctrl);
                cancel = false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Works the same way as OnFileSaveAction, but for Save As.
        /// </summary>
        public void OnFileSaveAs(IRibbonControl ctrl, ref bool cancel)
        {
            try
            {
                this.undoRake(ctrl);
                cancel = false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The markup undo runs before the Rake prompt. Only a Cancel in that prompt (undoRake
        /// returns true) stops Word from sending.
        /// </summary>
        public void OnFileSendAsAttachment(IRibbonControl ctrl, ref bool cancel)
        {

            this.undoMarkup(ctrl);
            bool RakeCancel = this.undoRake(ctrl);

            if (RakeCancel)
            {
                cancel = true;
                return;
            }
            else
            {
                cancel = false;
            }           
        }

        public void OnFileClose(IRibbonControl ctrl, ref bool cancel)
        {
            try
            {
                // Returns null when no window is tracked for this context. In that case only the
                // ribbon is refreshed.
                IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);

                if (window != null)
                {
                    window.HideCustomTaskPane();
                }

                m_ribbon.Invalidate();

                cancel = false;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// A document never saved to disk has no path, so its Name equals its FullName. For
        /// example, "Document1" matches itself, while a saved "b.docx" differs from its full path.
        /// Show returns -1 when the user confirms the dialog.
        /// </summary>
        public void OnFileSaveOrSaveAs(IRibbonControl ctrl, bool saveAs, ref bool FirstTimeSaveOrSaveAs, ref bool SaveAsOnSaveWithChange)
        {
            try
            {
                object context = ctrl.Context;

                // Falls back to the control context's Application when the constructor was given
                // null.
                if (_application == null)
                {
                    _application = ctrl.Context.Application;
                }

                Office.Document activeDocument = _application.ActiveDocument;

                if (activeDocument.Name == activeDocument.FullName)
                {
                    Office.Dialog dialog = _application.Dialogs[Office.WdWordDialog.wdDialogFileSaveAs];
                    object missing = Type.Missing;
                    if (dialog.Show(ref missing) == -1)
                    {
                        FirstTimeSaveOrSaveAs = true;
                    }
                }
                else if (saveAs)
                {
                    // The path is kept from before the dialog. Saving again under the same path
                    // leaves SaveAsOnSaveWithChange unchanged.
                    string oldFullName = activeDocument.FullName;
                    Office.Dialog dialog = _application.Dialogs[Office.WdWordDialog.wdDialogFileSaveAs];
                    object missing = Type.Missing;
                    if (dialog.Show(ref missing) == -1)
                    {
                        if (oldFullName != activeDocument.FullName)
                        {
                            //Word intiates a save after SaveAs.  This flag allows the CG Monitor to handle save event accordingly.
                            SaveAsOnSaveWithChange = true;
                        }
                    }

                }
                else
                {
                    // Neither the first save nor an explicit Save As, so the document is saved in
                    // place with no dialog.
                    activeDocument.Save();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Turns off track changes, undoes the background analysis, clears the background-clicked
        /// state, refreshes btnAnalyze, and then restores the user's track changes setting.
        /// </summary>
        private void undoMarkup(IRibbonControl ctrl)
        {

            object context = new object();
            if (ctrl != null)
            {
                context = ctrl.Context;
            }
            IOfficeWindow officeWindow = Manager.HaveOfficeWindow(context);

            if (officeWindow != null)
            {
                bool state = officeWindow.Document.TrackRevisions;
                officeWindow.Document.TrackRevisions = false;

                AnalyzeAction.ExecuteUndoBackground(officeWindow);

                officeWindow.IsBackgroundClicked = false;

                InvalidateRibbon("btnAnalyze");
                officeWindow.Document.TrackRevisions = state;
            }

        }

        /// <summary>
        /// Offers to reject all WordRake suggestions. Returns true if the user cancels, otherwise false.
        /// </summary>
        /// <param name="ctrl"></param>
        private bool undoRake(IRibbonControl ctrl)
        {
            object context = new object();
            if (ctrl != null)
            {
                context = ctrl.Context;
            }
            IOfficeWindow officeWindow = Manager.HaveOfficeWindow(context);

            if (officeWindow != null)
            {
                // Word records UserName as the author of revisions. An empty name or "WordRake" is
                // replaced with the Windows login name, and the initials become its first two
                // letters in upper case, for example "abc" becomes "AB".
                if (string.IsNullOrEmpty(_application.UserName) || _application.UserName == "WordRake")
                {
                    _application.UserName = Environment.UserName;
                    _application.UserInitials = Environment.UserName.Substring(0, 2).ToUpperInvariant();
                }
                // The saved setting is written back on every path out of this block.
                bool state = officeWindow.Document.TrackRevisions;
                officeWindow.Document.TrackRevisions = false;

                // The prompt appears only when the navigation model holds at least one match.
                // Otherwise the code falls through to restore track changes and return false.
                if (WRManager.Current.NavigationModel != null && WRManager.Current.NavigationModel.WRMatches.Count > 0)
                {
                    DialogResult result = MessageBox.Show(string.Format("Do you want to remove the Rake suggestions?"), "Microsoft Word", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                    if (result == DialogResult.Yes)
                    {
                        // On Yes, all suggestions are rejected while tracking is off, the
                        // WordRake-clicked state is cleared, and the Rake buttons are refreshed.
                        // Returning false lets the file action go ahead.
                        WRManager.Current.RejectAll(officeWindow.Document);
                        officeWindow.Document.TrackRevisions = state;
                        officeWindow.IsWordRakeClicked = false;
                        Telbeno.Zalsatia.Ribbon.Helpers.WordRakeHelpers _wordRakeHelper = new Helpers.WordRakeHelpers(m_ribbon);
                        _wordRakeHelper.InvalidateWordRakeButtons();
                        return false;
                    }
                    else if(result == DialogResult.No)
                    {
                        officeWindow.Document.TrackRevisions = state;
                        return false;
                    }
                    else if(result == DialogResult.Cancel)
                    {
                        officeWindow.Document.TrackRevisions = state;
                        return true;
                    }

                }
                // Reached when there are no Rake matches to offer.
                officeWindow.Document.TrackRevisions = state;

                return false;
            }
            return false;

        }

        /// <summary>
        /// Invalidates the ribbon
        /// </summary>
        private void InvalidateRibbon(string control)
        {
            // With no ribbon there is nothing to refresh, so the call does nothing.
            if (m_ribbon != null)
            {
                m_ribbon.InvalidateControl(control);
            }
        }

    }
}
