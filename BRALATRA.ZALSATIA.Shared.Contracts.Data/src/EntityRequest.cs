/*
 * Request contract for entity processing, exposed as public fields rather than properties; all six
 * members are marked IsRequired, so deserialization throws when any of them is missing.
 */
using System.Runtime.Serialization; 
 
namespace BRALATRA.ZALSATIA.Shared.Contracts.Data 
{ 
 /// <summary>
 /// The contract namespace is a single space rather than empty, so XML for this type must carry
 /// that namespace to be read.
 /// </summary>
 [DataContract(Name = "EntityRequest", Namespace = " ")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", MessageId = "0",Justification = "Future 2.4 project to suppress by placing code in responsible place e.g. suppression is placed on wrong object.")]
    public class EntityRequest 
 { 
 [DataMember(IsRequired = true,Order = 1)] 
 public string DocumentText; 
 
 [DataMember(IsRequired = true,Order = 2)] 
 public string JurisdictionId; 
 
 [DataMember(IsRequired = true,Order = 3)] 
 public string AppId; 
 
 [DataMember(IsRequired = true,Order = 4)] 
 public string EntitySourceNames; 
 
 [DataMember(IsRequired = true,Order = 5)] 
 public string ResponseType; 
 
 [DataMember(IsRequired = true,Order = 6)] 
 public string DocumentOperation; 
 } 
} 
