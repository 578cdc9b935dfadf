/*
 * Supplies the Oxford comma hit patterns from the shared dictionary, passed through
 * SequenceMatcherBase.ReplaceQuotes before the base sequence matcher uses them.
 */
using System.Collections.Generic;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
  internal class OxfordCommaSequenceMatchersHits : OxfordCommaSequenceMatchersBase
  {
    #region Properties
    protected override IEnumerable<string> Patterns => SequenceMatcherBase.ReplaceQuotes(Shared.OxfordCommaPatternsHits);
    #endregion
  }
}
