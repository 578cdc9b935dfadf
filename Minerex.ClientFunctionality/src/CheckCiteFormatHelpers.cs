using System;
using System.Linq;
using System.Xml;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using System.Reflection;
using Microsoft.Office.Interop.Word;

namespace Minerex.ClientFunctionality
{
    /// <summary>
    /// This class acts as a refactoring target for any significant amount of code in CheckCiteFormat or any of its partial class extensions
    /// </summary>
    public partial class CheckCiteFormatHelpers
    {
        #region Private Variables

        private Microsoft.Office.Interop.Word.Document oDoc;

        #endregion

        #region Public Constructors

        public CheckCiteFormatHelpers(Microsoft.Office.Interop.Word.Document document)
        {
            oDoc = document;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method will mark a cite as non cite by replacing its bookmark with a CITRUS_IGNORE_BOOKMARK and renaming its node data variable.
        /// </summary>
        /// <param name="name">A string representing the proper bookmark name that points to a cite</param>
        /// <returns>The name of the new ignore bookmark.</returns>
        public string MarkAsNotACite(string name)
        {
            string indexVal = WordHelpers.WordVariableExists(oDoc, name + "[0]");

            var r = WordHelpers.CopyAndDeleteMarkIfExists(oDoc, name);
            var bm = WordHelpers.CreateCitrusBookmark(oDoc, "CITRUS_IGNORE_BOOKMARK", r, indexVal, true);

            new WordControl(oDoc).renameVariable(name + "_NODE_DATA", bm.Name + "_NODE_DATA");

            return bm.Name;
        }
        /// <summary>
        /// gets the cite node from a given xml string
        /// </summary>
        /// <param name="xmlString">the xml contents of the cite</param>
        public XmlNode getCiteNodeFromDoc(string xmlString, string name)
        {
            XmlNode cardNode = null;
            if (!String.IsNullOrWhiteSpace(xmlString))
            {
                XmlDocument d = new XmlDocument();
                d.LoadXml(xmlString);

                foreach (XmlNode node in d.GetElementsByTagName("cite"))
                {
                    if (node["handle"].InnerText.Equals(name))
                    {
                        cardNode = node;
                        break;
                    }
                }
            }
            return cardNode;
        }
        /// <summary>
        /// this method updates the citelist based on the word section the cursor is at
        /// </summary>
        public void UpdateDocumentCites(CheckCiteFormat ccf)
        {
            MinerexClientMethodLogger mthdLogger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());

            try
            {
                Range selectionRange = null;
                if (oDoc.Application.Selection.Type == WdSelectionType.wdSelectionIP ||
                    oDoc.Application.Selection.Type == WdSelectionType.wdSelectionNormal)
                {
                    // A duplicate is used so that later cursor movement does not change the range
                    // being read.
                    selectionRange = oDoc.Application.Selection.Range.Duplicate;
                }

                if (selectionRange != null && selectionRange.Bookmarks.Count > 0)
                {
                    // Find the first known citation among the selection's bookmarks
                    foreach (Bookmark bm in selectionRange.Bookmarks)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        // The selected citation is set to null for each bookmark that matches no
                        // known cite, so the loop stops at the first one that does match.
                        ccf.SelectedCitation = ccf.Cites.Find(head => head.name.Equals(bm.Name));
                        if (ccf.SelectedCitation != null)
                            break;
                    }
                }
                UpdateCiteList(ccf, false);

            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), ex);
                throw;
            }
            finally
            {
                mthdLogger.LogMethodExit();
            }
        }

        #endregion
    }
}
