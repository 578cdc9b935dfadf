/*
 * Contract for the customer id, product key, server base address and compression flag.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Interfaces
{
    public interface IServerData
    {
        string CustomerId { get; set; }
        string ProductKey { get; set; }
        string ServerBaseAddress { get; set; }
        bool UseCompression { get; }
    }
}
