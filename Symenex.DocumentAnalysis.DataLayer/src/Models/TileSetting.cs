/*
 * Standalone name and value string pair, with no relations to other entities.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    public class TileSetting
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
