/*
 * Builds one informational result from the tokens found with and without an accent, but only when
 * both forms occur. Callers fill the two lists in Instances and then call GetResult. The result
 * shows a token of the rarer form, picks its message by which form is more common, and lists every
 * collected token as its own text source.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Accents
{
    class AccentECResultBuilder
    {
        string accentInconsistencyGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.EditingMistakesAccents].GroupNameId;

        public Dictionary<InstanceCategory, List<IToken>> Instances = new Dictionary<InstanceCategory, List<IToken>>()
            {{ InstanceCategory.Accent, new List<IToken>()}, { InstanceCategory.NoAccent, new List<IToken>()}};

        public TokenResult GetResult()
        {
            int accentCount = Instances[InstanceCategory.Accent].Count();
            int noAccentCount = Instances[InstanceCategory.NoAccent].Count();
            string mainText = "";
            string instructionText = "";
            // A single form is consistent, so nothing is reported; this also keeps First() below
            // from running on an empty list.
            if (accentCount == 0 || noAccentCount == 0)
            {
                return null;
            }
            // The shown text comes from the less common form: with 3 accented and 1 unaccented
            // token, the unaccented one is shown with the more-accents message. On a tie the first
            // accented token is shown.
            if (accentCount > noAccentCount)
            {
                mainText = Instances[InstanceCategory.NoAccent].First().Text;
                instructionText = Properties.Resources.AccentECMoreAccents;
            }
            else if (noAccentCount > accentCount)
            {
                mainText = Instances[InstanceCategory.Accent].First().Text;
                instructionText = Properties.Resources.AccentECLessAccents;
            }
            else
            {
                mainText = Instances[InstanceCategory.Accent].First().Text;
                instructionText = Properties.Resources.AccentECEqual;
            }

            TokenResult tokenResult = new TokenResult(new List<IToken>(), accentInconsistencyGroup, "", "", TokenResultSeverity.Info);
            tokenResult.Message = instructionText;
            tokenResult.Text = mainText;

            // tokens is the Accent list itself, so after this call Instances[Accent] also holds
            // every unaccented token.
            List<IToken> tokens = Instances[InstanceCategory.Accent];
            tokens.AddRange(Instances[InstanceCategory.NoAccent]);
            foreach (var token in tokens)
            {
                tokenResult.AddToTextSources(new List<IToken>() { token });
            }
            return tokenResult;
        }
    }
}
