/*
 * Plain holder for a marker's title, style, body, prefix and postfix strings, with no logic of its
 * own.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems
{
    public class IncompleteItemMarker
    {
        public string Title { get; set; }

        public string Style { get; set; }

        public string Body { get; set; }

        public string Prefix { get; set; }

        public string Postfix { get; set; }
    }
}
