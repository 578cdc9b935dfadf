/*
 * Wraps one required integer page id as a public field; XML without it fails to deserialize, and
 * the contract namespace is a single space rather than empty.
 */
using System.Runtime.Serialization; 
 
namespace BRALATRA.ZALSATIA.Shared.Contracts.Data 
{ 
 [DataContract(Name = "GetDuiForPageIdData", Namespace = " ")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", MessageId = "0",Justification = "Future 2.4 project to suppress by placing code in responsible place e.g. suppression is placed on wrong object.")]
    public class GetDuiForPageIdData 
 { 
 [DataMember(IsRequired = true,Order = 1)] 
 public int PageId; 
 } 
} 
