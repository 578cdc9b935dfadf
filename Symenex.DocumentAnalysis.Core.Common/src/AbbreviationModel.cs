/*
 * Data holder pairing an abbreviation with its definition and two rule settings; it has no
 * behavior.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public class AbbreviationModel
    {
        public string Abbreviation { get; set; }
        public string Definition { get; set; }
        public ELoaRule LoaRule { get; set; }
        public EExpandRule ExpandRule { get; set; }
    }
}
