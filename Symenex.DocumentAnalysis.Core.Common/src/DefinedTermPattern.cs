/*
 * Describes how a defined term looks: its formatting, capitalization, quote and bracket types, and
 * lists of surrounding text; SurroundingText stays null until set.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DefinedTermPattern
    {
        public ETextFormatting TextFormatting { get; set; }
        public ECapitalization Capitalization { get; set; }
        public EQuoteType Quotes { get; set; }
        public EBracketType Brackets { get; set; }
        public List<DefinedTermFormatTotalText> SurroundingText { get; set; }
    }
}
