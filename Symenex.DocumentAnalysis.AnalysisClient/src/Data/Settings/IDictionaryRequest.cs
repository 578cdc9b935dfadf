/*
 * Contract for a dictionary change request that names the category and resource type as text.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    public interface IDictionaryRequest
    {
        int Id { get; set; }
        string CategoryName { get; set; }
        string ResourceType { get; set; }
        string Value { get; set; }
    }
}
