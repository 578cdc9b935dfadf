/*
 * Engine contract with a warm-up hook, seed-type and type-name queries, and a void RunAnalysis.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public interface IMicroEngine
    {
        void WarmUp();

        EMicroEngineSeedType GetSeedType();

        string GetMicroEngineType();

        void RunAnalysis(SoftResponse rawResponse, PreferencesPlus preferences);
    }
}
