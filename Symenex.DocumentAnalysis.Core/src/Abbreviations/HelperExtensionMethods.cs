/*
 * Extension methods that attach abbreviation instances to token results, either as child results
 * or as extra text sources. After each attachment they have AbbreviationHelpers write fix markups
 * onto the newest phrase. Other methods classify instances: their result type, whether they are
 * the first in their collection or come after it, and whether they lie outside a table.
 * SetDisplayText chooses between WordML and plain text for a result's label, and
 * CopyWithRichTextPropertiesFrom copies a token along with its symbol and font settings.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
    using Symenex.DocumentAnalysis.Core.Common;
    using static Symenex.DocumentAnalysis.Core.Common.Helpers.WordML;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Subjects;
    using Symenex.DocumentAnalysis.Core.Subjects.Instances;
    using Symenex.NaturalLanguageProcessor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class HelperExtensionMethods
    {
        /// <summary>
        /// Requires at least one text source. Any instance whose first token id equals the lowest
        /// id of the first source is skipped, which keeps the result's own starting text out of its
        /// children.
        /// </summary>
        internal static void AddInstancesAsChildren(
            this ITokenResult tokenResult, 
            IEnumerable<ISubject> instances, 
            IAbbreviationDefinition definition = null,
            Comparison<ITokenResult> comparison = null,
            Predicate<ISubject> meetsCriteria = null)
        {
            if (instances != null &&
                tokenResult != null &&
                tokenResult.TextSources.Count > 0)
            {
                int tokenResultStartTokenId = tokenResult.TextSources[0].GetLowestTokenId();

                foreach (var instance in instances)
                {
                    if (instance != null && 
                        (meetsCriteria == null || meetsCriteria(instance)))
                    {
                        // The list is created once any instance passes the filter, even if that
                        // instance is then skipped, so Children can be empty but non-null.
                        if (tokenResult.Children == null)
                        {
                            tokenResult.Children = new List<ITokenResult>();
                        }

                        if (instance.FirstToken.Id != tokenResultStartTokenId)
                        {
                            // The child is added before the markups are applied.
                            // GetLastTokenResultPhrase descends into the last child, so the
                            // markups go onto this new child.
                            tokenResult.AddInstanceAsChild(instance);

                            // The UseAbbreviationDefinitionWith* results keep the formatting of the
                            // abbreviation and description in the instance instead of the definition
                            AbbreviationHelpers.ApplyMarkupsForDescriptionInstance(
                                instance as IAbbreviationDescriptionInstance, 
                                tokenResult,
                                definition);

                            AbbreviationHelpers.ApplyMarkupsForDefinitionInstance(
                                instance as IDefinitionUsageInstance, 
                                tokenResult,
                                definition);
                        }
                    }
                }

                // Anchor is true only if at least one child was added. An empty or null list gives
                // false.
                tokenResult.TextSources[0].Anchor = tokenResult.Children?.Count > 0;

                if (comparison != null && tokenResult.Children != null)
                {
                    // Sorting runs after all children are added and marked, so the final order
                    // comes from the comparison, not from the order of the instances.
                    tokenResult.Children.Sort(comparison);
                }
            }
        }

        /// <summary>
        /// Appends each qualifying instance's tokens as a new text source instead of a child. With
        /// no text sources the start id is -1, so only an instance starting at id -1 would be
        /// skipped for that reason. Instances with null or empty tokens are always skipped.
        /// </summary>
        internal static void AddInstances(
            this ITokenResult tokenResult, 
            IEnumerable<ISubject> instances, 
            IAbbreviationDefinition definition = null,
            bool splitScreen = true,
            Comparison<ITokenResult> comparison = null,
            Predicate<ISubject> meetsCriteria = null)
        {
            if (instances != null && tokenResult != null)
            {
                int tokenResultStartTokenId = tokenResult.TextSources.Count == 0 ? -1 : tokenResult.TextSources[0].GetLowestTokenId();

                foreach (var instance in instances)
                {
                    if (instance != null && 
                        (meetsCriteria == null || meetsCriteria(instance)))
                    {
                        if (instance.Tokens != null &&
                            instance.Tokens.Any() &&
                            instance.FirstToken.Id != tokenResultStartTokenId)
                        {
                            // The source is added before the markups so that
                            // GetLastTokenResultPhrase returns it. That holds only while the
                            // result has no children, since children take precedence.
                            tokenResult.AddToTextSources(new List<IToken>(instance.Tokens));

                            // The UseAbbreviationDefinitionWith* results keep the formatting of the
                            // abbreviation and description in the instance instead of the definition
                            AbbreviationHelpers.ApplyMarkupsForDescriptionInstance(
                                instance as IAbbreviationDescriptionInstance, 
                                tokenResult,
                                definition);

                            AbbreviationHelpers.ApplyMarkupsForDefinitionInstance(
                                instance as IDefinitionUsageInstance, 
                                tokenResult,
                                definition);
                        }
                    }
                }

                if (tokenResult.TextSources?.Count > 0)
                {
                    // splitScreen only sets the first source's anchor flag; it does not change how
                    // the instances are attached.
                    tokenResult.TextSources[0].Anchor = splitScreen;
                }
            }
        }

        /// <summary>
        /// The child shares the parent's GroupNameId and is typed by the concrete instance class;
        /// any other class leaves Type unset. If the parent has no Children list, the child is
        /// returned but not attached, which is why AddInstancesAsChildren creates the list first.
        /// </summary>
        internal static ITokenResult AddInstanceAsChild(this ITokenResult tokenResult, ISubject instance)
        {
            if (tokenResult != null && instance != null)
            {
                ITokenResult instanceTextSearchResult = 
                    new TokenResult(new List<IToken>(instance.Tokens), tokenResult.GroupNameId);

                if (instance is AbbreviationInstance)
                {
                    instanceTextSearchResult.Type = (int)AbbreviationResultType.AbbreviationInstance;
                }
                else if (instance is AbbreviationDescriptionInstance)
                {
                    instanceTextSearchResult.Type = (int)AbbreviationResultType.AbbreviationDescriptionInstance;
                }
                else if (instance is DefinitionUsageInstance)
                {
                    instanceTextSearchResult.Type = (int)AbbreviationResultType.UsageInstance;
                }

                tokenResult.Children?.Add(instanceTextSearchResult);
                return instanceTextSearchResult;
            }
            return null;
        }

        internal static bool IsOutsideOfTable(this ISubject tokenBag)
        {
            return SubjectHelpers.IsOutsideOfTable(tokenBag);
        }

        /// <summary>
        /// Runs copyFrom.CopyTo and then sets Symbol, FontEffect and FontStyle explicitly. Nothing
        /// happens if either token is null.
        /// </summary>
        internal static void CopyWithRichTextPropertiesFrom(
            this ISequentialTokenPlus copyTo, 
            ISequentialTokenPlus copyFrom)
        {
            if (copyTo != null && copyFrom != null)
            {
                copyFrom.CopyTo(copyTo);
                copyTo.Symbol = copyFrom.Symbol;
                copyTo.FontEffect = copyFrom.FontEffect;
                copyTo.FontStyle = copyFrom.FontStyle;
            }
        }

        /// <summary>
        /// Depends on the collection's order, because only the first instance is compared. A first
        /// instance at id 0 or below never counts. Example: first at 12 and queried at 12 gives
        /// true; queried at 40 gives false.
        /// </summary>
        internal static bool IsFirstInstance(
            this IBaseAbbreviationsInstanceCollection subjectInstanceSet, 
            ISubjectInstance instance)
        {
            if (subjectInstanceSet != null && 
                subjectInstanceSet.Instances != null &&
                instance != null &&
                subjectInstanceSet.Instances.Count > 0)
            {
                ISubjectInstance instance0 = subjectInstanceSet.Instances.First();
                return instance0.LowestTokenId > 0 &&
                    instance0.LowestTokenId == instance.LowestTokenId;
            }
            return false;
        }

        /// <summary>
        /// Needs at least two instances. It is true when the queried instance starts after the
        /// first one, e.g. first at 12 and queried at 40. The first instance itself gives false.
        /// </summary>
        internal static bool AppearsAfterFirstInstance(
            this IBaseAbbreviationsInstanceCollection subjectInstanceSet,
            ISubjectInstance instance)
        {
            if (subjectInstanceSet != null &&
                subjectInstanceSet.Instances != null &&
                instance != null &&
                subjectInstanceSet.Instances.Count > 1)
            {
                ISubjectInstance instance0 = subjectInstanceSet.Instances.First();
                return instance0.LowestTokenId > 0 &&
                    instance0.LowestTokenId < instance.LowestTokenId;
            }
            return false;
        }

        /// <summary>
        /// A null displayText leaves the result untouched. Rich text is stored as WordML and
        /// flagged; plain text is stored as combined token text, and TextIsWordML is not changed in
        /// that branch.
        /// </summary>
        internal static void SetDisplayText(this ITokenResult tokenResult, IEnumerable<IToken> displayText)
        {
            if (displayText != null)
            {
                Paragraph displayParagraph = new Paragraph(displayText);
                if (displayParagraph.IsRichText)
                {
                    tokenResult.Text = displayParagraph.ToXml();
                    tokenResult.TextIsWordML = true;
                }
                else
                {
                    tokenResult.Text = TokenHelper.GetCombinedText(displayText);
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as the Type assignment in AddInstanceAsChild. Null or any other
        /// class gives Unknown.
        /// </summary>
        internal static AbbreviationResultType GetInstanceAbbreviationType(this ISubjectInstance source)
        {
            if (source != null)
            {
                if (source is AbbreviationInstance)
                {
                    return AbbreviationResultType.AbbreviationInstance;
                }
                if (source is AbbreviationDescriptionInstance)
                {
                    return AbbreviationResultType.AbbreviationDescriptionInstance;
                }
                if (source is DefinitionUsageInstance)
                {
                    return AbbreviationResultType.UsageInstance;
                }
            }

            return AbbreviationResultType.Unknown;
        }
    }
}
