/*
 * Recognizes citations to US state legislation in tokenized text.
 * DetectUsStateAuthoritiesSequenceMatchers turns each placeholder word in the supplied patterns,
 * such as ShorthandSectionNumber or UnofficialPublisher, into a token comparer, and falls back to
 * the base class for names it does not handle. DetectUsStateAuthoritiesMatcher runs matching with
 * those comparers. It first seeds its trigger tree from an optional act dictionary, whose name
 * category is what the StatuteName placeholder looks for, and then tags every matched token with
 * its matcher categories. DetectUsStateBlueBookMatcher also seeds state subject terms under the
 * category that the StateSubject placeholder expects.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations.US.US_State
{
    #region class DetectUsStateAuthoritiesSequenceMatchers
    /// <summary>
    /// Holds the pattern strings and maps each placeholder word in them to a comparer. Comparers
    /// reused across placeholders are static and built once, in the static constructor at the end
    /// of the class.
    /// </summary>
    internal class DetectUsStateAuthoritiesSequenceMatchers : ClauseSequenceMatcherBase
    {
        /// <summary>
        /// The list reference is stored as given and is not checked here; a null list only fails
        /// later, when Patterns is read.
        /// </summary>
        public DetectUsStateAuthoritiesSequenceMatchers(List<string> patterns, string patternSource)
        {
            _patterns = patterns;
            PatternSource = patternSource;
        }

        /// <summary>
        /// The null check runs on every read, so a matcher built with a null list throws
        /// ArgumentException the first time the base class asks for patterns. Each read also passes
        /// the list through SequenceMatcherBase.ReplaceQuotes rather than returning it as stored.
        /// </summary>
        protected override IEnumerable<string> Patterns
        {
            get
            {
                if (_patterns == null)
                {
                    throw new System.ArgumentException("null patterns list");
                }
                return SequenceMatcherBase.ReplaceQuotes(_patterns);
            }
        }

        protected override string PatternSource { get; }

        /// <summary>
        /// Builds the comparer for a literal word in a pattern. If the pattern word is one of
        /// StringHelper.HyphenStrings, any of those strings is accepted, so a pattern written with
        /// one hyphen form also matches the others. Any other word must equal the token text,
        /// ignoring case.
        /// </summary>
        protected override ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            return StringHelper.HyphenStrings.Contains(token.Text)
                ? new TokenComparerPlus(true, false, false, false, StringHelper.HyphenStrings.ToArray())
                : new TokenComparerPlus(token.Text, System.StringComparison.OrdinalIgnoreCase, false, false);
        }

        /// <summary>
        /// Tests the placeholder name against each known name in turn, ignoring case, so
        /// "statuteid" and "StatuteId" choose the same branch. The first match wins, and unknown
        /// names go to base.GetComparer with comparerCount unchanged.
        /// </summary>
        protected override ITokenComparerPlus GetComparer(ISequentialToken tokenCondition, int comparerCount)
        {
            ITokenComparerPlus comparer;
            List<ITokenComparerPlus> list;
            // Three parts in order: an Integer token, the literal ILCS, then another Integer. For
            // example, "735 ILCS 5" fits.
            if (string.Compare(tokenCondition.Text, "StatuteId", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                list = new List<ITokenComparerPlus>();
                list.Add(new TokenComparerPlus(false, new[] { "Integer" }));
                list.Add(new TokenComparerPlus(true, "ILCS"));
                list.Add(new TokenComparerPlus(false, new[] { "Integer" }));
                comparer = new GroupComparer(list);
            }
            else if (string.Compare(tokenCondition.Text, "ShorthandSectionNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Any one of these alternatives may match: a phone-number or insurance-number
                // token sequence, a single segment, or two to four segments joined only by hyphens
                // or only by dots. For example, "5-12-3" fits the three-segment hyphen group and
                // "12.4" fits the two-segment dot group. Separator kinds cannot be mixed within
                // one number.
                comparer = new AnyComparer(new List<ITokenComparerPlus>
                {
                    new TokenComparerPlus(false, "PhoneNumberUnitedStates", optional: Optional, sequence: true),
                    new TokenComparerPlus(false, "SocialInsuranceNumber", optional: Optional, sequence: true),
                    ShorthandSectionNumberSegmentComparer,
                    new GroupComparer(new List<ITokenComparerPlus>
                    {
                        ShorthandSectionNumberSegmentComparer,
                        HyphenComparer,
                        ShorthandSectionNumberSegmentComparer
                    }),
                    new GroupComparer(new List<ITokenComparerPlus>
                    {
                        ShorthandSectionNumberSegmentComparer,
                        HyphenComparer,
                        ShorthandSectionNumberSegmentComparer,
                        HyphenComparer,
                        ShorthandSectionNumberSegmentComparer
                    }),
                    new GroupComparer(new List<ITokenComparerPlus>()
                    {
                        ShorthandSectionNumberSegmentComparer,
                        HyphenComparer,
                        ShorthandSectionNumberSegmentComparer,
                        HyphenComparer,
                        ShorthandSectionNumberSegmentComparer,
                        HyphenComparer,
                        ShorthandSectionNumberSegmentComparer
                    }),
                    new GroupComparer(new List<ITokenComparerPlus>()
                    {
                        ShorthandSectionNumberSegmentComparer,
                        DotComparer,
                        ShorthandSectionNumberSegmentComparer
                    }),
                    new GroupComparer(new List<ITokenComparerPlus>()
                    {
                        ShorthandSectionNumberSegmentComparer,
                        DotComparer,
                        ShorthandSectionNumberSegmentComparer,
                        DotComparer,
                        ShorthandSectionNumberSegmentComparer
                    }),
                    new GroupComparer(new List<ITokenComparerPlus>()
                    {
                        ShorthandSectionNumberSegmentComparer,
                        DotComparer,
                        ShorthandSectionNumberSegmentComparer,
                        DotComparer,
                        ShorthandSectionNumberSegmentComparer,
                        DotComparer,
                        ShorthandSectionNumberSegmentComparer
                    })
                });
            }
            else if (string.Compare(tokenCondition.Text, "BlueBookShorthandSectionNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Same shape as ShorthandSectionNumber, but the separator accepts hyphens, a dot
                // or a colon, and may differ between positions, so "8:14.2" fits the three-segment
                // group. Groups go up to four segments.
                comparer = new AnyComparer(new List<ITokenComparerPlus>
                {
                    new TokenComparerPlus(false, "PhoneNumberUnitedStates", optional: Optional, sequence: true),
                    new TokenComparerPlus(false, "SocialInsuranceNumber", optional: Optional, sequence: true),
                    ShorthandSectionNumberSegmentComparer,
                    new GroupComparer(new List<ITokenComparerPlus>
                    {
                        ShorthandSectionNumberSegmentComparer,
                        BlueBookSectionNumberSeparatorComparer,
                        ShorthandSectionNumberSegmentComparer
                    }),
                    new GroupComparer(new List<ITokenComparerPlus>
                    {
                        ShorthandSectionNumberSegmentComparer,
                        BlueBookSectionNumberSeparatorComparer,
                        ShorthandSectionNumberSegmentComparer,
                        BlueBookSectionNumberSeparatorComparer,
                        ShorthandSectionNumberSegmentComparer
                    }),
                    new GroupComparer(new List<ITokenComparerPlus>()
                    {
                        ShorthandSectionNumberSegmentComparer,
                        BlueBookSectionNumberSeparatorComparer,
                        ShorthandSectionNumberSegmentComparer,
                        BlueBookSectionNumberSeparatorComparer,
                        ShorthandSectionNumberSegmentComparer,
                        BlueBookSectionNumberSeparatorComparer,
                        ShorthandSectionNumberSegmentComparer
                    })
                });
            }
            else if (string.Compare(tokenCondition.Text, "SectionRangeSeparator", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Only the literal "to" or a plain "-" is accepted here. The longhand range
                // indicator further down accepts every hyphen string.
                comparer = new TokenComparerPlus(true, new[] { "to", "-" });
            }
            else if (string.Compare(tokenCondition.Text, "EtSeq", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new CommaEtSeqComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "LonghandSectionNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A "ch", "art" or "arts" marker that must be followed by a dot, then a number.
                // For example, "art. IV" matches as art, dot, RomanNumeral.
                list = new List<ITokenComparerPlus>();
                list.Add(new GroupComparer(new List<ITokenComparerPlus>
                {
                    new TokenComparerPlus(System.StringComparison.OrdinalIgnoreCase, false, "ch", "art", "arts"),
                    DotComparer
                }));
                list.Add(new TokenComparerPlus(false, new[] { "Integer", "RomanNumeral", "RepeatingLetter" }));
                comparer = new GroupComparer(list);
            }
            else if (string.Compare(tokenCondition.Text, "LonghandSectionRangeIndicator", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A range between longhand numbers, written with any hyphen string or the word
                // "to".
                comparer = new AnyComparer(new List<ITokenComparerPlus>
                {
                    HyphenComparer,
                    new TokenComparerPlus(true, "to", sequence: false)
                });
            }
            else if (string.Compare(tokenCondition.Text, "LonghandSectionListIndicator", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(true, ",");
            }
            else if (string.Compare(tokenCondition.Text, "LonghandSectionNumberOnly", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The bare number from LonghandSectionNumber, without the "ch"/"art"/"arts" marker
                // or its dot.
                comparer = new TokenComparerPlus(false, new[] { "Integer", "RomanNumeral", "RepeatingLetter" });
            }
            else if (string.Compare(tokenCondition.Text, "ShorthandSubsection", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // One parenthesized segment, such as "(a)", "(2)" or "(iv)", is the group handed
                // to SequenceGroupComparer. All three parts are required.
                comparer = new SequenceGroupComparer(new GroupComparer(new List<ITokenComparerPlus>
                {
                    OpenParenComparer,
                    SubsectionSegmentComparer,
                    CloseParenComparer
                }));
            }
            else if (string.Compare(tokenCondition.Text, "SectionSign", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "SectionSign", optional: Optional);
            }
            else if (string.Compare(tokenCondition.Text, "Date", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "Date", optional: Optional, sequence: true);
            }
            else if (string.Compare(tokenCondition.Text, "UnofficialPublisher", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Publisher and year in parentheses, for example "(West 2019)". Only Telbeno,
                // ZalsaRen and West are accepted, ignoring case.
                list = new List<ITokenComparerPlus>();
                list.Add(OpenParenComparer);
                list.Add(new TokenComparerPlus(System.StringComparison.OrdinalIgnoreCase, false, "Telbeno", "ZalsaRen", "West"));
                // The year sits between the publisher name and the closing parenthesis, and a
                // missing year or parenthesis fails the whole group.
                list.Add(new TokenComparerPlus(false, "Year"));
                list.Add(CloseParenComparer);
                comparer = new GroupComparer(list);
            }
            else if (string.Compare(tokenCondition.Text, "StatuteName", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches tokens tagged UsLegislationStateIlNameOfAct, the category that
                // DetectUsStateAuthoritiesMatcher.BuildTriggers adds from the act dictionary.
                comparer = new TokenComparerPlus(false, "UsLegislationStateIlNameOfAct", sequence: true);
            }
            else if (string.Compare(tokenCondition.Text, "State", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A token carrying the state tag is still rejected if it is also tagged Lowercase.
                comparer = new TokenComparerPlus(false, "UsAddressState", optional: Optional, sequence: true);
                comparer.AddNotCategories(new[] { "Lowercase" });
            }
            else if (string.Compare(tokenCondition.Text, "Annotated", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Accepts "Ann" alone or "Ann" followed by a dot, since both are listed as
                // alternatives.
                comparer = new AnyComparer(new List<ITokenComparerPlus>
                {
                    AnnotatedTextComparer,
                    new GroupComparer(new List<ITokenComparerPlus>
                    {
                        AnnotatedTextComparer,
                        DotComparer
                    })
                });
            }
            else if (string.Compare(tokenCondition.Text, "StateSubject", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matches the category that DetectUsStateBlueBookMatcher seeds from its state
                // subject dictionaries. Instances without those triggers have no such tokens to
                // match.
                comparer = new TokenComparerPlus(false, "UsLegislationStateSubject", optional: Optional, sequence: true);
            }
            else if (string.Compare(tokenCondition.Text, "LegislationExtendedKeyWord", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, false, false, true, new string[] { "LegislationExtendedKeyWord" });
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceTyped", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Any one of the ReferenceTyped, ReferenceList or NumberingTyped categories
                // satisfies this placeholder.
                comparer = new TokenComparerPlus(false, Optional, true, true, new[] { "ReferenceTyped", "ReferenceList", "NumberingTyped" });
            }
            else if (string.Compare(tokenCondition.Text, "ReferenceTypedAdditional", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new ReferenceTypedAdditionalComparer(Optional);
            }
            else if (string.Compare(tokenCondition.Text, "ArabicNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                comparer = new TokenComparerPlus(false, "Integer", optional: Optional);
            } 
            else if (string.Compare(tokenCondition.Text, "MixedNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Accepts either a plain Integer or a token mixing letters and digits.
                comparer = new TokenComparerPlus(false, Optional, false, false, new[] { "Integer", "MixedLettersAndDigits" });
            }
            else if (string.Compare(tokenCondition.Text, "TitleNumber", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // One title segment, or two segments joined by a hyphen or a dot. For example,
                // "12.5" and "4-3" match, while "4:3" does not, because the title separator has no
                // colon.
                comparer = new AnyComparer(new List<ITokenComparerPlus>
                {
                    TitleSegmentComparer,
                    new GroupComparer(new List<ITokenComparerPlus>
                    {
                        TitleSegmentComparer,
                        BlueBookTitleSeparatorComparer,
                        TitleSegmentComparer
                    })
                });
            }
            else
            {
                comparer = base.GetComparer(tokenCondition, comparerCount);
            }

            return comparer;
        }
        #region define data

        /// <summary>
        /// The pattern list passed to the constructor, read through Patterns.
        /// </summary>
        private readonly List<string> _patterns;

        private static readonly ITokenComparerPlus BlueBookSectionNumberSeparatorComparer;
        private static readonly ITokenComparerPlus BlueBookTitleSeparatorComparer;
        private static readonly ITokenComparerPlus DotComparer;
        private static readonly ITokenComparerPlus HyphenComparer;
        private static readonly ITokenComparerPlus TitleSegmentComparer;
        private static readonly ITokenComparerPlus OpenParenComparer;
        private static readonly ITokenComparerPlus SubsectionSegmentComparer;
        private static readonly ITokenComparerPlus AnnotatedTextComparer;
        private static readonly ITokenComparerPlus CloseParenComparer;
        private static readonly ITokenComparerPlus ShorthandSectionNumberSegmentComparer;

        /// <summary>
        /// Builds the shared comparers once for every instance. The order of the last steps
        /// matters: the title separator array is taken after the dot is added but before the colon
        /// is, so only section numbers accept a colon. ToArray copies the list, so adding the colon
        /// later does not change the title comparer.
        /// </summary>
        static DetectUsStateAuthoritiesSequenceMatchers()
        {
            DotComparer = new TokenComparerPlus(true, ".");
            HyphenComparer = new TokenComparerPlus(true, false, false, false, StringHelper.HyphenStrings.ToArray());
            TitleSegmentComparer = new TokenComparerPlus(false, new[] { "Integer", "MixedLettersAndDigits", "SingleLetter", "DotNumber" });
            OpenParenComparer = new TokenComparerPlus(true, "(");
            SubsectionSegmentComparer = new TokenComparerPlus(false, new[] { "Integer", "RomanNumeral", "RepeatingLetter", "SingleLetter" });
            AnnotatedTextComparer = new TokenComparerPlus(true, "Ann");
            CloseParenComparer = new TokenComparerPlus(true, ")");
            ShorthandSectionNumberSegmentComparer = new TokenComparerPlus(false, new[] { "Integer", "MixedLettersAndDigits", "DotNumber", "SingleLetter", "RepeatingLetter" });

            List<string> tempList = new List<string>(StringHelper.HyphenStrings);

            tempList.Add(Characters.Dot.ToString());
            BlueBookTitleSeparatorComparer = new TokenComparerPlus(true, tempList.ToArray());
            tempList.Add(Characters.Colon.ToString());
            BlueBookSectionNumberSeparatorComparer = new TokenComparerPlus(true, tempList.ToArray());
        }

        #endregion
    }
    #endregion

    #region class DetectUsStateAuthoritiesMatcher
    /// <summary>
    /// Runs the sequence matchers passed in and reports each match under the group chosen by
    /// groupName. The act dictionary is optional, and without it no act triggers are added.
    /// </summary>
    public class DetectUsStateAuthoritiesMatcher : PatternMatcherBase
    {
        public DetectUsStateAuthoritiesMatcher(ClauseSequenceMatcherBase clauseSequenceMatcherBase, HashSet<string> matcherCategories, EGroupName groupName, Dictionary<string, HashSet<string>> nameOfActDictionary = null)
        {
            _sequenceMatcherBase = clauseSequenceMatcherBase;
            MatcherCategories = matcherCategories;
            NameOfActDictionary = nameOfActDictionary;
            // The group id is looked up once here from MicroEngineGroupNames.GroupsByGroup and
            // reused for every match result.
            GroupNameId = MicroEngineGroupNames.GroupsByGroup[groupName].GroupNameId;
        }
        #region implement PatternMatcherBase interface

        /// <summary>
        /// Lock is static, so every instance of this class and of DetectUsStateBlueBookMatcher
        /// shares one locking object.
        /// </summary>
        protected override object LockingObject => Lock;

        protected override TextTreeNode TextTriggers { get; set; }

        /// <summary>
        /// When an act dictionary was given, merges it into TextTriggers twice under separate cache
        /// names. The first pass tags entries with the id-of-act category using
        /// EValueToList.FirstWordOfValue, and the second tags them with the name-of-act category
        /// using EValueToList.LastWordOfValue. StatuteName patterns depend on the name category
        /// added here.
        /// </summary>
        protected override void BuildTriggers()
        {
            if (NameOfActDictionary != null)
            {
                HashSet<string> nameOfActCategories = new HashSet<string>
                {
                    "UsLegislationStateIlNameOfAct"
                };
                HashSet<string> idOfActCategories = new HashSet<string>
                {
                    "UsLegislationStateIlIdOfAct"
                };
                MergeTriggers(CacheVersion, "LegislationUsStateActIds", TextTriggers, NameOfActDictionary,
                    idOfActCategories, false, false, true, true, true,
                    false, EValueToList.FirstWordOfValue, false);
                MergeTriggers(CacheVersion, "LegislationUsStateActNames", TextTriggers, NameOfActDictionary,
                    nameOfActCategories, false, false, true, true, true,
                    false, EValueToList.LastWordOfValue, false);
            }
        }

        protected override HashSet<string> MatcherCategories { get; }

        public Dictionary<string, HashSet<string>> NameOfActDictionary { get; }

        protected override SequenceMatcherBase SequenceMatchers => _sequenceMatcherBase;

        /// <summary>
        /// A new SearchCriteria is created on every read of this property.
        /// </summary>
        protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true, null, false, null);

        protected override string GroupNameId { get; }

        /// <summary>
        /// Adds the matcher categories to the matched tokens themselves, so the change is visible
        /// to later matchers. It then returns a new list holding those tokens, tagged with this
        /// matcher's group id.
        /// </summary>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            Token.AddCategory(searchResults.Match, MatcherCategories);
            return new TokenResult(new List<IToken>(searchResults.Match), GroupNameId, null);
        }

        #endregion
        #region define data

        private readonly ClauseSequenceMatcherBase _sequenceMatcherBase;

        private static readonly object Lock = new object();

        #endregion
    }
    #endregion

    #region class DetectUsStateBlueBookMatcher
    /// <summary>
    /// Adds state subject triggers on top of the base matcher. Its constructor passes no act
    /// dictionary, so for these instances the base BuildTriggers adds nothing.
    /// </summary>
    public class DetectUsStateBlueBookMatcher : DetectUsStateAuthoritiesMatcher
    {
        public DetectUsStateBlueBookMatcher(ClauseSequenceMatcherBase clauseSequenceMatcherBase, HashSet<string> matcherCategories, EGroupName groupName) :
            base(clauseSequenceMatcherBase, matcherCategories, groupName)
        {
        }

        /// <summary>
        /// The four dictionaries are merged in list order, and both the key and the value of each
        /// entry become triggers tagged UsLegislationStateSubject. A term therefore matches the
        /// StateSubject placeholder in either of its two forms.
        /// </summary>
        protected override void BuildTriggers()
        {
            List<Dictionary<string, string>> stateSubjectDictionaries = new List<Dictionary<string, string>>
            {
                MicroDictionaries.Shared.UsLegislationSubjectsStateCA,
                MicroDictionaries.Shared.UsLegislationSubjectsStateMD,
                MicroDictionaries.Shared.UsLegislationSubjectsStateNY,
                MicroDictionaries.Shared.UsLegislationSubjectsStateTX
            };
            HashSet<string> stateSubjectCategories = new HashSet<string> { "UsLegislationStateSubject" };
            foreach (Dictionary<string, string> t in stateSubjectDictionaries)
            {
                foreach (KeyValuePair<string, string> p in t)
                {
                    MergeTriggers(TextTriggers, p.Key, stateSubjectCategories, true, false, true, true, true, false);
                    MergeTriggers(TextTriggers, p.Value, stateSubjectCategories, true, false, true, true, true, false);
                }
            }

            // Runs the base trigger setup last. Since NameOfActDictionary is always null here,
            // this adds no act triggers.
            base.BuildTriggers();
        }
    }
    #endregion
}
