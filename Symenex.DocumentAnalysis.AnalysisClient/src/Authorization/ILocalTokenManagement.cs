/*
 * Contract for saving, reading and removing stored login tokens in two slots, remember-me and
 * application session, with LastError holding the latest failure text.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Authorization
{
    public interface ILocalTokenManagement
    {
        string LastError { get; }

        void StoreRememberMeToken(StoredToken token);

        void StoreApplicationSessionToken(StoredToken token);

        StoredToken GetAnyStoredToken();

        void RemoveAllTokens();

        void RemoveRememberMeToken();

        void RemoveApplicationSessionToken();
    }
}
