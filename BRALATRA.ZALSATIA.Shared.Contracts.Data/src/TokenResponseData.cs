/*
 * Returns an application token, a session token and a user id as strings. The suppression
 * attribute only silences a code-analysis rule and has no effect on serialization or behavior.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "TokenResponseData", Namespace = "")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security.xss", "CA2124:WrapVulnerableFieldsInSecurityCriticalProperties",Justification = "Future 2.4 project to suppress by placing code in responsible place e.g. suppression is placed on wrong object.")]
    public class TokenResponseData
    {
        [DataMember(Name = "AppToken", Order = 1)]
        public string AppToken { get; set; }

        [DataMember(Name = "SessionToken", Order = 2)]
        public string SessionToken { get; set; }

        [DataMember(Name = "UserId", Order = 3)]
        public string UserId { get; set; }
    }
}
