/*
 * Applies or reverts a suggested correction for one cite bookmark in a Word document.
 * UseSuggestion stores the cite's previous text in a document variable named after the bookmark,
 * applies the suggestion, and then either reprocesses all document cites or patches just this
 * cite. UndoSuggestion reads that saved text back, reloads the cite from its kernel_data XML,
 * recomputes merged and related cites, and locates the refreshed cite by matching its text. Both
 * public methods turn off VBAMacros tracking and the selection handler while they work and turn
 * them back on at the end.
 */
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Office = Microsoft.Office.Interop.Word.Application;
using Word = Microsoft.Office.Interop.Word;

namespace Minerex.ClientFunctionality
{
    public partial class UseSuggestionAction : BaseDocumentUpdateAction
    {
        public UseSuggestionAction(CheckCiteFormat ccf) : base(ccf) { }

        public void UseSuggestion(DocToolsCite cite, string suggestion, bool SuggestRequiresRefresh, bool useCurrent = false, bool fireCiteUpdateEvent = true)
        {
            VBAMacros.TrackingOn = false;
            VBAMacros.DisableSelectionHandler();

            // The previous value is fetched before the suggestion is applied but stored only
            // afterwards, under the bookmark name, where UndoSuggestion later reads it.
            string originalText = GetPreviousCiteForVariable(cite.name);

            // The three-argument overload applies the suggestion text to the cite.
            UseSuggestion(cite, suggestion, fireCiteUpdateEvent);

            ManageCite(cite, useCurrent);

            AddOriginalTextToWordVariable(cite.name, originalText);

            // When a refresh is required, RefreshDocumentCites reprocesses the cites with this one
            // passed in. Otherwise only this cite is rewritten, through an abstract doc built on
            // the active document, and the cite list is then updated.
            if (SuggestRequiresRefresh)
            {
                var op = new RefreshDocumentCites();
                op.Process(_ccf, fireCiteUpdateEvent, cite, false);
            }
            else
            {
                IZalsatiaAPI zalsatiaAPI = ZalsatiaAPI.Instance;
                var wordAbsDoc = new WordAbstractDoc(_ccf.ODoc.Application.ActiveDocument, zalsatiaAPI);
                wordAbsDoc.changeSuggestedCiteinDoc(cite);
                ccfHelperMethods.UpdateDocumentCites(_ccf);
            }

            VBAMacros.TrackingOn = true;
            VBAMacros.EnableSelectionHandler();
        }

        public void UndoSuggestion(DocToolsCite cite, dynamic progressScreen, bool fireCiteUpdateEvent = true)
        {
            VBAMacros.TrackingOn = false;
            VBAMacros.DisableSelectionHandler();

            var previousCite = ReadOriginalTextFromWordVariable(cite.name);

            // The overload may return a different cite object: the refreshed one whose text
            // matches the restored text. It returns null when none matches, and ManageCite is
            // skipped in that case.
            cite = UndoSuggestion(cite, previousCite, progressScreen, fireCiteUpdateEvent);
            if (cite != null)
            {
                ccfHelperMethods.ManageCite(cite, false);
            }

            VBAMacros.TrackingOn = true;
            VBAMacros.EnableSelectionHandler();
        }

        /// <summary>
        /// The variable name is "UNDO_" plus the bookmark name, so a cite named "Cite5" is read
        /// from "UNDO_Cite5". Errors are logged and then rethrown to the caller.
        /// </summary>
        private string ReadOriginalTextFromWordVariable(string bookmarkName)
        {
            try
            {
                string varName = "UNDO_" + bookmarkName;
                return WordHelpers.WordVariableExists(oDoc, varName);
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(System.Reflection.MethodBase.GetCurrentMethod(), ex);
                throw ex;
            }
       
        }

        /// <summary>
        /// Returns the cite untouched when its bookmark no longer exists. Exceptions are traced and
        /// swallowed, and the method then returns whatever cite holds at that point.
        /// </summary>
        private DocToolsCite UndoSuggestion(DocToolsCite cite, string previousCite, object progressScreen, bool fireCiteUpdateEvent = true)
        {
            try
            {
                if (!oDoc.Bookmarks.Exists(cite.name))
                {
                    return cite;
                }

                string bookmarkName = cite.name;
                // This looks for a cite whose refers_to names this bookmark, and it may find none.
                // The lookup runs before the cite is reverted and the list is rebuilt.
                DocToolsCite parentCite = _ccf.Cites.Find(dtc => dtc.refers_to != null && dtc.refers_to.name.Equals(bookmarkName));

                SetCiteToOriginal(cite, previousCite);

                RevertToOldCitation(cite);

                List<DocToolsCite> changedCitesList = new List<DocToolsCite>();
                changedCitesList.Add(cite);

                // Related cites are appended to the list, and the whole list goes to
                // UpdateMergeCites together.
                GetChildListForCite(parentCite, changedCitesList);
                _ccf.UpdateMergeCites(changedCitesList, null);

                ccfHelperMethods.UpdateCiteList(_ccf, fireCiteUpdateEvent);

                cite = _ccf.Cites.Find(x => x.fullText.Replace("\u00A0", " ").Equals(previousCite.Replace("\u00A0", " ")));

                if (cite == null) { return cite; }

                // The cite found is flagged as not correct and not changed.
                cite.isCorrect = false;
                cite.changed = false;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }

            return cite;
        }

        /// <summary>
        /// HTML-like tags are stripped, so "&lt;i&gt;Roe&lt;/i&gt; v. Wade" becomes "Roe v. Wade".
        /// Underline, bold and italic are cleared, and the bookmark is re-added under the same name
        /// over the new text.
        /// </summary>
        private void ReplaceToPreviousCite(Microsoft.Office.Interop.Word.Bookmark bm, string text)
        {
            Microsoft.Office.Interop.Word.Range range = bm.Range;
            string bookmarkName = bm.Name;

            text = System.Text.RegularExpressions.Regex.Replace(text, "<.*?>", "");
            range.Text = text;
            range.Font.Underline = Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineNone;
            range.Font.Bold = 0;
            range.Font.Italic = 0;

            oDoc.Bookmarks.Add(bookmarkName, range);
        }

        /// <summary>
        /// Only cites that are both managed and changed get their bookmark text rewritten.
        /// </summary>
        private void updateManagedCitesText(List<DocToolsCite> theCites)
        {
            foreach (DocToolsCite dt in theCites)
            {
                if (dt.isManaged && dt.changed)
                {
                    ccfHelperMethods.ReplaceBookmarkText(dt);
                }
            }
        }

        /// <summary>
        /// Resets the cite and parses kernel_data as XML. loadNodeData fills the cite from that
        /// XML, and UpdateCite refreshes it. Failures are logged, not rethrown, and the method exit
        /// is always logged in finally.
        /// </summary>
        private void RevertToOldCitation(DocToolsCite cite)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
            IZalsatiaAPI zalsatiaAPI = ZalsatiaAPI.Instance;
            var mlm = new ClientMethodManager(mb, zalsatiaAPI);

            try
            {
                ResetCite(cite);

                XmlDocument xdoc = new XmlDocument();
                // Bare ampersands would make LoadXml fail. Known entity references are left alone,
                // so "A & B" becomes "A &amp; B" while "&amp;" stays as it is.
                if (cite.kernel_data.Contains("&"))
                {
                    // "&nbsp;" is first turned into the numeric reference "&#160;", because XML
                    // does not define the nbsp entity and the regex would otherwise escape it to
                    // "&amp;nbsp;".
                    cite.kernel_data = Regex.Replace(cite.kernel_data.Replace("&nbsp;", "&#160;"), "&(?!(amp|apos|quot|lt|gt|#[0-9]+|#x[0-9a-fA-F]+);)", "&amp;");
                }

                xdoc.LoadXml(cite.kernel_data);
                XmlNode nodes = xdoc.DocumentElement;

                WordControl.loadNodeData(oDoc, cite, nodes);

                UpdateCite updateCite = new UpdateCite();
                updateCite.Update(_ccf, cite, mlm); //Update UI to reflect DocToolsCite object

            }
            catch (Exception e)
            {
                MinerexClientLoggingManager.Instance.LogException(mb, e);
            }
            finally
            {
                mlm.LogMethodExit();
            }

        }

        /// <summary>
        /// Some variables need to be reset to default values in DocToolsObject cite to ensure it can be reloaded
        /// </summary>
        /// <param name="cite">DocToolsCite object to reset</param>
        private void ResetCite(DocToolsCite cite)
        {
            // Links to other cites are cleared and the cite is marked suspected and unknown, so
            // loadNodeData fills it from these defaults.
            cite.CaseName = null;
            cite.CaseNameText = null;
            cite.Child = null;
            cite.citeMap = null;
            cite.CiteShepSignal = 0;
            cite.Parent = null;
            cite.refers_to = null;
            cite.isSuspected = true;
            cite.isUnknown = true;
            cite.changed = false;
        }
    }
}
