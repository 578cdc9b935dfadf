/*
 * Data holder tying a string value to a group category and a resource type.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DictionaryAddendum
    {
        public EGroupName Category { get; set; }
        public EResourceType ResourceType { get; set; }
        public string Value { get; set; }
    }
}
