/*
 * Keeps a trigger phrase as the list of its token texts, together with token categories and a
 * legend.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    public class TriggerTokenized
    {
        public List<string> TextByTokens { get; private set; }
        public string InitialText => TextByTokens[0];
        public HashSet<string> TokenCategories { get; private set; }
        public string Legend { get; private set; }
        private const string InvalidTrigger = "Invalid Trigger";

        public TriggerTokenized(IReadOnlyList<IToken> tokens, HashSet<string> tokenCategories, string legend = "")
        {
            // Null or empty input yields one empty text, empty categories and the Invalid Trigger
            // legend, so InitialText still has an element to read.
            if (tokens == null || tokens.Count == 0)
            {
                TextByTokens = new List<string>() {string.Empty};
                TokenCategories = new HashSet<string>();
                Legend = InvalidTrigger;
                return;
            }
            Legend = legend;
            // A null category set becomes an empty one.
            TokenCategories = tokenCategories ?? new HashSet<string>();
            TextByTokens = tokens.Select(x => x.Text).ToList();

        }
    }
}
