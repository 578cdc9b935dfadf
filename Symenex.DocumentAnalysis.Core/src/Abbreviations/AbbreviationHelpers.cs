/*
 * Builds abbreviation token results and fills the FixMarkups dictionaries on their phrases with
 * WordML replacement text. CreateTokenResult seeds a result and passes the instances to the
 * extension methods in HelperExtensionMethods, which call back into
 * ApplyMarkupsForDescriptionInstance or ApplyMarkupsForDefinitionInstance after attaching each
 * instance. Those two methods build XML through Paragraph. They use the plural and inline-comment
 * helpers here to shape the replacement tokens, and the substitution map to carry the definition's
 * non-breaking hyphens and spaces into the usage text.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
    using Symenex.DocumentAnalysis.Core.Common;
    using static Symenex.DocumentAnalysis.Core.Common.Helpers.WordML;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Helpers;
    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.DocumentAnalysis.Core.Subjects.Instances;
    using Symenex.NaturalLanguageProcessor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class AbbreviationHelpers
    {
        /// <summary>
        /// The source text is a copy of sourceText, or an empty list when it is null. The display
        /// text falls back to sourceText, and it stays unset if both are null.
        /// </summary>
        internal static ITokenResult CreateTokenResult(
            IEnumerable<IToken> sourceText, 
            IEnumerable<ISubject> instances, 
            string groupName,
            IAbbreviationDefinition definition = null,
            IEnumerable<IToken> displayText = null,
            bool doSplitScreen = false)
        {
            ITokenResult result = new TokenResult(
                sourceText == null ? new List<IToken>() : new List<IToken>(sourceText), groupName);

            result.SetDisplayText(displayText ?? sourceText);

            // Split screen nests each instance as a child result. Otherwise AddInstances appends
            // the instances as further text sources, and because its default splitScreen is true,
            // the first text source ends up anchored.
            if (doSplitScreen)
            {
                result.AddInstancesAsChildren(instances, definition);
            }
            else
            {
                result.AddInstances(instances, definition);
            }

            return result;
        }

        /// <summary>
        /// Returns pluralized WordML only when the instance form has the Plural flag and the
        /// instance's last token differs, ignoring case, from the definition's last token. Every
        /// other case returns null, so callers store no markup; this includes any null argument and
        /// an empty instance, definition or replacement list.
        /// </summary>
        internal static string GetReplacementMarkupForTokens(
            InstanceFormKind instanceForm,
            IEnumerable<IToken> instanceTokens,
            IEnumerable<IToken> definitionTokens,
            IEnumerable<IToken> replacementTokens)
        {
            if (instanceTokens != null && definitionTokens != null && replacementTokens != null &&
                instanceForm.HasFlag(InstanceFormKind.Plural))
            {
                IToken instanceLast = instanceTokens.LastOrDefault();
                List<IToken> definitionTokensList = definitionTokens.ToList();
                if (definitionTokensList.Count > 0)
                {
                    IToken definitionLast = definitionTokensList[definitionTokensList.Count - 1];
                    if (instanceLast != null && definitionLast != null &&
                        !string.Equals(instanceLast.Text, definitionLast.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        // Apply markup to replacement tokens
                        List<IToken> replacementTokensList = replacementTokens.ToList();
                        if (replacementTokensList.Count > 0)
                        {
                            Paragraph replacementParagraph = new Paragraph(replacementTokensList);

                            // Add the final 's' if needed
                            if (!(replacementTokensList[replacementTokensList.Count - 1].Text?.EndsWith("s") ?? false) &&
                                replacementParagraph.Runs != null && replacementParagraph.Runs.Length > 0)
                            {
                                // The s goes onto the last run without new formatting, so it keeps
                                // that run's look. It is skipped when the last replacement token
                                // already ends in a lowercase s or there are no runs. Example:
                                // instance ending Units, definition ending Unit and replacement
                                // CPU gives CPUs.
                                replacementParagraph.Runs[replacementParagraph.Runs.Length - 1].AppendTextNoFormatting("s");
                            }

                            return replacementParagraph.ToXml();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list: the replacement tokens, then the instance's opening delimiter, its
        /// comment tokens and the matching closing delimiter when the instance has an inline
        /// comment. Without a comment the result is a plain copy. instanceTokens must be non-empty,
        /// because the comment lookup calls First and Last on it.
        /// </summary>
        internal static IEnumerable<IToken> GetAbbreviationDefinitionReplacementTokens(
            IEnumerable<IToken> instanceTokens,
            IEnumerable<IToken> replacementTokens)
        {
            List<IToken> result = new List<IToken>(replacementTokens);
            IEnumerable<IToken> commentTokens = GetCommentFromDefinitionInstance(instanceTokens);
            if (commentTokens.Count() > 0)
            {
                IToken commentDelimiter = SubjectHelpers.GetTokensWithCategory(instanceTokens, "InlineAbbreviationCommentDelimiter").First();
                // Repeats the search in GetCommentFromDefinitionInstance. It takes the first
                // inline abbreviation delimiter for which FindMatchingDelimiter, given the comment
                // delimiter, returns null.
                ISequentialToken abbreviationStart = SequentialTokenHelper.FindNextTokenWhere(
                    x => x.HasCategory("InlineAbbreviationDelimiter") &&
                         SequentialTokenHelper.FindMatchingDelimiter(x, commentDelimiter as ISequentialToken, int.MaxValue, true) == null,
                    instanceTokens.First() as ISequentialToken,
                    instanceTokens.Last() as ISequentialToken);

                var abbreviationEnd = SequentialTokenHelper.FindMatchingDelimiter(abbreviationStart, null, int.MaxValue, true);

                // The delimiters are the instance's own tokens, so the comment is wrapped exactly
                // as it was written in the instance.
                result.Add(abbreviationStart);
                result.AddRange(commentTokens);
                result.Add(abbreviationEnd);
            }
            return result;
        }

        /// <summary>
        /// Finds the comment delimiter and the abbreviation's closing delimiter. Of the tokens
        /// between them, it keeps only those in the InlineAbbreviationComment category.
        /// </summary>
        internal static IEnumerable<IToken> GetCommentFromDefinitionInstance(IEnumerable<IToken> tokens)
        {
            ISequentialToken commentDelimiter = SequentialTokenHelper.FindNextTokenWhere(
                x => x.HasCategory("InlineAbbreviationCommentDelimiter"),
                tokens.First() as ISequentialToken,
                tokens.Last() as ISequentialToken);

            var abbreviationStart = SequentialTokenHelper.FindNextTokenWhere(
                x => x.HasCategory("InlineAbbreviationDelimiter") &&
                     SequentialTokenHelper.FindMatchingDelimiter(x, commentDelimiter, int.MaxValue, true) == null,
                tokens.First() as ISequentialToken,
                tokens.Last() as ISequentialToken);

            var abbreviationEnd = SequentialTokenHelper.FindMatchingDelimiter(abbreviationStart, null, int.MaxValue, true);

            // The category filter is deferred, so it runs again on each enumeration.
            // GetAbbreviationDefinitionReplacementTokens enumerates it twice: once for Count and
            // once for AddRange.
            return from innerToken in
            SequentialTokenHelper.GetTokensInBetween(commentDelimiter, abbreviationEnd)
                   where innerToken.HasCategory("InlineAbbreviationComment")
                   select innerToken;
        }

        /// <summary>
        /// When the plural check yields markup, the pluralized abbreviation goes under the
        /// AbbreviationInstance key and the instance's own description tokens under the
        /// AbbreviationDescriptionInstance key. A null definition or description makes the markup
        /// null, and then nothing is stored.
        /// </summary>
        internal static void ApplyMarkupsForDescriptionInstance(
            IAbbreviationDescriptionInstance descriptionInstance, 
            ITokenResult tokenResult,
            IAbbreviationDefinition definition)
        {
            if (descriptionInstance != null)
            {
                // GetLastTokenResultPhrase prefers the last child. The markups therefore land on
                // whatever the calling extension method attached most recently, provided
                // AddInstances works on a result with no children.
                ITokenResultPhrase tokenResultPhrase = tokenResult.GetLastTokenResultPhrase();
                if (tokenResultPhrase != null)
                {
                    string xml1 = GetReplacementMarkupForTokens(
                        descriptionInstance.InstanceForm,
                        descriptionInstance.Tokens,
                        definition?.Description?.Tokens,
                        new Abbreviation.EnumerableDelimiterlessAbbreviation(definition?.Abbreviation?.Tokens));

                    if (xml1 != null)
                    {
                        tokenResultPhrase.FixMarkups =
                            tokenResultPhrase.FixMarkups ?? new Dictionary<int, string>();
                        // Dictionary.Add throws if the key already exists, so each phrase can
                        // receive these markups only once.
                        tokenResultPhrase.FixMarkups.Add(
                            (int)AbbreviationResultType.AbbreviationInstance,
                            xml1);

                        tokenResultPhrase.FixMarkups.Add(
                            (int)AbbreviationResultType.AbbreviationDescriptionInstance,
                            new Paragraph(descriptionInstance.Tokens).ToXml());
                    }
                }
            }
        }

        /// <summary>
        /// Stores three markups: the definition's abbreviation, the definition's description and
        /// the usage tokens. The first two are each followed by the instance's inline comment, if
        /// any, and the usage tokens carry the definition's non-breaking characters. definition,
        /// its Abbreviation and its Description are dereferenced without checks.
        /// </summary>
        internal static void ApplyMarkupsForDefinitionInstance(
            IDefinitionUsageInstance definitionInstance,
            ITokenResult tokenResult,
            IAbbreviationDefinition definition)
        {
            if (definitionInstance != null)
            {
                ITokenResultPhrase tokenResultPhrase = tokenResult.GetLastTokenResultPhrase();
                if (tokenResultPhrase != null)
                {
                    AbbreviationDelimiterless adl =
                        new AbbreviationDelimiterless(definition.Abbreviation.Tokens);

                    bool last1_HasWhiteSpaceAfter = adl.Tokens.Last().HasWhiteSpaceAfter;
                    // Setting the flag gives the last abbreviation token trailing whitespace in
                    // the XML before any appended delimiter. Both Paragraph XMLs must be built
                    // before the flag is restored, or the setting would not take effect.
                    adl.Tokens.Last().HasWhiteSpaceAfter = true;

                    List<IToken> xml2 = GetAbbreviationDefinitionReplacementTokens(
                        definitionInstance.Tokens, adl.Tokens)?.ToList();
                    List<IToken> xml4 = GetAbbreviationDefinitionReplacementTokens(
                        definitionInstance.Tokens, definition.Description.Tokens)?.ToList();

                    string abbreviationXml = new Paragraph(xml2).ToXml();
                    string descriptionXml = new Paragraph(xml4).ToXml();

                    // Puts the flag back, leaving the token as it was before this method ran.
                    adl.Tokens.Last().HasWhiteSpaceAfter = last1_HasWhiteSpaceAfter;

                    if (xml2 != null && xml4 != null)
                    {
                        tokenResultPhrase.FixMarkups =
                            tokenResultPhrase.FixMarkups ?? new Dictionary<int, string>();
                        tokenResultPhrase.FixMarkups.Add(
                            (int)AbbreviationResultType.AbbreviationInstance,
                            abbreviationXml);
                        tokenResultPhrase.FixMarkups.Add(
                            (int)AbbreviationResultType.AbbreviationDescriptionInstance,
                            descriptionXml);

                        IEnumerable<IToken> replacementTokens;
                        // Usage tokens are remapped only when the definition has non-breaking
                        // categories. Tokens found in the map are swapped for their definition
                        // counterparts, and all others pass through, so an empty map leaves the
                        // usage text as written.
                        if (definition.Tokens.Any(x => x.HasCategory(NonBreakingCategories)))
                        {
                            var substitutions = GetNonBreakingSubstitutions(definitionInstance, definition);

                            replacementTokens = definitionInstance.Tokens.Select(
                                x => 
                                {
                                    IToken value;
                                    return substitutions.TryGetValue(x, out value) ? value : x;
                                }).ToList();
                        }
                        else
                        {
                            replacementTokens = definitionInstance.Tokens;
                        }

                        tokenResultPhrase.FixMarkups.Add(
                            (int)AbbreviationResultType.UsageInstance,
                            new Paragraph(replacementTokens).ToXml());
                    }
                }
            }
        }

        /// <summary>
        /// Maps usage-instance tokens to the definition tokens that carry NonBreakingHyphen or
        /// HasNonBreakingSpaceAfter. The map is empty when either argument is null or the
        /// definition has neither category.
        /// </summary>
        internal static IDictionary<IToken, IToken> GetNonBreakingSubstitutions(
            IDefinitionUsageInstance definitionInstance, 
            IAbbreviationDefinition definition)
        {
            var nonBreakingSubstitutions = new Dictionary<IToken, IToken>();
            if (!(definitionInstance == null ||
                definition == null ||
                definition.Tokens.Any(x => x.HasCategory(NonBreakingCategories)) == false))
            {
                var comparer = new SequentialTokenPlusEqualityComparer(
                    true, 
                    true);

                var instanceDescription = definitionInstance.Description.Tokens.ToList();
                // Delimiter tokens are dropped only from the instance abbreviation, so that it
                // lines up position by position with definition.Abbreviation.Tokens.
                var instanceAbbreviation = definitionInstance.Abbreviation.Tokens.Where(
                    x => !x.HasCategory("InlineAbbreviationDelimiter")).ToList();

                var definitionDescription = definition.Description.Tokens.ToList();
                var definitionAbbreviation = definition.Abbreviation.Tokens.ToList();

                // A section is compared only when both lists have the same count; otherwise it is
                // skipped without clearing anything. Example: two matching three-token
                // descriptions where the definition's second token has NonBreakingHyphen give one
                // entry, instance token 2 mapped to definition token 2.
                if (instanceDescription.Count() == definitionDescription.Count())
                {
                    for (var i = 0; i < instanceDescription.Count(); i++)
                    {
                        if (!comparer.Equals(
                            definitionDescription[i] as ISequentialTokenPlus, 
                            instanceDescription[i] as ISequentialTokenPlus))
                        {
                            // The definition does not match the instance,
                            // so invalidate the substitution and move on.
                            nonBreakingSubstitutions.Clear();
                            return nonBreakingSubstitutions;
                        }

                        if (definitionDescription[i].HasCategory("NonBreakingHyphen"))
                        {
                            // Both checks write the same pair, so a token with both categories
                            // still gets one entry.
                            nonBreakingSubstitutions[instanceDescription[i]] = definitionDescription[i];
                        }

                        if (definitionDescription[i].HasCategory("HasNonBreakingSpaceAfter"))
                        {
                            nonBreakingSubstitutions[instanceDescription[i]] = definitionDescription[i];
                        }
                    }
                }

                if (instanceAbbreviation.Count() == definitionAbbreviation.Count())
                {
                    for (var i = 0; i < instanceAbbreviation.Count(); i++)
                    {
                        if (!comparer.Equals(
                            definitionAbbreviation[i] as ISequentialTokenPlus, 
                            instanceAbbreviation[i] as ISequentialTokenPlus))
                        {
                            // The definition does not match the instance,
                            // so invalidate the substitution and move on.
                            nonBreakingSubstitutions.Clear();
                            // A mismatch here also discards the entries collected from the
                            // description above.
                            return nonBreakingSubstitutions;
                        }

                        if (definitionAbbreviation[i].HasCategory("NonBreakingHyphen"))
                        {
                            nonBreakingSubstitutions[instanceAbbreviation[i]] = definitionAbbreviation[i];
                        }

                        if (definitionAbbreviation[i].HasCategory("HasNonBreakingSpaceAfter"))
                        {
                            nonBreakingSubstitutions[instanceAbbreviation[i]] = definitionAbbreviation[i];
                        }
                    }
                }
            }

            return nonBreakingSubstitutions;
        }

        /// <summary>
        /// The token categories that indicate the presence of non-breaking characters in
        /// an abbreviation definition.
        /// </summary>
        internal static HashSet<string> NonBreakingCategories = new HashSet<string>
        {
            "NonBreakingHyphen",
            "HasNonBreakingSpaceAfter",
        };
    }
}
