/*
 * Plain request holding an id, a category and a risk level as text.
 */
namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    public class RiskRequest
    {
        public int Id { get; set; }
        public string Category { get; set; }
        public string RiskLevel { get; set; }
    }
}
