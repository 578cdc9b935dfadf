/*
 * Wraps a list of DefinedTermFormatText fragments; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DefinedTermFormatTotalText
    {
        public List<DefinedTermFormatText> Text { get; set; }
    }
}
