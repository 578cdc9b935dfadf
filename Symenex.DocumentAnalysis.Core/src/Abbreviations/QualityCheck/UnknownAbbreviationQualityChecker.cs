/*
 * Records an abbreviation occurrence under the Unknown group, unless its text differs from the
 * definition's text or a hyphen touches it on either side. In those cases it returns null and adds
 * nothing.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal static class UnknownAbbreviationQualityChecker
    {
        private static InDescriptionAllowedZone InDescriptionAllowedZoneRule { get; } = new InDescriptionAllowedZone();

        internal static ITokenResult Check(IAbbreviationInstance instance, IAbbreviationDefinition subjectDefinition, IUsageQcState qcState)
        {
            //if next or previous tokens are hyphens, don't treat the instance as unknown.

            ISequentialToken first = instance.FirstToken as ISequentialToken;
            // The instance needs at least one token, and both end tokens must be sequential, since
            // Previous and Next are read from them below.
            ISequentialToken last = instance.Tokens.Last() as ISequentialToken;
            bool mismatchedCase = false;
            bool deHyphenatedMatch = false;
            string instanceTextWithOutSpaces = TokenHelper.GetCombinedText(instance.Tokens, " ");

            // Only text that is not all upper case is reduced to a singular form without
            // possessives before comparison; all-caps text is compared as written.
            if (instanceTextWithOutSpaces != instanceTextWithOutSpaces.ToUpper())
            {
                instanceTextWithOutSpaces = StringPluralization.RemovePossessivesAndSingularPlural(instanceTextWithOutSpaces);
                instanceTextWithOutSpaces = StringPluralization.Singularize(instanceTextWithOutSpaces);
            }
            // The false argument makes the comparison case-sensitive, so any difference in case or
            // spelling from the definition's text returns null.
            if (string.Compare(instanceTextWithOutSpaces, subjectDefinition.ToString(),false/*ignorecase*/) != 0)
            {
                mismatchedCase = true;
            }
            bool prevIsHyphen = (first.Previous != null) ? StringHelper.IsHyphen(first.Previous.Text) : false;
            bool nextIsHyphen = (last.Next != null) ? StringHelper.IsHyphen(last.Next.Text) : false;
            // Example: with 'anti', '-' and 'ABC' as separate tokens, the token before 'ABC' is a
            // hyphen, so that occurrence is not reported.
            if (prevIsHyphen || nextIsHyphen)
            {
                deHyphenatedMatch = true;
            }
            if (mismatchedCase || deHyphenatedMatch)
            {
                return null;
            }
            return qcState.AddResult(instance, EGroupName.Unknown, Properties.Resources.AbbreviationQCUnknown);
        }


    }
}
