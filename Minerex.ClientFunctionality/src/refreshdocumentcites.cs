using System;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Logger;

namespace Minerex.ClientFunctionality
{
    public class RefreshDocumentCites
    {
        public string CallMinerexManagerProcessDoc(string aDocXml)
        {
            try
            {
                // A new client is created for every call.
                return (new MinerexServiceClient().ExecuteProcessDoc(aDocXml));
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into null, so callers must handle a null result.
                AddInTrace.WriteException(ex);
                return null;
            }
            
        }

        /// <summary>
        /// Brings the cite list up to date with the document: cites whose mark is gone are dropped,
        /// the others take the text their mark now holds.
        /// </summary>
        public void Process(CheckCiteFormat ccf, bool fireCiteUpdateEvent, Minerex.AbstractDocLibrary.DocToolsCite cite = null, bool isRevertToCite = false)
        {
            if (ccf.Cites == null) return;
            var document = ccf.ODoc;
            ccf.Cites.RemoveAll(c => !document.Bookmarks.Exists(c.name));
            foreach (var c in ccf.Cites)
            {
                var bm = document.Bookmarks[c.name];
                c.current_string = bm.Range.Text;
                c.start = bm.Start;
                c.end = bm.End;
                c.readOrderIndex = WordHelpers.getReadOrderIndex(bm);
            }
            new CheckCiteFormatHelpers(document).UpdateCiteList(ccf, fireCiteUpdateEvent);
        }
    }
}
