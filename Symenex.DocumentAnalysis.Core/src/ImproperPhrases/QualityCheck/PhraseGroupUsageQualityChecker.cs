/*
 * Checks how a document uses the phrases of one phrase group and adds at most one TokenResult to
 * the caller's results. For a review group it reports when more than one of the group's phrases
 * occurs, naming the most used one. For a replace group it runs the case, formatting and spacing
 * checks that the group's settings ask for on every instance. It reports instances that fail a
 * check, and instances of a phrase not marked proper. The result is added only when it holds at
 * least one text source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using static Symenex.DocumentAnalysis.Core.Common.Helpers.WordML;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.QualityCheck
{
    internal class PhraseGroupUsageQualityChecker : IPhraseGroupUsageQualityChecker
    {
        /// <summary>
        /// The outcome of one check. None means the group's settings did not ask for it.
        /// InvalidInstance means an IgnoreCaps setting excused a failure, and it makes Validate
        /// skip the instance entirely.
        /// </summary>
        private enum QcResult
        {
            None,
            Pass,
            Fail,
            InvalidInstance
        }

        /// <summary>
        /// Group name ids passed to the review and replace TokenResults built in Validate.
        /// </summary>
        private string _review = MicroEngineGroupNames.GroupsByGroup[EGroupName.ImproperPhraseQCReview].GroupNameId;
        private string _replace = MicroEngineGroupNames.GroupsByGroup[EGroupName.ImproperPhraseQCReplace].GroupNameId;

        public void Validate(IPhraseGroup group, IDictionary<IPhrase, IPhraseInstanceCollection> instancesByPhrase, ICollection<ITokenResult> results)
        {
            ITokenResult mismatchedPhrase = null;
            if (group is ReviewPhraseGroup)
            {
                // Only two or more keyed phrases count as mixed usage; with one key or none,
                // mismatchedPhrase stays null and nothing is added.
                if (instancesByPhrase.Keys.Count() > 1)
                {
                    mismatchedPhrase = new TokenResult(new List<IToken>(), _review, "", "", TokenResultSeverity.Success);
                    mismatchedPhrase.Text = string.Join(" | ", group.Phrases);

                    // Keys are ordered by the lowest token id of each phrase's first instance;
                    // First throws if any phrase's collection is empty.
                    var sortedPhrases = instancesByPhrase.Keys.OrderBy(x => instancesByPhrase[x].First().LowestTokenId);

                    IPhrase matchedPhraseWMostInstances = null;
                    var maxMatchesPerPhrase = 0;
                    foreach (var iPhrase in sortedPhrases)
                    {
                        // Strict greater-than means a tie keeps the earlier phrase: if B first
                        // occurs at token 5 and A at token 10, each with 2 instances, B is chosen.
                        if (matchedPhraseWMostInstances == null ||
                            instancesByPhrase[iPhrase].Count > maxMatchesPerPhrase)
                        {
                            matchedPhraseWMostInstances = iPhrase;
                            maxMatchesPerPhrase = instancesByPhrase[iPhrase].Count;
                        }
                    }

                    if (matchedPhraseWMostInstances != null)
                    {
                        // A count of 1 picks the single-instance message; the format receives the
                        // chosen phrase and its instance count.
                        string message = maxMatchesPerPhrase == 1 ? Resources.ImproperPhraseQCReviewSingleMessage : Resources.ImproperPhraseQCReviewMultipleMessage;
                        mismatchedPhrase.Message = string.Format(message, matchedPhraseWMostInstances, instancesByPhrase[matchedPhraseWMostInstances].Count);
                    }
                    
                    // Every instance of every phrase, including the most used one, becomes a text
                    // source.
                    foreach (var value in instancesByPhrase.Values)
                    {
                        foreach (var instance in value)
                        {
                            mismatchedPhrase.AddToTextSources(instance.Tokens.ToList());
                        }
                    }
                }
            }
            else if (group is ReplacePhraseGroup)
            {
                var replaceGroup = group as ReplacePhraseGroup;
                if (replaceGroup != null && instancesByPhrase.Keys.Any())
                {
                    mismatchedPhrase = new TokenResult(new List<IToken>(), _replace, "", "", TokenResultSeverity.Success);
                    // Text is the first correct phrase rendered as WordML, which is why
                    // TextIsWordML is set.
                    mismatchedPhrase.Text = new Paragraph(replaceGroup.CorrectPhrases.First().Tokens).ToXml();
                    mismatchedPhrase.TextIsWordML = true;

                    foreach (var properUse in instancesByPhrase)
                    {
                        foreach (var instance in properUse.Value)
                        {
                            var bold       = QcResult.None;
                            var italics    = QcResult.None;
                            var spacing    = QcResult.None;

                            // Each check runs only when its setting or its IgnoreCaps variant is
                            // set; the Bold settings run UsesCorrectCase.
                            if (replaceGroup.Settings.HasFlag(EProperPhraseSetting.Bold) || replaceGroup.Settings.HasFlag(EProperPhraseSetting.BoldIgnoreCaps))
                            {
                                bold = UsesCorrectCase(replaceGroup, instance);
                            }
                            if (replaceGroup.Settings.HasFlag(EProperPhraseSetting.Italics) || replaceGroup.Settings.HasFlag(EProperPhraseSetting.ItalicsIgnoreCaps))
                            {
                                italics = UsesCorrectFormatting(replaceGroup, properUse.Key, instance);
                            }
                            if (replaceGroup.Settings.HasFlag(EProperPhraseSetting.Spacing) ||replaceGroup.Settings.HasFlag(EProperPhraseSetting.SpacingIgnoreCaps))
                            {
                                spacing = UsesCorrectSpacing(replaceGroup, properUse.Key, instance);    
                            }

                            // An InvalidInstance from any check skips the instance, even when
                            // another check failed or its phrase is not proper. Otherwise a failed
                            // check, or a match of a phrase not marked proper, adds the instance.
                            // The message is rebuilt each time from the first correct phrase, so
                            // it comes out the same.
                            if (bold != QcResult.InvalidInstance && italics != QcResult.InvalidInstance && spacing != QcResult.InvalidInstance)
                            {
                                if (bold == QcResult.Fail || italics == QcResult.Fail || spacing == QcResult.Fail)
                                {
                                    mismatchedPhrase.AddToTextSources(instance.Tokens.ToList());
                                    mismatchedPhrase.Message = PhraseGroupQcMessageBuilder.BuildMessage(replaceGroup, replaceGroup.CorrectPhrases.First());
                                }
                                else if (IsProperPhraseUse(properUse.Key) == QcResult.Fail)
                                {
                                    mismatchedPhrase.AddToTextSources(instance.Tokens.ToList());
                                    mismatchedPhrase.Message = PhraseGroupQcMessageBuilder.BuildMessage(replaceGroup, replaceGroup.CorrectPhrases.First());
                                }
                            }
                        }
                    }
                }
            }

            // TextSources must be non-empty, so a replace group whose instances all pass adds
            // nothing.
            if (mismatchedPhrase != null && mismatchedPhrase.TextSources.Any())
            {
                results.Add(mismatchedPhrase);
            }
        }

        /// <summary>
        /// Decides from the phrase alone, not the instance: any match of a phrase not marked proper
        /// fails. Null throws.
        /// </summary>
        private QcResult IsProperPhraseUse(IPhrase matchedPhrase)
        {
            if (matchedPhrase == null)
            {
                throw new ArgumentNullException();
            }
            var result = QcResult.Pass;
            if (!matchedPhrase.IsProper)
            {
                result = QcResult.Fail;
            }
            return result;
        }

        /// <summary>
        /// Reads only the instance's Capitalization flag. Under BoldIgnoreCaps a failure becomes
        /// InvalidInstance, so Validate skips the instance instead of reporting it.
        /// </summary>
        private QcResult UsesCorrectCase(IPhraseGroup group, ISubjectInstance instance)
        {
            if (group == null || instance == null)
            {
                throw new ArgumentNullException();
            }

            var result = QcResult.Pass;
            // This is a flag test. An instance whose capitalisation issue is combined with another
            // inconsistency flag still fails.
            if (instance.Inconsistencies.HasFlag(InconsistencyKind.Capitalization))
            {
                result = QcResult.Fail;
            }

            if (result == QcResult.Fail && group.Settings.HasFlag(EProperPhraseSetting.BoldIgnoreCaps))
            {
                result = QcResult.InvalidInstance;
            }

            return result;
        }

        /// <summary>
        /// Compares the instance token by token with the matched phrase compareTo. A different
        /// token count, or a MissingSpace or Hyphenation flag, fails at once. Otherwise every
        /// position is checked without stopping, and any failure sticks.
        /// </summary>
        private QcResult UsesCorrectSpacing(IPhraseGroup group, ISubject compareTo, ISubjectInstance instance)
        {
            if (group == null || compareTo == null || instance == null)
            {
                throw new ArgumentNullException();
            }

            var result = QcResult.Pass;

            var properTokens = compareTo.Tokens.ToList();
            var instanceTokens = instance.Tokens.ToList();

            // The proper phrase and match are different sizes or split across lines with a carriage return.
            if (properTokens.Count != instanceTokens.Count || instance.Inconsistencies.HasFlag(InconsistencyKind.MissingSpace) || instance.Inconsistencies.HasFlag(InconsistencyKind.Hyphenation))
            {
                result = QcResult.Fail;
            }
            else
            {
                for (var i = 0; i < properTokens.Count; i++)
                {
                    var properToken = properTokens[i];
                    var matchToken = instanceTokens[i];

                    // A proper regular hyphen is used as a surrogate. The match must use a nonbreaking hyphen as well.
                    if (properToken.Text.IsHyphen() && matchToken.Text.IsHyphen() && properToken.HasCategory("NonBreakingHyphen") && !matchToken.HasCategory("NonBreakingHyphen"))
                    {
                        result = QcResult.Fail;
                    }

                    // Whitespace after the last token falls outside the phrase, so only the gaps
                    // between tokens are compared. For a proper "New York" with a space after
                    // "New", a match whose "New" has no whitespace after it fails.
                    if (i < properTokens.Count - 1)
                    {
                        // This test is one-way: only a missing non-breaking space fails here, and
                        // an extra one in the match is not flagged by it.
                        if (properToken.HasCategory("HasNonBreakingSpaceAfter") && !matchToken.HasCategory("HasNonBreakingSpaceAfter"))
                        {
                            result = QcResult.Fail;
                        }
                        if (properToken.HasWhiteSpaceAfter != matchToken.HasWhiteSpaceAfter)
                        {
                            result = QcResult.Fail;
                        }
                    }
                }
            }

            // SpacingIgnoreCaps excuses spacing failures the same way BoldIgnoreCaps does for
            // case.
            if (result == QcResult.Fail && group.Settings.HasFlag(EProperPhraseSetting.SpacingIgnoreCaps))
            {
                result = QcResult.InvalidInstance;
            }

            return result;
        }

        /// <summary>
        /// Compares formatting position by position up to the shorter token list, skipping pairs
        /// where either token is not an ISequentialTokenPlus. Bold, italics and underline fail only
        /// when the proper token has them and the match lacks them; extra formatting in the match
        /// passes.
        /// </summary>
        private QcResult UsesCorrectFormatting(IPhraseGroup group, ISubject compareTo, ISubjectInstance instance)
        {
            if (group == null || compareTo == null || instance == null)
            {
                throw new ArgumentNullException();
            }

            var result = QcResult.Pass;

            var properTokens = compareTo.Tokens.ToList();
            var instanceTokens = instance.Tokens.ToList();

            for (var i = 0; i < properTokens.Count && i < instanceTokens.Count; i++)
            {
                var sequentialTokenPlusProperList = properTokens[i] as ISequentialTokenPlus;
                var sequentialTokenPlusInstanceList = instanceTokens[i] as ISequentialTokenPlus;

                if (sequentialTokenPlusProperList != null && sequentialTokenPlusInstanceList != null)
                {
                    if (sequentialTokenPlusProperList.FontStyle.HasFlag(EFontStyle.Bold) && !sequentialTokenPlusInstanceList.FontStyle.HasFlag(EFontStyle.Bold))
                    {
                        result = QcResult.Fail;
                    }
                    if (sequentialTokenPlusProperList.FontStyle.HasFlag(EFontStyle.Italic) && !sequentialTokenPlusInstanceList.FontStyle.HasFlag(EFontStyle.Italic))
                    {
                        result = QcResult.Fail;
                    }
                    if (sequentialTokenPlusProperList.FontUnderlineStyle != EFontUnderlineStyle.None && sequentialTokenPlusInstanceList.FontUnderlineStyle == EFontUnderlineStyle.None)
                    {
                        result = QcResult.Fail;
                    }

                    // current subject has subscript, phrase token has subscript doesn't match
                    // current subject has superscript, phrase token has superscript doesn't match
                    // current subject has subscript, token does not have subscript
                    if (sequentialTokenPlusProperList.FontEffect.HasFlag(EFontEffect.Subscript) != sequentialTokenPlusInstanceList.FontEffect.HasFlag(EFontEffect.Subscript)
                        || instance.Inconsistencies.HasFlag(InconsistencyKind.MissingSubscript))
                    {
                        result = QcResult.Fail;
                    }

                    // As with subscript above, superscript must match in both directions, so an
                    // extra effect in the match also fails. The Missing flags are only read inside
                    // the loop, so they count only when at least one pair was compared.
                    if (sequentialTokenPlusProperList.FontEffect.HasFlag(EFontEffect.Superscript) != sequentialTokenPlusInstanceList.FontEffect.HasFlag(EFontEffect.Superscript)
                        || instance.Inconsistencies.HasFlag(InconsistencyKind.MissingSuperscript))
                    {
                        result = QcResult.Fail;
                    }
                }
            }

            // Only ItalicsIgnoreCaps excuses formatting failures, turning them into
            // InvalidInstance.
            if (result == QcResult.Fail && group.Settings.HasFlag(EProperPhraseSetting.ItalicsIgnoreCaps))
            {
                result = QcResult.InvalidInstance;
            }

            return result;
        }
    }

    class PhraseGroupQcMessageBuilder
    {
        /// <summary>
        /// Lists the formatting the proper phrase carries. Every token is cast to
        /// ISequentialTokenPlus, so any other token type throws; an empty phrase gives an empty
        /// message.
        /// </summary>
        public static string BuildMessage(IPhraseGroup group, IPhrase properUse)
        {
            var properTokens = properUse.Tokens.Select(x => (ISequentialTokenPlus)x).ToList();
            if (!properTokens.Any())
            {
                return "";
            }

            var bold          = properTokens.Any(x => x.FontStyle.HasFlag(EFontStyle.Bold));
            var italics       = properTokens.Any(x => x.FontStyle.HasFlag(EFontStyle.Italic));
            var underline     = properTokens.Any(x => x.FontUnderlineStyle != EFontUnderlineStyle.None);
            var subscript     = properTokens.Any(x => x.FontEffect.HasFlag(EFontEffect.Subscript));
            var superscript   = properTokens.Any(x => x.FontEffect.HasFlag(EFontEffect.Superscript));
            var hasNbSpaces   = properTokens.Any(x => x.HasCategory("HasNonBreakingSpaceAfter"));
            var hasNbHyphens  = properTokens.Any(x => x.HasCategory("NonBreakingHyphen"));
            // Capitalization is listed when the group has the Bold setting.
            var caps          = group.Settings.HasFlag(EProperPhraseSetting.Bold);

            var message = new StringBuilder();

            var settings = new List<string>();
            if (bold)          { settings.Add("bold"); }
            if (italics)       { settings.Add("italics"); }
            if (underline)     { settings.Add("underline"); }
            if (subscript)     { settings.Add("subscript"); }
            if (superscript)   { settings.Add("superscript"); }
            if (hasNbSpaces)   { settings.Add("non-breaking spaces"); }
            if (hasNbHyphens)  { settings.Add("non-breaking hyphens"); }
            if (caps)          { settings.Add("capitalization"); }

            if (settings.Any())
            {
                message.Append("This phrase has proper use settings for ");
                // Except removes the last entry so that it can follow "and". For example, bold,
                // italics and capitalization give "This phrase has proper use settings for bold,
                // italics and capitalization."; a single entry gives "... for bold."
                if (settings.Count > 1)
                {
                    message.Append(string.Join(", ", settings.Except(new List<string> { settings.Last() })));
                    message.Append(" and ");
                }
                message.Append(settings.Last() + ".");
            }
            else
            {
                // With no settings found, the message falls back to naming the proper phrase
                // through its string form.
                message.Append("\"" + properUse + "\" should be used instead.");
            }
            

            return message.ToString();
        }
    }
}
