using Symenex.DocumentAnalysis.AnalysisClient.Authorization;

namespace Symenex.DocumentAnalysis.AnalysisClient.Interfaces
{
    /// <summary>
    /// The whole api configuration: server, authorization and storage settings.
    /// </summary>
    public interface IApiConfiguration : IServerData, IAuthorizationData, IStorable
    {
    }
}
