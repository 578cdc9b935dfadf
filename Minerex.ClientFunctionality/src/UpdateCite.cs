using Minerex.Common.Utilities;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using System;
using System.Windows.Forms;
using System.Xml;

namespace Minerex.ClientFunctionality
{
    public class UpdateCite
    {
        #region Call Minerex Manager Process Doc
        /// <summary>
        /// Any service failure is traced and returns null, so callers must handle a null result.
        /// </summary>
        private string CallMinerexManagerProcessDoc(string aDocXml)
        {
            try
            {
                MinerexServiceClient proxyClient = new MinerexServiceClient();
                return proxyClient.ExecuteProcessDoc(aDocXml);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
        #endregion

        #region Get nicknames from serialized data

        /// <summary>
        /// Se Preprocessing/MinerexWordAddin/ClientFunctionality/ManagedCiteWorker.cs method hintsFromSerializedData for the list of cite properties ("hints")
        /// </summary>
        private string getFromSerialData(string p, XmlNode node)
        {
            string result = null;
            // get the serialized data in one container
            ManagedCiteWorker worker = new ManagedCiteWorker();
            // A node with no "serialized" child throws here. A key missing from the decomposition
            // also throws on lookup rather than returning null.
            var document = worker.decomposeCitrusCite(node["serialized"].InnerXml, Convert.ToBoolean(false));

            // unpack the variable we need (may need error or success checking)
            result = document[p];

            return result;
        }
        #endregion

        /// <summary>
        /// Takes the cite kernel's answer for the cite (its current text) onto the cite, which is
        /// marked changed when that text differs from the text of its mark.
        /// </summary>
        public void Update(CheckCiteFormat ccf, Minerex.AbstractDocLibrary.DocToolsCite cite, Telbeno.Zalsatia.Manager.ClientMethodManager methodManager)
        {
            if (string.IsNullOrEmpty(cite.kernel_data)) return;
            XmlDocument kernel = new XmlDocument();
            kernel.LoadXml(cite.kernel_data);
            XmlNode node = kernel.DocumentElement;
            if (node["serialized"] == null) return;
            var data = new ManagedCiteWorker().decomposeCitrusCite(node["serialized"].InnerXml, false);
            if (!data.ContainsKey("current_string")) return;
            cite.current_string = getFromSerialData("current_string", node);
            var document = ccf.ODoc;
            if (document.Bookmarks.Exists(cite.name))
            {
                cite.changed = document.Bookmarks[cite.name].Range.Text != cite.current_string;
            }
        }
    }
}
