/*
 * Supplies the Oxford comma suggestion patterns, taken from the shared dictionary and passed
 * through ReplaceQuotes. OxfordCommaMatcherSuggestions keeps one instance of this class as its
 * shared sequence matcher.
 */
using System.Collections.Generic;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
  internal class OxfordCommaSequenceMatchersSuggestions : OxfordCommaSequenceMatchersBase
  {
    #region Properties
    protected override IEnumerable<string> Patterns => SequenceMatcherBase.ReplaceQuotes(Shared.OxfordCommaPatternsSuggestions);
    #endregion
  }
}
