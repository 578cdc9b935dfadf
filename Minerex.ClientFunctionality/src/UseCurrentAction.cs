/*
 * Marks every cite in a list as confirmed. For each cite it adds a document variable named after
 * the cite with the suffix "_IS_CONFIRMED" when none exists yet, and sets isConfirmed. The helper
 * then updates the document's cites, with tracking and the selection handler switched off for the
 * batch and switched back on afterwards.
 */
using System;
using System.Collections.Generic;
using Telbeno.Zalsatia.Manager;
using Minerex.AbstractDocLibrary;

namespace Minerex.ClientFunctionality
{
    public class UseCurrentAction : BaseDocumentUpdateAction
    {
        #region Constructor
        /// <summary>
        /// Constructor to obtain the CheckCiteFormat instance
        /// </summary>
        /// <param name="ccf"></param>
        public UseCurrentAction(CheckCiteFormat ccf) : base(ccf)
        {
        }
        #endregion

        /// <summary>
        /// Automatically mark all the cites in the list with the 'Use Current' action
        /// </summary>
        /// <param name="citeList"></param>
        public void AutoUseCurrentAll(List<DocToolsCite> citeList)
        {
            if (citeList == null)
            {
                throw new ArgumentNullException("citeList");
            }

            if (oDoc == null)
            {
                throw new ArgumentNullException("Document");
            }

            VBAMacros.TrackingOn = false;
            VBAMacros.DisableSelectionHandler();

            foreach (DocToolsCite cite in citeList)
            {
                // The variable is added only when the lookup returns null, so a cite that is
                // already confirmed gets no duplicate.
                if (WordHelpers.WordVariableExists(oDoc, cite.name + "_IS_CONFIRMED") == null)
                {
                    oDoc.Variables.Add(cite.name + "_IS_CONFIRMED");
                }
                
                cite.isConfirmed = true;
            }

            // Runs after all the flags are set, so the update sees the whole batch as confirmed.
            ccfHelperMethods.UpdateDocumentCites(_ccf);
            VBAMacros.TrackingOn = true;
            VBAMacros.EnableSelectionHandler();
        }
    }
}
