/*
 * Builds the patterns used to find inline abbreviations and chooses a comparer for each pattern
 * token. Each configured abbreviation pattern is placed into the ABBREVIATION placeholder of each
 * configured delimiter template. Three named placeholders become length comparers that need at
 * least two characters in a given case. Tokens carrying a case category become comparers that also
 * tolerate punctuation. Anything else goes to the base comparer.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using MetaCharacters = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class InlineAbbreviationSequenceMatcher : SequenceMatcherBase
    {
        protected override IEnumerable<string> Patterns
        {
            get
            {
                // The set is rebuilt on every access of Patterns. With two templates and two
                // patterns it holds up to four strings, fewer if two combinations produce the same
                // text.
                HashSet<string> configedPatterns = new HashSet<string>();
                foreach (var abbDelimiter in Shared.AbbreviationDelimiters)
                {
                    foreach (var configedType in Shared.AbbreviationPatterns)
                    {
                        configedPatterns.Add(abbDelimiter.Replace("ABBREVIATION", configedType));
                    }
                }

                return configedPatterns;
            }
        }

        protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
        {
            ITokenComparerPlus comparer;

            // check to see if there are two or more uppercase, mixed case, or lowercase letters
            if (string.Compare(patternToken.Text, "TwoOrMoreUppercase", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TextLengthComparer(MetaCharacters.Uppercase, 2);
            }
            else if (string.Compare(patternToken.Text, "TwoOrMoreMixedCase", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TextLengthComparer(MetaCharacters.MixedCase, 2);
            }
            else if (string.Compare(patternToken.Text, "TwoOrMoreLowercase", StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TextLengthComparer(MetaCharacters.Lowercase, 2);
            }
            // append ANYPUNC to uppercase, mixed case, or lowercase letters
            else if (patternToken.HasCategory(MetaCharacters.Lowercase))
            {
                comparer = new AnyPunctuationFollowedByCategory(MetaCharacters.Lowercase);
            }
            else if (patternToken.HasCategory(MetaCharacters.Uppercase))
            {
                comparer = new AnyPunctuationFollowedByCategory(MetaCharacters.Uppercase);
            }
            else if (patternToken.HasCategory(MetaCharacters.MixedCase))
            {
                comparer = new AnyPunctuationFollowedByCategory(MetaCharacters.MixedCase);
            }
            // handles capitalized tokens
            else if (patternToken.HasCategory(MetaCharacters.Capitalized))
            {
                comparer = new AnyPunctuationFollowedByCategory(MetaCharacters.Capitalized);
            }
            else
            {
                // Pattern tokens that are neither a named placeholder nor a case category keep the
                // base comparer built for them.
                comparer = base.GetComparer(patternToken, comparerCount);
            }

            return comparer;
        }
    }
}
