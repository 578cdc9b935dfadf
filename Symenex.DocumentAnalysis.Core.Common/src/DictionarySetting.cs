/*
 * Carries both numeric ids and string names for a resource's category and type, plus its own id
 * and name; nothing keeps the ids and names in step.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    ///     Simple class to hold resource metadata.
    /// </summary>
    public class DictionarySetting
    {
        public int Id { get; set; }

        public int CategoryId { get; set; }

        public int ResourceTypeId { get; set; }

        public string Category { get; set; }

        public string ResourceType { get; set; }

        public string ResourceName { get; set; }
    }
}
