using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Base class for the authorities micro-engines.
    /// </summary>
    public abstract class MicroEngineDetectAuthoritiesBase : AEngine
    {
        /// <summary>
        /// Merges the TOA tags (found in the document) with the detected citations.
        /// </summary>
        /// <param name="tokenResultsMatchCollection">Matches from the detect authorities engine.</param>
        /// <param name="resultsAuthorityType">The type of the results authority.</param>
        /// <param name="document">The document.</param>
        protected void MergeTaCodeResults(List<TokenResult> tokenResultsMatchCollection,
            EAuthorityType resultsAuthorityType, MicroEngineDocument<SequentialTokenPlus> document)
        {
            // Each tag list is merged in turn against the same results list. A result removed by
            // one list is no longer seen by the lists after it.
            MergeTaCodeResults(tokenResultsMatchCollection, document.Matches.TaCodeCitations, document);
            MergeTaCodeResults(tokenResultsMatchCollection, document.Matches.TaCodeLegislation, document);
            MergeTaCodeResults(tokenResultsMatchCollection, document.Matches.TaCodeRules, document);
            MergeTaCodeResults(tokenResultsMatchCollection, document.Matches.TaCodeCustom, document);
        }

        /// <summary>
        /// Merges the TOA tags (found in the document) with the detected citations.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="taCodeResults">The ta code results.</param>
        /// <param name="document">The document.</param>
        protected void MergeTaCodeResults(List<TokenResult> results, List<TokenResult> taCodeResults, MicroEngineDocument<SequentialTokenPlus> document)
        {
            // Nothing is merged unless both lists have entries.
            if (results == null || results.Count == 0 || taCodeResults == null || taCodeResults.Count == 0) return;

            // The loops run over copies, so removing from results inside them does not break the
            // enumeration. A removed result is still compared with the remaining tags, though.
            var taCodeResultsList = taCodeResults.ToList();
            foreach (var result in results.ToList())
                foreach (var taCodeResult in taCodeResultsList)
                {
                    if (!result.TokensOverlap(taCodeResult)) continue;
                    if (taCodeResult.TaCodeAdjacent)
                    {
                        // A tag that fully covers the detected citation takes its place, and the
                        // tag is marked as matched. A partial overlap keeps the detection, which
                        // for an adjacent tag takes on the tag's data, and the tag is flagged as
                        // superseded.
                        if (taCodeResult.Subsumes(result))
                        {
                            //Remove.
                            results.Remove(result);
                            taCodeResult.IsTaCodeResultUnmatched = false;
                        }
                        else
                        {
                            ApplyTaFieldCodeDataToResult(result, taCodeResult);
                            taCodeResult.IsTaCodeResultSuperceded = true;
                        }
                    }
                    else
                    {
                        if (taCodeResult.Subsumes(result))
                        {
                            //Remove.
                            results.Remove(result);
                            taCodeResult.IsTaCodeResultUnmatched = false;
                        }
                        else
                        {
                            taCodeResult.IsTaCodeResultSuperceded = true;
                        }
                    }
                }
        }

        /// <summary>
        /// Applies the TA field code data (longform, shortform, type) from the TOA markup to the resulting parsed citation.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="taCodeResult">The ta code result.</param>
        protected static void ApplyTaFieldCodeDataToResult(TokenResult result, TokenResult taCodeResult)
        {
            result.TableOfAuthoritiesCategory = taCodeResult.TableOfAuthoritiesCategory;
            result.TaCodeLongForm = taCodeResult.TaCodeLongForm;
            result.TaCodeShortForm = taCodeResult.TaCodeShortForm;
            result.CitationForm = taCodeResult.CitationForm;
            result.Text = taCodeResult.Text;
            result.TaCodeAdjacent = taCodeResult.TaCodeAdjacent;
            // After this copy the result counts as matched, whatever the tag's own flag says.
            result.IsTaCodeResultUnmatched = false;
            result.MessageTitle = taCodeResult.MessageTitle;
            result.Message = taCodeResult.Message;
            result.GroupNameId = taCodeResult.GroupNameId;
            result.GroupName = taCodeResult.GroupName;
            result.EngineName = taCodeResult.EngineName;
        }

        /// <summary>
        /// Applies the TA field code data (longform, shortform, type) that applies to an unmatched TA field code.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="taFieldCode">The ta field code.</param>
        /// <param name="document">The document.</param>
        /// <param name="preferencesWordCategoryToAuthorityType">Dictionary mapping of Word Authority TA categories to System Authority EAuthorityType</param>
        /// <param name="isTaCodeAdjacent">Boolean indicating whether the result is associated with an adjacent TA field code.</param>
        protected static void ApplyTaFieldCodeDataToResult(TokenResult result, TaFieldCode taFieldCode,
            MicroEngineDocument<SequentialTokenPlus> document,
            Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType, bool isTaCodeAdjacent)
        {
            //At this point, you have a tag, but no match, so resolve the long and shortforms of the tag.
            //You need to be careful when resulting token start and ends with spaces in the comparison (trim them)

            //1. Because of the field code selection on the Word Interface, there may or may not be both a longform and shortform.
            var shortForm = taFieldCode.ShortForm;
            var longForm = taFieldCode.LongForm;
            // A tag with neither form gives nothing to resolve, so the result is left unchanged.
            if (longForm == null && shortForm == null) return;

            bool? tokenMatchesLongForm;
            var normalizedTokenText = NormalizeAuthorityString(result.Text);
            var normalizedShortForm = shortForm != null ? NormalizeAuthorityString(shortForm) : null;
            var normalizedLongForm = longForm != null ? NormalizeAuthorityString(longForm) : null;
            //1. Text matches longform
            if (normalizedLongForm != null && string.Equals(normalizedTokenText, normalizedLongForm, StringComparison.CurrentCultureIgnoreCase))
            {
                tokenMatchesLongForm = true;
            }
            //2. Text matches shortform
            else if (normalizedShortForm != null && string.Equals(normalizedTokenText, normalizedShortForm, StringComparison.CurrentCultureIgnoreCase))
            {
                tokenMatchesLongForm = false;
            }
            //3. Text doesn't match longform or shortform, but we know it overlaps the TaCode by virtue of being TaCode adjacent.  So, assume it is the full citation a long form can be built for.
            else if (isTaCodeAdjacent)
            {
                // When the text matches neither form but sits next to the tag, it is treated as
                // the long form whenever one exists, and otherwise as the short form.
                tokenMatchesLongForm = longForm != null;
            }
            else
            {
                // A non-adjacent result matching neither form is left unchanged.
                return;
            }

            // tokenMatchesLongForm has been set on every path that reaches this point, so the cast
            // cannot fail.
            if ((bool)tokenMatchesLongForm)
            {
                result.TaCodeLongForm = longForm;
                result.TaCodeShortForm = shortForm;
                result.MessageTitle = longForm;
                // A long-form match replaces the result text with the tag's exact long form, not
                // the detected text.
                result.Text = longForm;
                result.CitationForm = CitationForm.LongForm;
                result.TableOfAuthoritiesCategory = taFieldCode.Category;
            }
            else
            {
                result.TaCodeShortForm = shortForm;
                result.CitationForm = CitationForm.ShortForm;
                // For a short form, the display text and category come from the document's
                // long-form tag for that short form when one exists, and otherwise fall back to
                // the short form and this tag's category.
                var longFormFieldCode = document.AssociatedLongFormFieldCode(shortForm);
                if (longFormFieldCode != null)
                {
                    result.TaCodeLongForm = longFormFieldCode.LongForm;
                    result.MessageTitle = longFormFieldCode.LongForm;
                    result.Text = longFormFieldCode.LongForm;
                    result.TableOfAuthoritiesCategory = longFormFieldCode.Category;
                }
                else
                {
                    result.MessageTitle = shortForm;
                    result.Text = shortForm;
                    result.TableOfAuthoritiesCategory = taFieldCode.Category;
                }
            }
            // Group and engine are worked out again from the final category. A category that has
            // no entry in the preferences map resolves to None, which is the AUTH00000114 group.
            result.GroupNameId = CategoryToGroupNameId(result.TableOfAuthoritiesCategory, preferencesWordCategoryToAuthorityType);
            result.EngineName = CategoryToEngineName(result.TableOfAuthoritiesCategory, preferencesWordCategoryToAuthorityType);
        }

        /// <summary>
        /// Returns the appropriate GroupNameId as a function of the category that is passed in
        /// </summary>
        /// <param name="category">The TableOfAuthoritiesCategory</param>
        /// <param name="preferencesWordCategoryToAuthorityType">Dictionary mapping of Word Authority TA categories to System Authority EAuthorityType</param>
        protected static string CategoryToGroupNameId(int category, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
        {
            // This default holds for any authority type not listed below.
            var groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000114].GroupNameId;

            switch (WordAuthorityCategoryToAuthorityType(category, preferencesWordCategoryToAuthorityType))
            {
                case EAuthorityType.GenericCaseCitation:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000108].GroupNameId;
                    break;
                case EAuthorityType.Constitution:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000119].GroupNameId;
                    break;
                case EAuthorityType.GenericLegislation:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000120].GroupNameId;
                    break;
                case EAuthorityType.Custom:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000015].GroupNameId;
                    break;
                case EAuthorityType.Resource:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000136].GroupNameId;
                    break;
                case EAuthorityType.Journal:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000135].GroupNameId;
                    break;
                case EAuthorityType.Regulation:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000137].GroupNameId;
                    break;
                case EAuthorityType.Uncategorized:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000138].GroupNameId;
                    break;
                case EAuthorityType.GenericRule:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000139].GroupNameId;
                    break;
                case EAuthorityType.None:
                    groupNameId = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000114].GroupNameId;
                    break;
            }
            return groupNameId;
        }

        /// <summary>
        /// Returns the appropriate Engine Name as a function of the category that is passed in
        /// </summary>
        /// <param name="category">The TableOfAuthoritiesCategory</param>
        /// <param name="preferencesWordCategoryToAuthorityType">Dictionary mapping of Word Authority TA categories to System Authority EAuthorityType</param>
        protected static string CategoryToEngineName(int category, Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
        {
            // The fallback here is a GroupNameId, not an EngineName. Only types without a case
            // below end up with it.
            var engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000114].GroupNameId;

            switch (WordAuthorityCategoryToAuthorityType(category, preferencesWordCategoryToAuthorityType))
            {
                case EAuthorityType.GenericCaseCitation:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000108].EngineName;
                    break;
                case EAuthorityType.Constitution:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000119].EngineName;
                    break;
                case EAuthorityType.GenericLegislation:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000120].EngineName;
                    break;
                case EAuthorityType.Custom:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000015].EngineName;
                    break;
                case EAuthorityType.Resource:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000136].EngineName;
                    break;
                case EAuthorityType.Journal:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000135].EngineName;
                    break;
                case EAuthorityType.Regulation:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000137].EngineName;
                    break;
                case EAuthorityType.Uncategorized:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000138].EngineName;
                    break;
                case EAuthorityType.GenericRule:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000139].EngineName;
                    break;
                case EAuthorityType.None:
                    engineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.AUTH00000114].EngineName;
                    break;
            }
            return engineName;
        }
        /// <summary>
        /// Converts a Word TableOfAuthoritiesCategory to the corresponding System EAuthorityType.
        /// </summary>
        /// <param name="category">The Word TableOfAuthoritiesCategory.</param>
        /// <param name="preferencesWordCategoryToAuthorityType">Dictionary mapping of Word Authority TA categories to System Authority EAuthorityType</param>
        /// <returns>A System EAuthorityType that corresponds to the value of the passed in Word Authority TA category.</returns>
        private static EAuthorityType WordAuthorityCategoryToAuthorityType(int category,
            Dictionary<int, EAuthorityType> preferencesWordCategoryToAuthorityType)
        {
            EAuthorityType returnValue;
            EAuthorityType foundValue;

            // The preferences map decides the type. Any category not in it is treated as None.
            returnValue = preferencesWordCategoryToAuthorityType.TryGetValue(category, out foundValue) ? foundValue : EAuthorityType.None;

            return returnValue;
        }

        /// <summary>
        /// Normalizes the inString by normalizing its spaces and hyphens, lowercasing it, and removing all the spaces. This, for example,
        /// can be used in the comparison of TOA tag strings to detected authroity token strings to address the situation such as the one that
        /// occures for cases when the tag string is "Ford Motor Co. v. Watermelon, 123 F11th 2222 (2022)" and the token string is
        /// "Ford Motor Co. v. Watermelon, 123 F.11th 2222 (2022)." Note that normalizing the spaces only would not work in this example
        /// as the token in this example contains the ". " form and not the " . " form.
        /// </summary>
        /// <param name="inString"></param>
        /// <returns>the normalized string</returns>
        protected static string NormalizeAuthorityString(string inString)
        {
            if (inString == null) return null;
            // Example: "F.11th 2222" and "F11th  2222" both become "f.11th2222" or "f11th2222"
            // with all spaces dropped. Periods are kept, so these two still differ.
            inString = Shared.GetNormalizedTextSpacesHyphensApostrophes(inString.ToLower());
            // Vertical tab (U+000B) is treated as a space so it is removed along with the spaces
            // below.
            inString = inString.Replace('\u000B', Characters.Space);
            return string.Concat((inString.Split(new[] { Characters.Space }, StringSplitOptions.RemoveEmptyEntries)));
        }

        /// <summary>
        /// Appends portions of the paragraph (taCodeTokenResult.HeadToken to resultToAppend.HeadToken or
        /// taCodeTokenResult.TailToken to resultToAppend.TailToken) to taCodeTokenResult.
        /// </summary>
        /// <param name="taCodeTokenResult">The existing TA Code Token Result.</param>
        /// <param name="resultToAppend">The token result of the token that is used to </param>
        /// <param name="appendToFront">if set to <c>true</c> [append to front].</param>
        /// <returns>
        /// A resulting TokenResult that is the result of the appends.
        /// </returns>
        /// <remarks>
        /// This member is needed to support the case where the TaCode token has a text that stops short of the
        /// entry that the buildForm (T10+) identifies.  For example: "Nat. Res. 41--1--102(18)(b)(ii)" where "Nat.
        /// Res." precedes the TaCode field and the TaCode field has
        /// "41--1--102(18)(b)(ii)" in its text. The member appends the missing text.
        /// </remarks>
        public static TokenResult AppendToTaCodeTokenResult(TokenResult taCodeTokenResult, TokenResult resultToAppend, bool appendToFront)
        {
            var textToAppend = (SequentialTokenPlus)(appendToFront ? resultToAppend.HeadToken : resultToAppend.TailToken);
            var edgeToken = (SequentialTokenPlus)(appendToFront ? taCodeTokenResult.HeadToken : taCodeTokenResult.TailToken);
            var tokens = new List<IToken>();
            // Walks from the outer edge of resultToAppend toward the tag's edge token, comparing
            // by paragraph offset. This assumes the tag's edge token lies on that walk in the same
            // paragraph, because the loop has no other way to stop.
            while (textToAppend.ParagraphCharacterOffset != edgeToken.ParagraphCharacterOffset)
            {
                tokens.Add(textToAppend);
                textToAppend = (SequentialTokenPlus)(appendToFront ? textToAppend.Next : textToAppend.Previous);
            }
            var otherEdgeToken = (SequentialTokenPlus)(appendToFront ? taCodeTokenResult.TailToken : taCodeTokenResult.HeadToken);
            while (edgeToken.ParagraphCharacterOffset != otherEdgeToken.ParagraphCharacterOffset)
            {
                tokens.Add(edgeToken);
                edgeToken = (SequentialTokenPlus)(appendToFront ? edgeToken.Next : edgeToken.Previous);
            }
            tokens.Add(edgeToken);
            // Tokens were collected from the tag backwards when appending at the tail, so
            // reversing puts them back in document order.
            if (!appendToFront) tokens.Reverse();

            // The new result covers the appended tokens and all of the tag's tokens. It keeps the
            // tag's data and is always marked adjacent and matched.
            return new TokenResult(tokens, taCodeTokenResult.GroupNameId,
                                                   taCodeTokenResult.MessageTitle, taCodeTokenResult.Message,
                                                   taCodeTokenResult.Severity)
            {
                TableOfAuthoritiesCategory = taCodeTokenResult.TableOfAuthoritiesCategory,
                TaCodeLongForm = taCodeTokenResult.TaCodeLongForm,
                TaCodeShortForm = taCodeTokenResult.TaCodeShortForm,
                CitationForm = taCodeTokenResult.CitationForm,
                Text = taCodeTokenResult.Text,
                TaCodeAdjacent = true,
                TaCodeOnLeft = taCodeTokenResult.TaCodeOnLeft,
                EngineName = taCodeTokenResult.EngineName,
                IsTaCodeResultUnmatched = false
            };
        }
    }
}
