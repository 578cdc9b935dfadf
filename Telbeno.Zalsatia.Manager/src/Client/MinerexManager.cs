using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>
    /// Base of the managers that send the document to the entity and citation services: the
    /// document text and the background features are set once per run through the type.
    /// </summary>
    public class MinerexManager
    {
        public static string DocumentText { get; set; }

        public static IEnumerable<XElement> BackgroundFeatures { get; set; }

        /// <summary>
        /// The entity sources to ask for, joined with "|": every feature for analyze-all and
        /// background runs, otherwise the features named by the operation ("analyzecompanies" asks
        /// for the "compan…" sources); citations are always included.
        /// </summary>
        protected static string GetEntitySourceNames(IEnumerable<XElement> features, string operation)
        {
            string op = (operation ?? string.Empty).ToLowerInvariant();
            string wanted = op.StartsWith("analyze") ? op.Substring("analyze".Length) : op;
            bool all = wanted == "all" || wanted == "background" || wanted == string.Empty;
            string stem = wanted.Length > 5 ? wanted.Substring(0, 5) : wanted;
            List<string> names = (features ?? Enumerable.Empty<XElement>())
                .Select(f => (string)f.Attribute("value"))
                .Where(v => !string.IsNullOrEmpty(v) && (all || v.ToLowerInvariant().Contains(stem)))
                .ToList();
            if (!names.Any(n => n.StartsWith("citation", StringComparison.OrdinalIgnoreCase)))
                names.Insert(0, "citation");
            return string.Join("|", names.Distinct());
        }
    }
}
