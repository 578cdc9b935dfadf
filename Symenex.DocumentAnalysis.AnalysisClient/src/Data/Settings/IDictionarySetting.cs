/*
 * Contract for a dictionary entry with numeric ids and names for its category and resource type,
 * plus the resource name.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    public interface IDictionarySetting
    {
        int Id { get; set; }
        int CategoryId { get; set; }
        int ResourceTypeId { get; set; }
        string Category { get; set; }
        string ResourceType { get; set; }
        string ResourceName { get; set; }
    }
}
