/*
 * Contract for anything that exposes a storage directory path.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Interfaces
{
    public interface IStorable
    {
        string StorageDirectory { get; }
    }
}
