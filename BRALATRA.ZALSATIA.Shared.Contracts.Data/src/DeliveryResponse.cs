/*
 * Returns a delivered document's name, file type and raw bytes, or an error message;
 * DataContractSerializer writes the byte array as base64 text, which is about a third larger than
 * the bytes.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "DeliveryResponse", Namespace = "")]
    public class DeliveryResponse
    {
        [DataMember(Name = "DocumentName", Order = 1)]
        public string DocumentName { get; set; }
        
        [DataMember(Name = "FileType", Order = 2)]
        public string FileType { get; set; }

        [DataMember(Name = "ResponseBytes", Order = 3)]
        public byte[] ResponseBytes { get; set; }
        
        [DataMember(Name = "ErrorMessage", Order = 4)]
        public string ErrorMessage { get; set; }
    }
}
