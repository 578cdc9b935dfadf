using Minerex.Common.Utilities;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using System;
using System.Windows.Forms;
using System.Xml;
using static Minerex.ClientFunctionality.ClssRelatedPublic;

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
    }
}
