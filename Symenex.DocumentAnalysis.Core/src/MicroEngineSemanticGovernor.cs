/*
 * Lowers the expression level of one side of each overlapping target/suppressor pair in the
 * response document whose Id is 0, following the configured suppression rules. Think runs the
 * rules once. It then adds simple person names that occur inside strong person names, and when any
 * are added it re-registers the names and runs the rules a second time. ApplyRules narrows each
 * rule's units by token count, EpistasisIntersection decides which side of each pair loses, and
 * SetMessage with UpdateMessage attaches rule messages to the units. Both passes use the location
 * texts gathered before the first one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.PersonsName;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    public class MicroEngineSemanticGovernor : AEngine
    {
        // Fields.
        private static readonly int NewLineLength = Environment.NewLine.Length;

        // Methods.
        public override void Think
        (
            SoftResponse                                rawResponse,
            PreferencesPlus                             preferences
        )
        {
            // The cast assumes the response is a MicroEngineResponse<SequentialTokenPlus>; any
            // other SoftResponse type throws InvalidCastException here.
            foreach (MicroEngineDocument<SequentialTokenPlus> document in ((MicroEngineResponse<SequentialTokenPlus>)rawResponse).Documents)
            {
                // Only documents whose Id is 0 are processed; all others pass through unchanged.
                if (document.Id == 0)
                {
                    DocumentMatchSet matches = document.Matches;
                    // Location texts are gathered once, before any rule changes levels, and the
                    // second pass reuses the same set; only the
                    // LongerOrSuppressorIfNotMeetAsAddress strategy reads it.
                    HashSet<string> foundAddresses = matches.Locations.AsTexts();
                    // First pass: rules flagged NotForTheFirstRun are skipped.
                    ApplyRules(matches, foundAddresses, true);

                    //Because sophisticated Lexers remove First and Last names not tangential to a greater entity like the Triggers, then we put them back later
                    if (ApplyCustomLogicForSimpleNames(rawResponse, document))
                    {
                        // The second pass runs every rule, including those flagged
                        // NotForTheFirstRun, so rules without the flag run again and their factors
                        // can be applied a second time to the same units.
                        ApplyRules(matches, foundAddresses, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when at least one simple name was appended to PersonNames and the
        /// names were re-registered; Think uses that result to decide on the second rule pass.
        /// </summary>
        private bool ApplyCustomLogicForSimpleNames(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document)
        {
            // Both lists must be non-empty: without simple names there is nothing to add, and
            // without person names there is nothing to match the simple names against.
            if (document.Matches.PersonSimpleNames == null
                || document.Matches.PersonSimpleNames.Count == 0)
            {
                return false;
            }

            if (document.Matches.PersonNames == null
                || document.Matches.PersonNames.Count == 0)
            {
                return false;
            }

            var isAffected = false;

            // Only person names at or above the governor's threshold expression level count, so
            // names that the first pass pushed below the threshold cannot pull their simple names
            // back in.
            var foundPersonsNamesWithThresholdValues =
                document.Matches.PersonNames.Where(x => x.ExpressionLevel >= MicroDictionaries.GovernorRules.ThresholdExpressionLevel)
                .ToList()
                .AsTexts();

            if (foundPersonsNamesWithThresholdValues.Count == 0)
            {
                return false;
            }

            foreach (var simple in document.Matches.PersonSimpleNames)
            {
                // The simple name unit itself is appended, with its own expression level, whenever
                // ContainsAsSeparateWords finds its text among the threshold name texts.
                if (foundPersonsNamesWithThresholdValues.ContainsAsSeparateWords(simple.Text))
                {
                    document.Matches.PersonNames.Add(simple);

                    isAffected = true;
                }
            }

            if (isAffected)
            {
                // The enlarged list is registered, so the added simple names become part of the
                // response's person names before the second rule pass.
                MicroEnginePersonsName.RegisterPersonNames(response, document, document.Matches.PersonNames);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Runs the suppression rules in their listed order, and each rule sees the levels left by
        /// the ones before it. A length bound of 0 means that bound is not applied.
        /// </summary>
        private static void ApplyRules
        (
            DocumentMatchSet                            matches,
            HashSet<string>                             foundAddresses,
            bool                                        isFirstTimeRun
        )
        {
            foreach (var rule in MicroDictionaries.GovernorRules.SuppressionRules)
            {
                if (isFirstTimeRun && rule.NotForTheFirstRun)
                {
                    continue;
                }

                // The match set is indexed by the rule's target and suppressor keys, which gives
                // the units of those kinds.
                IReadOnlyCollection<ISemanticUnit> targets = matches[rule.Targets];
                IReadOnlyCollection<ISemanticUnit> suppressors = matches[rule.Suppressors];
                // For example, MinimumTargetLength 2 with MaximumTargetLength 3 keeps only targets
                // of two or three tokens, and with both at 0 every target stays; suppressors are
                // narrowed the same way below.
                if (rule.MinimumTargetLength != 0)
                {
                    targets = targets.Where(t => t.Tokens.Count >= rule.MinimumTargetLength).ToList();
                }
                if (rule.MaximumTargetLength != 0)
                {
                    targets = targets.Where(t => t.Tokens.Count <= rule.MaximumTargetLength).ToList();
                }
                if (rule.MinimumSuppressorLength != 0)
                {
                    suppressors = suppressors.Where(s => s.Tokens.Count >= rule.MinimumSuppressorLength).ToList();
                }
                if (rule.MaximumSuppressorLength != 0)
                {
                    suppressors = suppressors.Where(s => s.Tokens.Count <= rule.MaximumSuppressorLength).ToList();
                }

                // If either narrowed collection is empty, EpistasisIntersection returns without
                // touching anything for this rule.
                EpistasisIntersection(targets, suppressors, rule, foundAddresses);
            }
        }

        /// <summary>
        /// suppressorWins is true when the caller lowered the target, false when it lowered the
        /// suppressor, and null on a tie with no change. The rule's message texts come from the
        /// first MessageRule whose Targets and Suppressors equal the rule's; without one, both
        /// messages stay as they are.
        /// </summary>
        private static void SetMessage(SuppressionRule rule, ISemanticUnit target, ISemanticUnit suppressor, bool? suppressorWins)
        {
            const bool stringIsReturned = true;            
            MessageRule messageRule = MicroDictionaries.GovernorRules.MessageRules.FirstOrDefault(r => r.Targets == rule.Targets && r.Suppressors == rule.Suppressors);
            if (messageRule == null)
            {
                return;
            }

            // A null message becomes empty, and a non-empty one gets a trailing newline that
            // UpdateMessage either builds on or strips again; both units get this step even when
            // no text follows.
            suppressor.Message = suppressor.Message == null ? string.Empty : suppressor.Message + Environment.NewLine;
            target.Message = target.Message == null ? string.Empty : target.Message + Environment.NewLine;
            string messageWin = null, messageLose = null;
            // Text is looked up only when suppressorWins is true (stringIsReturned is the constant
            // true) and the rule names a SuppressorWin key; the string comes from Resources for
            // Resources.Culture.
            if (suppressorWins != null && (bool)suppressorWins == stringIsReturned)
            {
                if (messageRule.SuppressorWin != null)
                {
                    messageWin = Resources.ResourceManager.GetString(messageRule.SuppressorWin, Resources.Culture);
                }
            }

            if (!String.IsNullOrEmpty(messageWin))
            {
                // Each unit's LexView fills the {suppressor} and {target} placeholders, and the
                // finished text goes on the suppressor's message.
                messageWin = messageWin.Replace("{suppressor}", suppressor.LexView).Replace("{target}", target.LexView);
                UpdateMessage(suppressor, messageWin);
            }
            if (!String.IsNullOrEmpty(messageLose))
            {
                messageLose = messageLose.Replace("{suppressor}", suppressor.LexView).Replace("{target}", target.LexView);
                UpdateMessage(target, messageLose);
            }
        }

        /// <summary>
        /// Relies on SetMessage having just appended a newline to a non-empty message. With newline
        /// "\r\n", message "A" becomes "A\r\n"; adding "B" gives "A\r\nB", while adding "A" again
        /// finds "A\r\n", so the separator is cut off and the message goes back to "A" instead of
        /// repeating the text.
        /// </summary>
        private static void UpdateMessage(ISemanticUnit unit, string additionalUnitMessage)
        {
            if (!unit.Message.Contains(additionalUnitMessage + Environment.NewLine))
            {
                unit.Message += additionalUnitMessage;
            }
            else
            {
                unit.Message = unit.Message.SubstringSafe(0, unit.Message.Length - NewLineLength);
            }
        }
        
        /// <summary>
        /// The cache built from both collections decides which targets are shared and which
        /// suppressors each target shares. The losing unit's ExpressionLevel is multiplied by
        /// SuppressionFactor, so factor 0.5 on level 0.8 gives 0.4. Pairs are handled one by one,
        /// so a target can be scaled once for each of its suppressors.
        /// </summary>
        private static void EpistasisIntersection
        (
            IReadOnlyCollection<ISemanticUnit>          targets,
            IReadOnlyCollection<ISemanticUnit>          suppressors,
            SuppressionRule                             rule,
            HashSet<string>                             foundAddresses
        )
        {
            // A null or empty side means there are no pairs to resolve.
            if (suppressors == null || targets == null || suppressors.Count == 0 || targets.Count == 0)
            {
                return;
            }
            AnyIntersectionCache anyIntersection = new AnyIntersectionCache(targets, suppressors);

            IEnumerable<ISemanticUnit> sharedTargets = targets.Where(anyIntersection.IsShared);
            
            // Only pairs whose suppressor is also in the length-filtered set are resolved; the
            // hash set makes that test a lookup.
            var suppressorsHashSet = new HashSet<ISemanticUnit>(suppressors);

            foreach (ISemanticUnit target in sharedTargets)
            {
                IEnumerable<ISemanticUnit> semanticUnits = anyIntersection.GetSuppressors(target);

                foreach(var suppressorUnit in semanticUnits)
                {
                    if (!suppressorsHashSet.Contains(suppressorUnit))
                        continue;

                    // A WinStrategy string that matches no case leaves the pair untouched.
                    switch (rule.WinStrategy)
                    {
                        // null behaves like "Suppressor": the target always loses, whatever the
                        // token counts.
                        case null:
                            target.ExpressionLevel *= rule.SuppressionFactor;
                            SetMessage(rule, target, suppressorUnit, true);
                            break;

                        case "Suppressor":
                            target.ExpressionLevel *= rule.SuppressionFactor;
                            SetMessage(rule, target, suppressorUnit, true);
                            break;

                        // The longer unit wins and ties go to the suppressor. A 2-token suppressor
                        // lowers a 2-token target, but against a 3-token target the suppressor
                        // itself is lowered.
                        case "LongerOrSuppressor":                        
                            if (suppressorUnit.Tokens.Count >= target.Tokens.Count)
                            {
                                target.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, true);
                            }
                            else
                            {
                                suppressorUnit.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, false);
                            }
                            break;

                        // Length is compared strictly. On equal length, the suppressor loses if
                        // its tokens are found as separate words among the location texts;
                        // otherwise the target loses.
                        case "LongerOrSuppressorIfNotMeetAsAddress":
                            if (suppressorUnit.Tokens.Count > target.Tokens.Count)
                            {
                                target.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, true);
                            }
                            else if (suppressorUnit.Tokens.Count < target.Tokens.Count)
                            {
                                suppressorUnit.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, false);
                            }
                            else 
                            {
                                if (foundAddresses.ContainsAsSeparateWords(suppressorUnit.Tokens.ToList()))
                                {
                                    suppressorUnit.ExpressionLevel *= rule.SuppressionFactor;
                                    SetMessage(rule, target, suppressorUnit, false);
                                }
                                else
                                {
                                    target.ExpressionLevel *= rule.SuppressionFactor;
                                    SetMessage(rule, target, suppressorUnit, true);
                                }
                            }
                            break;

                        // A target with the TermUndefinedHasToBe category leaves both units
                        // unchanged and without messages; any other target is handled as in
                        // LongerOrSuppressor.
                        case "BothIfTargetContainsCategoryElseLongerOrSuppressor":
                            if (target.HasCategory("TermUndefinedHasToBe"))
                            {
                                break;
                            }
                            else if (suppressorUnit.Tokens.Count >= target.Tokens.Count)
                            {
                                target.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, true);
                            }
                            else
                            {
                                suppressorUnit.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, false);
                            }                        
                            break;

                        // On equal token counts neither level changes; the null passed to
                        // SetMessage only prepares the messages and adds no text.
                        case "LongerOrBoth":
                            if (suppressorUnit.Tokens.Count > target.Tokens.Count)
                            {
                                target.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, true);
                            }
                            else if (suppressorUnit.Tokens.Count < target.Tokens.Count)
                            {
                                suppressorUnit.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, false);
                            }
                            else 
                            {
                                SetMessage(rule, target, suppressorUnit, null);                            
                            }
                            break;

                        // Only equal-length pairs are touched, and the target loses.
                        case "SuppressorIfEquals":
                            if (suppressorUnit.Tokens.Count == target.Tokens.Count)
                            {
                                target.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, true);
                            }

                            break;

                        // The target loses when the suppressor has at least as many tokens; a
                        // shorter suppressor leaves the pair unchanged.
                        case "SuppressorIfEqualsOrLonger":
                            if (suppressorUnit.Tokens.Count >= target.Tokens.Count)
                            {
                                target.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, true);
                            }
                            break;

                        // The pair is skipped when the target has TermUndefinedHasToBe or is
                        // longer than the suppressor; continue moves to the next suppressor, which
                        // here has the same effect as break.
                        case "BothIfTargetContainsCategoryElseSuppressorIfEqualsOrLonger":
                            if (target.HasCategory("TermUndefinedHasToBe") 
                                || suppressorUnit.Tokens.Count < target.Tokens.Count)
                            {
                                continue;
                            }
                            target.ExpressionLevel *= rule.SuppressionFactor;
                            SetMessage(rule, target, suppressorUnit, true);
                            break;

                        // A longer suppressor lowers the target and a shorter one is lowered
                        // itself. On a tie, the suppressor's first token decides: if it has
                        // rule.RuleCategory the suppressor loses, otherwise the target does.
                        case "TargetIfEqualsAndSuppressorContainsCategoryOrLonger":
                            if (suppressorUnit.Tokens.Count > target.Tokens.Count)
                            {
                                target.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, true);
                            }
                            else if (suppressorUnit.Tokens.Count == target.Tokens.Count)
                            {
                                if (suppressorUnit.Tokens[0].HasCategory(rule.RuleCategory))
                                {
                                    suppressorUnit.ExpressionLevel *= rule.SuppressionFactor;
                                }
                                else
                                {
                                    target.ExpressionLevel *= rule.SuppressionFactor;
                                }
                                // SetMessage receives false in both tie outcomes, so no win text
                                // is added even when the target was lowered.
                                SetMessage(rule, target, suppressorUnit, false);
                            }
                            else
                            {
                                suppressorUnit.ExpressionLevel *= rule.SuppressionFactor;
                                SetMessage(rule, target, suppressorUnit, false);
                            }
                            break;
                    }
                }
            }
        }
    }
}
