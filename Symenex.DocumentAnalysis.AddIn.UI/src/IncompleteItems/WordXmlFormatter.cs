/*
 * Builds and edits small WordML run strings with string formatting and regular expressions.
 */
using System.Text.RegularExpressions;

namespace Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems
{
    public static class WordXmlFormatter
    {
        private const string RunWrapper = "<w:r>{0}</w:r>";
        private const string TextWordXmlWrapper = "<w:t>{0}</w:t>";
        private const string StartTextIndicator = "<w:t";
        private const string StartRprIndicator = "<w:rPr>";
        private const string EndRprIndicator = "</w:rPr>";

        /// <summary>
        /// Places the text inside a single text run, so "x" gives
        /// &lt;w:r&gt;&lt;w:t&gt;x&lt;/w:t&gt;&lt;/w:r&gt;.
        /// </summary>
        public static string WrapRowText(string text)
        {
            return string.Format(string.Format(RunWrapper, TextWordXmlWrapper), text);
        }

        /// <summary>
        /// Splits at each &lt;w:t start tag; the lookahead keeps names such as w:tab whole. The
        /// markup before each text element then gets a property block holding the styles, or the
        /// styles join a block that ends right there. Example:
        /// &lt;w:r&gt;&lt;w:t&gt;x&lt;/w:t&gt;&lt;/w:r&gt; becomes
        /// &lt;w:r&gt;&lt;w:rPr&gt;S&lt;/w:rPr&gt;&lt;w:t&gt;x&lt;/w:t&gt;&lt;/w:r&gt;.
        /// </summary>
        public static string ApplyStyles(string styles, string source)
        {
            string[] array = Regex.Split(source, StartTextIndicator + @"(?=[\s/>])");

            for (var i = 0; i < array.Length - 1; i++)
            {
                if (string.IsNullOrEmpty(array[i]))
                    continue;

                Match rPrClosingTag = new Regex($"{EndRprIndicator}$").Match(array[i]);
                if (rPrClosingTag.Success)
                {
                    array[i] = array[i].Insert(rPrClosingTag.Index, styles);
                }
                else
                {
                    array[i] =
                        $"{array[i]}{StartRprIndicator}{styles}{EndRprIndicator}";
                }
            }

            return string.Join(StartTextIndicator, array);
        }
    }
}
