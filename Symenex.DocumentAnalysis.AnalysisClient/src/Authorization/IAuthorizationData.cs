/*
 * Settings that select and configure the login: the OAuth flag, server base address and client
 * credentials, plus the inherited storage directory.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;

namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    public interface IAuthorizationData : IStorable
    {
        bool OAuth { get; set; }
        string OAuthServerBaseAddress { get; set; }
        string OAuthClientId { get; set; }
        string OAuthClientSecret { get; set; }
    }
}
