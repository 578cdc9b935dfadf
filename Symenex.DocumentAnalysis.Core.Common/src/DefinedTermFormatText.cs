/*
 * Holds one text fragment together with the ETextType that classifies it.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DefinedTermFormatText
    {
        public string Text { get; set; }
        public ETextType TextType { get; set; }
    }
}
