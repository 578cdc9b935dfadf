/*
 * Holds a single StreamReader field marked as a required data member; the code-analysis
 * suppression attribute only silences a warning and changes nothing at run time.
 */
using System.Runtime.Serialization;
using System.Web;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "GetDuiForLsaData", Namespace = " ")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", MessageId = "0",Justification = "Future 2.4 project to suppress by placing code in responsible place e.g. suppression is placed on wrong object.")]
    public class GetDuiForLsaData
    {
        [DataMember(IsRequired = true,Order = 1)]
        public System.IO.StreamReader XmlStream;
    }
}
