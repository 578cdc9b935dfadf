using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    /// <summary>
    /// Serialized as a data contract, so all three members travel as plain strings and need
    /// transport protection.
    /// </summary>
    [DataContract]
    public class SecurityTokenRefresh
    {
        /// <summary>
        /// The token used to refresh the access token.
        /// </summary>
        [DataMember]
        public string RefreshToken { get; set; }

        /// <summary>
        /// The original access token to refresh.
        /// </summary>
        [DataMember]
        public string AccessToken { get; set; }

        /// <summary>
        /// The user name used to retrieve the original tokens.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }
    }
}
