/*
 * Finds the tokens of a named section in a token list, using a list of SectionFinderDefinition
 * entries. A section starts at the first of its phrases found after the start of the section named
 * in PrevDefName, if there is one. It ends just before the start of the section named in
 * NextDefName. Without NextDefName it ends just before the earliest start of any other section, or
 * else at the list's last token. Phrases are either literal word sequences or category names in
 * braces, and the definition adds line and sentence position rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.NaturalLanguageProcessor
{
    public class SectionFinder
    {
        #region "Variables"

        private readonly IList<SectionFinderDefinition> _sectionDefs;

        #endregion

        #region "Initialization"

        public SectionFinder(IList<SectionFinderDefinition> sectionDefs)
        {
           _sectionDefs = sectionDefs;
        }

        #endregion
  
        #region "Routines"

        public TokenLinkedList GetSectionTokens(string sectionName, TokenLinkedList tokens)
        {
            // Definitions are looked up by name, and the first match wins. An unknown name or a
            // start that is not found gives null.
            SectionFinderDefinition sectionDef = _sectionDefs.FirstOrDefault(d => d.Name == sectionName);
            if (sectionDef != null)
            {
                ISequentialToken startToken = GetSectionStartToken(sectionDef, tokens.First);
                if (startToken != null)
                {
                    ISequentialToken endToken = GetSectionEndToken(sectionDef, startToken);
                    return tokens.Range(startToken, endToken);
                }
            }

            return null;
        }

        /// <summary>
        /// Recurses along PrevDefName: the earlier section's start is found first, and this
        /// section's phrases are searched from there. A section is therefore only found after its
        /// predecessor. The PrevDefName links must not form a loop, or the recursion never ends.
        /// </summary>
        private ISequentialToken GetSectionStartToken(SectionFinderDefinition sectionDef, ISequentialToken startToken)
        {
            if (string.IsNullOrEmpty(sectionDef.PrevDefName))
            {
                return FindSectionToken(sectionDef, startToken);
            }
            SectionFinderDefinition prevSectionDef = _sectionDefs.FirstOrDefault(def => def.Name == sectionDef.PrevDefName);
            if (prevSectionDef != null)
            {
                ISequentialToken newStartToken = GetSectionStartToken(prevSectionDef, startToken);
                if (newStartToken != null)
                {
                    ISequentialToken theFirstTokenWeFind = FindSectionToken(sectionDef, newStartToken);
                    if (theFirstTokenWeFind != null)
                    {
                        return theFirstTokenWeFind;
                    }
                }
            }

            return null;
        }

        private ISequentialToken GetSectionEndToken(SectionFinderDefinition sectionDef, ISequentialToken startToken)
        {
            // With a following section named, the end is the token before that section's start. If
            // that section's definition or start is not found, null is returned.
            if (!string.IsNullOrEmpty(sectionDef.NextDefName))
            {
                SectionFinderDefinition nextSectionDef = _sectionDefs.FirstOrDefault(def => def.Name == sectionDef.NextDefName);
                if (nextSectionDef != null)
                {
                    ISequentialToken newEndToken = FindSectionToken(nextSectionDef, startToken);
                    if (newEndToken != null)
                    {
                        return newEndToken.Previous;
                    }
                }
            }
            else
            {
                ISequentialToken endingToken = startToken;
                // Starts at the list's last token. It then pulls the end back to the token before
                // any other section's start that lies at or before the current end, so it finishes
                // before the earliest such start.
                for (; endingToken != null && endingToken.Next != null; endingToken = endingToken.Next) { }
                var otherSectionDefs = _sectionDefs.Where(sec => sec.Name != sectionDef.Name);
                foreach (SectionFinderDefinition otherSectionDef in otherSectionDefs)
                {
                    var otherSectionDefStart = GetSectionStartToken(otherSectionDef, startToken);
                    if (otherSectionDefStart != null && endingToken != null && otherSectionDefStart.TextIndex <= endingToken.TextIndex && otherSectionDefStart.Previous != null)
                    {
                        if (endingToken != null) endingToken = otherSectionDefStart.Previous;
                    }
                }
                return endingToken;
            }

            return null;
        }

        /// <summary>
        /// Tries the phrases in list order and returns the first hit, so an earlier phrase wins
        /// even if a later phrase occurs sooner in the text. The start token's collection must be a
        /// TokenLinkedList, otherwise the result is null.
        /// </summary>
        private ISequentialToken FindSectionToken(SectionFinderDefinition sectionDef, ISequentialToken startToken)
        {
            var tokens = startToken.MasterCollection as TokenLinkedList;
            if( tokens != null)
            {
                TokenLinkedList newTokens = tokens.Range(startToken);
                // go through all section starts in the section definition and see if they appear in the text, and mark them

                foreach (string phrase in sectionDef.StartText)
                {
                    // A '{Name}' phrase matches a token with the category Name. A token only
                    // qualifies through one of the three position flags, so with none set such a
                    // phrase never matches.
                    if (phrase.StartsWith("{") && phrase.EndsWith("}"))
                    {
                        for (ISequentialToken token = startToken; token != null; token = token.Next)
                        {

                            //check category and startOfSection property
                            if (sectionDef.StartsWithNewLine)
                            {
                                if (token.Previous == null || token.Previous.LineNumber < token.LineNumber)
                                {
                                    if ((token).HasCategory(phrase.Trim(new[] { '{', '}' })))
                                    {
                                        return token;
                                    }
                                }
                            }
                            if (sectionDef.StartsWithNewSentence)
                            {
                                if (token.Previous == null || token.Previous.SentenceNumber < token.SentenceNumber)
                                {
                                    if ((token).HasCategory(phrase.Trim(new[] { '{', '}' })))
                                    {
                                        return token;
                                    }
                                }
                            }
                            if (sectionDef.EndsWithNewLine)
                            {
                                if ((token).HasCategory(phrase.Trim(new[] { '{', '}' })))
                                {
                                    if (token.Next == null || token.Next.LineNumber > token.LineNumber)
                                    {
                                        return token;
                                    }
                                }
                            }   
                        }
                    }
                    else
                    {
                       // Literal phrases are split into words and searched from startToken, with
                       // case handling taken from the definition.
                       ISequentialToken token = newTokens.FindTextSequence(startToken, null, sectionDef.StartsWithNewLine, false, (sectionDef.StartTextCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase), GetWords(phrase));
                       if (token != null)
                       {
                           return token;
                       }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Splits on whitespace, then on hyphens, putting a '-' word between the hyphen parts.
        /// 'Follow-up plan' gives 'Follow', '-', 'up', 'plan'.
        /// </summary>
        private static string[] GetWords(string phrase)
        {
            List<string> words = new List<string>();
            if (!string.IsNullOrEmpty(phrase))
            {
                var blocks = phrase.Split();
                foreach (var w in blocks)
                {
                    var wh = w.Split('-');
                    foreach (var word in wh)
                    {
                        words.Add(word);
                        words.Add("-");
                    }
                    words.RemoveAt(words.Count - 1);
                }
            }
            return words.ToArray();
        }

        #endregion
    }
}
