/*
 * Holds one group of a document's token results along with the engine, group name and grouping
 * type that produced it, and renders them as a compact one-line summary.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class LazyPopulationSet
    {
        public int DocumentId { get; set; }
        public string EngineType { get; set; }
        public string GroupNameId { get; set; }
        public string GroupName { get; set; }
        public List<TokenResult> TokenResults { get; set; }
        public EResultGroupingType GroupingType { get; set; }
        public List<string> TokenCategories { get; set; }
        public override string ToString()
        {
            var output = new StringBuilder();
            // EngineType must be non-null and at least 11 characters long; the first 11 characters
            // are dropped without being checked, so "MicroEngineDates" prints as "Dates ".
            output.AppendFormat("{0} ", EngineType.Substring("MicroEngine".Length));

            // TokenResults must be non-null; when it is empty, only the engine name is written.
            if (TokenResults.Count > 0)
            {
                output.AppendFormat("GN:{0} ", GroupName);
                output.AppendFormat("GNI:{0} ", GroupNameId);
                output.AppendFormat("GT:{0} ", GroupingType);

                output.Append("[");
                foreach (var cat in TokenCategories)
                {
                    output.Append(cat);
                    if (TokenCategories.Count > 1)
                    {
                        output.Append(", ");
                    }
                }

                output.Append("]");
            }
            return output.ToString();
        }
    }
}
