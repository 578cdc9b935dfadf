/*
 * Feeds the shared citation leading-text phrase list to the phrase sequence matcher as its
 * patterns.
 */
using System.Collections.Generic;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Citations.Signals
{
    /// <summary>
    /// Supplies the leading-text phrase patterns.
    /// </summary>
    public class CitationLeadingTextPhraseSequenceMatcher : PhraseSequenceMatcher
    {
        /// <summary>
        /// Editing the shared list changes what counts as leading text.
        /// </summary>
        protected override IEnumerable<string> Patterns { get { return Shared.CitationLeadingText; } }
    }
}
