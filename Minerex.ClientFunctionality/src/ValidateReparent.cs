/*
 * Asks the Minerex service whether a user-chosen parent is acceptable for a cite. Process builds
 * document XML that forces the parent onto the cite, sends it, and finds this cite's node in the
 * response. It accepts the parent only when there is no error node and force_master equals
 * master_name. On acceptance it returns the "current_string" value from the node's serialized
 * data. A null parent returns the cite's full text, a response without the node returns an empty
 * string, and a rejection throws CheckCiteFormatException.
 */
using Telbeno.Zalsatia.ClientProxy;

using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;

using System;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Interop.Word.Application;
using System.Xml;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Minerex.Common.Utilities;
using System.Reflection;

namespace Minerex.ClientFunctionality
{
    public class ValidateReparent
    {
        public string Process(CheckCiteFormat ccf, DocToolsCite parent,
                                  DocToolsCite cite)
        {
            IZalsatiaAPI zalsatiaAPI = ZalsatiaAPI.Instance;
            var clientMethodManager = new ClientMethodManager(MethodBase.GetCurrentMethod(), zalsatiaAPI);
            var wordAbsDoc = new WordAbstractDoc(ccf.ODoc, zalsatiaAPI);
            var ccfHelperMethods = new CheckCiteFormatHelpers(ccf.ODoc);
            if (parent == null) return cite.fullText;

            var newdoc = wordAbsDoc.extractCitesAndForceParent(cite,parent, true);
            var response = CallMinerexManagerProcessDoc(newdoc);
            var node = ccfHelperMethods.getCiteNodeFromDoc(response, cite.name);
            if (node != null)
            {
                var error = node.SelectSingleNode("error");
                var forceMaster = node.SelectSingleNode("force_master");
                var masterName = node.SelectSingleNode("master_name");
                // For example, force_master "Cite3" with master_name "Cite3" passes, while "Cite3"
                // against "Cite1" throws. A missing force_master or master_name node is also
                // rejected.
                if (error !=null || forceMaster == null || masterName == null || !forceMaster.InnerText.Equals(masterName.InnerText))
                {                  
                    throw new CheckCiteFormatException("The parent cite selected is invalid.");
                }
                return getFromSerialData("current_string",node);
            }
            return string.Empty;
        }

        private string getFromSerialData(string p, XmlNode node)
        {
            ManagedCiteWorker mcw = new ManagedCiteWorker();
            // The inner XML of the "serialized" child is split into a key/value Dictionary.
            // Indexing with a key it lacks throws KeyNotFoundException.
            var table = mcw.decomposeCitrusCite(node["serialized"].InnerXml);
            return table[p];
        }
        
        /// <summary>
        /// Service failures are traced and yield null instead of an exception.
        /// </summary>
        private string CallMinerexManagerProcessDoc(string aDocXml)
        {
            try
            {
                MinerexServiceClient client = new MinerexServiceClient();
                string result = client.ExecuteProcessDoc(aDocXml);

                return result;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
                return null;
            }

        }
    }
}
