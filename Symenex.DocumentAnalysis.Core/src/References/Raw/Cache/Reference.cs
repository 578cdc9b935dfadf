/*
 * Models one numbering or reference token group, such as a list number, a typed outline number or
 * a term definition, on top of TokenGroup. The token-list constructor first lets the base run
 * RemoveTrailingPunctuationIfEnclosingAndNotDecoration over the tokens. Initialize then derives
 * the reference type from token categories, builds a TokenNumbering for keyword, format and value,
 * and optionally collects a description. Last, the constructor computes levels from the numbering
 * element or the indentation. Number, Node, KeywordType and KeywordIsRequired are computed lazily
 * and cached. Most static predicates take an older and a younger reference and compare them by
 * keyword, format decorations, placement, alignment, level or GUI indent.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.SectionHeadings;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// The debugger view shows the keyword, the number format and the description built from the
    /// tokens, so the three can be checked together while stepping through list analysis.
    /// </summary>
    [DebuggerDisplay("{Keyword} {Number.Format} {DescriptionFromTokens}")]
    public class Reference : TokenGroup<ISequentialTokenPlus>
    {
        #region Constructors

        /// <summary>
        /// Builds the synthetic root of a reference tree. It has RootKeyword as text, the given
        /// level and node, and a Number whose keyword and format are both "Root". Initialize does
        /// not run, so Type stays Unknown and Typed keeps its default of true.
        /// </summary>
        public Reference(int level, ReferenceNode referenceNode) : base(Reference.RootKeyword)
        {
            Level = level;
            Node = referenceNode;
            Number = new TokenNumbering(Reference.RootKeyword, Reference.RootFormat);
        }

        /// <summary>
        /// Order matters. The base constructor may already have removed a trailing closing bracket,
        /// Initialize needs the final token list, and the levels are read from FirstToken
        /// afterwards.
        /// </summary>
        public Reference(List<ISequentialTokenPlus> tokens, HashSet<char> trailingPunctuationIgnored) : base(tokens, RemoveTrailingPunctuationIfEnclosingAndNotDecoration)
        {
            // Copies the base's TokenPreProcessorResult.
            // RemoveTrailingPunctuationIfEnclosingAndNotDecoration, passed to the base, returns
            // true only when it dropped a trailing closing bracket.
            FollowedByEnclosingPunctuation = TokenPreProcessorResult;
            Initialize(trailingPunctuationIgnored);
            // LevelCalculated keeps the decimal value, while Level and LevelFromWhitespace are
            // truncated by the int cast. For example, 2.5 becomes 2 and 3.64 becomes 3.
            // LevelFromWhitespace always uses indentation, even when a numbering element supplies
            // an Ilvl.
            LevelCalculated = GetLevel(useIndentation: false);
            Level = (int)LevelCalculated;
            LevelFromWhitespace = (int)GetLevel(useIndentation: true);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Once ApplyLevelCorrection has run on a typed reference, readers get LevelCorrected. The
        /// stored _level is kept and only shadowed.
        /// </summary>
        public int Level
        {
            get { return LevelCorrectionApplied ? LevelCorrected : _level; }
            protected set { _level = value; }
        }

        int _level;
        public int LevelFromWhitespace { get; set; }
        public decimal LevelCalculated { get; protected set; }
        public bool LevelCorrectionApplied { get; protected set; }
        public int LevelCorrected { get; protected set; }
        public ReferenceCluster Cluster { get; set; }
        public bool FollowedByEnclosingPunctuation { get; set; }

        /// <summary>
        /// Lazily wraps this reference in a new ReferenceNode when none was supplied, so Node never
        /// returns null.
        /// </summary>
        public ReferenceNode Node
        {
            get { return _node ?? (_node = new ReferenceNode(this)); }
            protected set { _node = value; }
        }

        ReferenceNode _node;

        /// <summary>
        /// Never returns null. If nothing was assigned, a placeholder numbering is created with
        /// DescriptionNotAvailable as keyword and FormatUnknown as format.
        /// </summary>
        public TokenNumbering Number
        {
            get { return _number ?? (_number = new TokenNumbering(DescriptionNotAvailable, FormatUnknown)); }
            protected set { _number = value; }
        }

        TokenNumbering _number;
        public bool NumberCheckRequired { get; set; }
        public string Keyword { get { return Number.Keyword; } }
        public bool KeywordIsFirstLevel { get { return KeywordType == KeywordCategory.FirstLevel; } }

        /// <summary>
        /// The classification is computed once and cached in _keywordType.
        /// </summary>
        public KeywordCategory KeywordType
        {
            get
            {
                // Unknown is the "not yet computed" sentinel. The field is set to None before the
                // lookups, so a keyword that matches no list is cached as None and not
                // re-evaluated.
                if (_keywordType == KeywordCategory.Unknown)
                {
                    _keywordType = KeywordCategory.None;
                    if (HasKeyword())
                    {
                        // The first-level keyword list is checked before the nested list, so a
                        // keyword found in both is classified FirstLevel. Singular, plural and
                        // possessive forms all match.
                        if (ReferenceCommon.HasSingularOrPluralOrPossessive(Shared.ReferenceFirstLevelKeywords, Keyword))
                            _keywordType = KeywordCategory.FirstLevel;
                        else if (ReferenceCommon.HasSingularOrPluralOrPossessive(Shared.ReferenceNestedLevelKeywords, Keyword))
                            _keywordType = KeywordCategory.Nested;
                    }
                }
                return _keywordType;
            }
        }

        KeywordCategory _keywordType = KeywordCategory.Unknown;

        /// <summary>
        /// Computed once and cached in the nullable field. The value is true when the own keyword,
        /// stripped of plural and possessive endings, is in Shared.ReferenceTargetKeywords.
        /// </summary>
        public bool KeywordIsRequired
        {
            get
            {
                if (!_keywordIsRequired.HasValue)
                    _keywordIsRequired = HasRequiredKeyword(Shared.ReferenceTargetKeywords);
                return _keywordIsRequired.Value;
            }
        }

        bool? _keywordIsRequired;
        /// <summary>
        /// Set by SetInheritedKeyword. It is only filled when the reference has no keyword of its
        /// own.
        /// </summary>
        public string KeywordInherited { get; set; }
        public bool KeywordIsSymbol { get; protected set; }
        public bool RemovedForInconsistency { get; set; }
        public bool ReferenceTargetPossible { get; protected set; }
        public bool ReferencePossible { get; protected set; }
        public bool IsValid { get; protected set; }
        public string StageProcessed { get; set; }
        /// <summary>
        /// Uses the numbering's component tokens when present, otherwise the full token list.
        /// Number itself is never null here because its getter creates a placeholder.
        /// </summary>
        public List<ISequentialTokenPlus> TokensRefined => (Number?.ComponentTokens != null) ? Number.ComponentTokens : Tokens;
        /// <summary>
        /// Defaults to true through _typed. Initialize clears it for SourceAuto, TargetAuto and
        /// TargetInlineAuto, and only typed references accept a level correction.
        /// </summary>
        public bool Typed { get { return _typed; } protected set { _typed = value; } }

        public ReferenceType Type
        {
            get;
            set;
        }

        /// <summary>
        /// TypeToPassOn and TypeInherited are filled by UpdateInheritedType. Initialize also sets
        /// TypeToPassOn for term definitions.
        /// </summary>
        public ReferenceType TypeToPassOn { get; set; }
        public ReferenceType TypeInherited { get; set; }
        /// <summary>
        /// Filled only when Initialize finds tokens after the number, centered justification or a
        /// table cell. Otherwise both description members stay null.
        /// </summary>
        public SectionHeading DescriptionTokens { get; protected set; }
        public string DescriptionText { get; protected set; }

        /// <summary>
        /// Set only when GetTypeFromTokens meets a NumberingList token. ReferenceElement is set
        /// only for a ReferenceList token. Both come from that token.
        /// </summary>
        public NumberingElement NumberingElement
        {
            get;
            protected set;
        }

        public NumberingElement ReferenceElement
        {
            get;
            protected set;
        }

        #endregion Properties

        #region Delegates

        /// <summary>
        /// Signatures for pluggable tests, so callers can pass predicates such as HasSameLevel or
        /// IsSibling to shared search and grouping routines.
        /// </summary>
        public delegate bool AssociateWithCluster(Reference reference, ReferenceCluster referenceCluster);
        public delegate bool ComparisonRequirementsMet(Reference firstItem, Reference secondItem);
        public delegate bool RelationshipRequirementsMet(Reference firstItem, Reference secondItem);
        public delegate bool RequirementsMet(Reference reference);

        #endregion Delegates

        #region Constants

        /// <summary>
        /// RootKeyword and RootFormat identify the root built by the first constructor. RootLevel
        /// is its level value.
        /// </summary>
        public const string FormatUnknown = "FormatUnknown";
        public const string RootKeyword = "Root";
        public const string RootFormat = "Root";
        public const int RootLevel = 0;

        /// <summary>
        /// Categories accepted on the first token by GetTypeFromTokens. Unlike
        /// NumberingCategoriesForNumberReferences, this set includes the term-definition categories
        /// and leaves out ReferenceNumberingKeyword.
        /// </summary>
        static public readonly HashSet<string> NumberingCategoriesSupported = new HashSet<string>()
        {
            "ReferenceNumbering",
            "NumberingList",
            "ListnumList",
            "ReferenceList",
            "TermDefinition",
            "TermDefinitionALike",
            "ReferenceNumberingAppended"
        };

        /// <summary>
        /// Used to decide whose field codes are checked in HasInvalidFieldCodes, and copied as the
        /// base of the following and adjacent sets below.
        /// </summary>
        static public readonly HashSet<string> NumberingCategoriesForNumberReferences = new HashSet<string>()
        {
            "ReferenceNumbering",
            "ReferenceNumberingKeyword",
            "NumberingList",
            "ListnumList",
            "ReferenceList",
            "ReferenceNumberingAppended"
        };

        /// <summary>
        /// CompareTo switches to case-insensitive text comparison only when both references carry
        /// one of these categories.
        /// </summary>
        static public readonly HashSet<string> NumberingCategoriesForCaseInsensitiveReferences = new HashSet<string>()
        {
            "CardinalNumber"
        };

        static public readonly HashSet<string> ClauseSuppressionCategories = new HashSet<string>()
        {
            "ReferenceNumbering",
            "NumberingList",
            "ListnumList",
            "ReferenceList",
            "ReferenceNumberingAppended"
        };

        /// <summary>
        /// The only categories GetTypeFromTokens considers on tokens after the first. Each one
        /// marks auto-numbering and ends the scan.
        /// </summary>
        static public readonly HashSet<string> ReferenceAutoCategories = new HashSet<string>()
        {
            "NumberingList",
            "ListnumList",
            "ReferenceList"
        };

        static public readonly HashSet<string> ReferenceManualCategories = new HashSet<string>()
        {
            "ReferenceManual",
            "ReferenceSectionManual",
            "ReferenceListManual",
            "ReferenceListnumManual",
            "ReferenceNotFoundManual"
        };

        /// <summary>
        /// Built by copying NumberingCategoriesForNumberReferences and then adding the cluster
        /// separator keyword. ReferenceAdjacentCategories below is built the same way and has the
        /// same contents.
        /// </summary>
        static public readonly HashSet<string> ReferenceRelationshipFollowingCategories = new HashSet<string>(NumberingCategoriesForNumberReferences)
        {
            "ReferenceClusterSeparatorKeyword"
        };

        static public readonly HashSet<string> ReferenceAdjacentCategories = new HashSet<string>(NumberingCategoriesForNumberReferences)
        {
            "ReferenceClusterSeparatorKeyword"
        };

        /// <summary>
        /// Tokens in these categories are skipped by GetFollowingToken when the caller asks to skip
        /// delimiters.
        /// </summary>
        static public readonly HashSet<string> ReferenceClauseCategories = new HashSet<string>()
        {
            "ReferenceClause",
            "ReferenceClauseDelimiter"
        };

        static public readonly HashSet<string> ReferenceConjunctionCategories = new HashSet<string>()
        {
            "ReferenceClusterSeparatorKeyword"
        };

        /// <summary>
        /// Only the EQ field code counts as valid. Any other field code on a checked token makes
        /// HasInvalidFieldCodes return true.
        /// </summary>
        static public readonly HashSet<EFieldCode> ReferenceFieldCodes = new HashSet<EFieldCode>()
        {
            EFieldCode.EQ
        };

        /// <summary>
        /// A description may not begin with these marks. IsInvalidReferenceDescriptionStartingToken
        /// also rejects any closing bracket.
        /// </summary>
        static public readonly HashSet<string> ReferenceDescriptionSkippedText = new HashSet<string>()
        {
            ".",
            ",",
            ";"
        };

        static public readonly HashSet<string> ReferenceChildOfInlineIndicationText = new HashSet<string>()
        {
            ":"
        };

        static public readonly HashSet<string> ReferenceDirectionIndependentCategories = new HashSet<string>()
        {
            "ReferenceDirectionIndependentAboveKeyword",
            "ReferenceDirectionIndependentBelowKeyword"
        };

        #endregion Constants

        #region Enumerations

        /// <summary>
        /// Bit flags combined by CompareTo. Each member apart from None is a single bit, so results
        /// can be tested with a bitwise AND, as in HasSamePrimitiveFormat and IsNumberLessThan.
        /// </summary>
        [Flags]
        public enum ComparisonResult
        {
            None = 0b000,
            KeywordMatch = 0b_0000_0010,
            Format = 0b_0000_0100,
            NumberPartial = 0b_0000_1000,
            Number = 0b_0001_0000,
            PrimitiveFormatPartial = 0b_0010_0000,
            PrimitiveFormat = 0b_0100_0000,
            SectionHeading = 0b_1000_0000
        }

        /// <summary>
        /// Returned by HasMatchingFormat. Exact means the formats are equal and the
        /// trailing-punctuation flags agree; Partial covers the weaker matches.
        /// </summary>
        [Flags]
        public enum FormatMatch
        {
            None = 0b00_00_00,
            Partial = 0b_00_00_01,
            Exact = 0b_00_00_10
        }

        public enum Inconsistency
        {
            None,
            NonStartingValue,
            OutOfOrder,
            Repeated,
            SkippedValue,
            IncompatibleFormat
        }

        /// <summary>
        /// Unknown is only the lazy-cache sentinel used by KeywordType. None means the check ran
        /// and the keyword matched neither keyword list.
        /// </summary>
        public enum KeywordCategory
        {
            Unknown,
            None,
            FirstLevel,
            Nested
        }

        /// <summary>
        /// Assigned from token categories in GetTypeFromTokens. The three Auto kinds mark list
        /// numbering generated by the document rather than typed by hand.
        /// </summary>
        public enum ReferenceType
        {
            Unknown,
            Numbering,
            TargetAuto,
            TargetTyped,
            TargetInlineAuto,
            TargetInlineTyped,
            SourceAuto,
            SourceTyped,
            SourceAppended,
            TermDefinition,
            SourceAutoWithInvalidFieldCode,
            SourceTypedWithInvalidFieldCode
        }

        #endregion Enumerations

        #region Methods

        /// <summary>
        /// Factory for the root reference. It is equivalent to the protected-data constructor with
        /// RootKeyword and RootFormat.
        /// </summary>
        public static Reference CreateRootReference(int level, ReferenceNode referenceNode)
        {
            return new Reference(level, referenceNode);
        }

        /// <summary>
        /// Ignored for auto-numbered references (Typed false). Their level comes from the numbering
        /// element and is not overridden.
        /// </summary>
        public void ApplyLevelCorrection(int level)
        {
            if (Typed)
            {
                LevelCorrected = level;
                LevelCorrectionApplied = true;
            }
        }

        /// <summary>
        /// Unknown is rejected and returns false without touching either property. With
        /// setTypeToPassOn, the type is also handed on to references that inherit from this one.
        /// </summary>
        public bool UpdateInheritedType(ReferenceType referenceTypeInherited, bool setTypeToPassOn)
        {
            if (referenceTypeInherited != ReferenceType.Unknown)
            {
                if (setTypeToPassOn)
                    TypeToPassOn = referenceTypeInherited;
                TypeInherited = referenceTypeInherited;        // type inherited is used in raw to itemized processing
                return true;
            }
            return false;
        }

        #region Level

        /// <summary>
        /// Turns an indentation into a level count. Below one step, anything past half a step
        /// counts as level 1. At or above one step, the level is the exact decimal quotient, plus
        /// one when the remainder exceeds half a step. With 720 per level: 400 gives 1 and 300
        /// gives 0. 1800 gives 2.5, because the remainder 360 is not above 360. 1900 gives 2.64 + 1
        /// = 3.64. indentationPerLevel must be positive, or the division throws; GetLevel only
        /// calls this method when it is.
        /// </summary>
        public static decimal CalculateLevel(int indentationCalculated, int indentationPerLevel)
        {
            decimal level = 0;
            int remaining = indentationCalculated;

            if (indentationCalculated < indentationPerLevel)
            {
                int indentRange = indentationPerLevel / 2;
                if (indentationCalculated > indentRange)
                    level++;
            }
            else
            {
                level = (decimal)indentationCalculated / indentationPerLevel;
                remaining = indentationCalculated % indentationPerLevel;
                if (remaining > 0)
                {
                    int indentRange = indentationPerLevel / 2;
                    if (remaining > indentRange)
                        level++;
                }
            }

            return level;
        }

        /// <summary>
        /// A null token gives 0. Unless useIndentation is set, a numbering element's Ilvl wins.
        /// Otherwise the level comes from the first-line-plus-left indent. Centered paragraphs and
        /// tokens without an indent stay at 0, because centering says nothing about nesting.
        /// </summary>
        public static decimal GetLevel(ISequentialTokenPlus token, bool useIndentation, int indentationPerLevel)
        {
            decimal level = 0;

            if (token != null)
            {
                if (token.NumberingElement != null && !useIndentation)
                    level = token.NumberingElement.Ilvl;
                else if (token.Justification != EJustfication.Center && indentationPerLevel > 0 && token.Indent != null)
                    level = CalculateLevel(token.Indent.FirstLinePlusLeft, indentationPerLevel);
            }
            return level;
        }

        /// <summary>
        /// Reads the level from the first token. The default of 720 per level drives
        /// CalculateLevel.
        /// </summary>
        public decimal GetLevel(bool useIndentation = false, int indentationPerLevel = 720)
        {
            return GetLevel(FirstToken, useIndentation, indentationPerLevel);
        }

        #endregion Level

        /// <summary>
        /// Only a group of exactly one one-character token can be a symbol. Punctuation, bullet
        /// characters, a letter "o" used as list numbering, and control characters all count.
        /// Initialize stores the result in KeywordIsSymbol, which then blocks ReferencePossible and
        /// ReferenceTargetPossible.
        /// </summary>
        protected static bool IsInvalidReferenceCharacter(List<ISequentialTokenPlus> tokens)
        {
            if (tokens != null && tokens.Count == 1 && tokens[0].Text.Length == 1)
            {
                char value = tokens[0].Text[0];
                if (!Char.IsLetterOrDigit(value))       // ignore bullet characters in list numbering
                    return true;
                if (StringHelper.BulletCharacters.Contains(value))
                    return true;
                if (value == 'o' && tokens[0].HasCategory("NumberingList"))
                    return true;
                if (Char.IsControl(value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The first token may carry any supported numbering category, while later tokens are
        /// checked only for auto-list categories. A later match overwrites the type found so far.
        /// For example, a ReferenceNumbering first token sets Numbering, and a NumberingList second
        /// token turns that into TargetAuto. Only the first category of each intersection is used.
        /// A token with no matching category leaves the type unchanged. The scan stops at the first
        /// auto-numbering category, and NumberingElement or ReferenceElement is captured from that
        /// token.
        /// </summary>
        protected ReferenceType GetTypeFromTokens(List<ISequentialTokenPlus> tokens)
        {
            ReferenceType referenceType = ReferenceType.Unknown;

            if (tokens != null && tokens.Count > 0)
            {
                bool autoNumbering = false;
                for (int i = 0; i < tokens.Count; i++)
                {
                    if (tokens[i] != null)
                    {
                        if (tokens[i].CategoriesCount != 0)
                        {
                            ISequentialTokenPlus token = tokens[i];

                            IEnumerable<string> category;
                            if (i == 0)
                                category = token.Categories.Intersect(NumberingCategoriesSupported);
                            else
                                category = token.Categories.Intersect(ReferenceAutoCategories);

                            switch (category.FirstOrDefault())
                            {
                                case "ReferenceNumbering":
                                    referenceType = ReferenceType.Numbering;
                                    break;

                                case "NumberingList":
                                    referenceType = ReferenceType.TargetAuto;
                                    autoNumbering = true;
                                    NumberingElement = token.NumberingElement;
                                    break;

                                case "ListnumList":
                                    referenceType = ReferenceType.TargetInlineAuto;
                                    autoNumbering = true;
                                    break;

                                case "ReferenceNumberingAppended":
                                    referenceType = ReferenceType.SourceAppended;
                                    break;

                                case "ReferenceList":
                                    referenceType = ReferenceType.SourceAuto;
                                    autoNumbering = true;
                                    ReferenceElement = token.ReferenceElement;
                                    break;

                                case "TermDefinition":
                                case "TermDefinitionALike":
                                    referenceType = ReferenceType.TermDefinition;
                                    break;
                            }
                            if (autoNumbering)
                                break;
                        }
                    }
                }
            }
            return referenceType;
        }

        /// <summary>
        /// A null token is acceptable and returns false. Separator punctuation or a closing bracket
        /// cannot start a description.
        /// </summary>
        public static bool IsInvalidReferenceDescriptionStartingToken(IToken tokenPLus)
        {
            if (tokenPLus != null)
            {
                if (ReferenceDescriptionSkippedText.Contains(tokenPLus.Text))
                    return true;
                if (tokenPLus.Text.GetEnclosingPunctuationType() == StringHelper.EnclosingPunctuationType.Closing)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Collects description tokens starting after the last number token, past any leading
        /// separators or closing brackets. For a centered number with nothing after it on its line,
        /// the collection skips ahead to the first tab stop. The text stops at reference-ending
        /// punctuation.
        /// </summary>
        protected List<ISequentialToken> GetDescription()
        {
            bool skipToFirstTabStop = !TokensAfter && Justification == EJustfication.Center;

            return RetrievedTokens.GetDescription(ReferenceCommon.SkipWhile(LastToken.Next, IsInvalidReferenceDescriptionStartingToken),
                                                  null,
                                                  null,
                                                  ReferenceCommon.ReferenceEndingPunctuationStylized,
                                                  ReferenceCommon.ReferenceEndingPunctuation,
                                                  skipToFirstTabStop,
                                                  30);
        }

        /// <summary>
        /// Only term definitions need the base class's delimiter check.
        /// </summary>
        protected override bool RequiresDelimiterCheck()
        {
            if (Type == ReferenceType.TermDefinition)
                return true;

            return false;
        }

        /// <summary>
        /// With skipDelimiter, starts after the last non-delimiter token and passes over clause and
        /// clause-delimiter tokens. The "as" cast yields null if the token found is not an
        /// ISequentialTokenPlus.
        /// </summary>
        public override ISequentialTokenPlus GetFollowingToken(bool skipDelimiter)
        {
            if (skipDelimiter)
                return ReferenceCommon.SkipWhileCategory(LastTokenNonDelimiter.Next, ReferenceClauseCategories) as ISequentialTokenPlus;

            return base.GetFollowingToken(skipDelimiter);
        }

        /// <summary>
        /// Does nothing when the group has no first token, so Type stays Unknown and both Possible
        /// flags stay false. The type is resolved first because Typed, the numbering source and the
        /// term-definition branch all depend on it.
        /// </summary>
        protected void Initialize(HashSet<char> trailingPunctuationIgnored)
        {
            if (FirstToken != null)
            {
                Type = GetTypeFromTokens(Tokens);
                if (Type == ReferenceType.SourceAuto || Type == ReferenceType.TargetAuto || Type == ReferenceType.TargetInlineAuto)
                    Typed = false;

                KeywordIsSymbol = IsInvalidReferenceCharacter(Tokens);

                if (Type != ReferenceType.TermDefinition)
                {
                    // The number is parsed from the tokens with the caller's ignored trailing
                    // punctuation. A Value of -1 is handled like a symbol keyword.
                    Number = new TokenNumbering(Tokens, trailingPunctuationIgnored);
                    if (Number.Value == -1)
                        KeywordIsSymbol = true;
                }
                else
                {
                    // For term definitions the defined term's description is used as the number
                    // text, with format "TermDefinition". The non-delimiter bounds, paragraph
                    // start and before/after flags are recomputed around the delimiter.
                    Number = new TokenNumbering(Description, "TermDefinition");
                    FirstTokenNonDelimiter = GetFirstTokenOrPreviousDelimiter();
                    LastTokenNonDelimiter = GetLastTokenOrFollowingDelimiter(FirstTokenNonDelimiter.StoryLineNumber);
                    ParagraphStart = StartsParagraph(FirstTokenNonDelimiter);                             // may start a new paragraph with old section header in term definition
                    TokensBefore = !IsFirstTokenInLine(FirstTokenNonDelimiter);
                    TokensAfter = !IsLastTokenInLine(LastTokenNonDelimiter);
                    TokensAfterIndicateOutline = HasOutlineIndicators();
                    TypeToPassOn = Type;
                }

                // A description is gathered only when it can be meaningful: text follows on the
                // line, the line is centered, or the reference sits in a table.
                if (TokensAfter || Justification == EJustfication.Center || InTable)
                {
                    DescriptionTokens = new SectionHeading(GetDescription());
                    if (DescriptionTokens != null)
                        DescriptionText = DescriptionTokens.GetCombinedText(" ", null, null, true, true, null, false);
                }

                // Both possibilities are simply the inverse of KeywordIsSymbol. A symbol-like
                // number can be neither a reference nor a target.
                ReferenceTargetPossible = !KeywordIsSymbol;
                ReferencePossible = !KeywordIsSymbol;
            }
        }

        /// <summary>
        /// Exact match against the list. For example, a difference of 1 with allowed values (1, 2)
        /// is accepted, and an empty list accepts nothing.
        /// </summary>
        public static bool IsDifferenceAcceptable(decimal difference, params decimal[] differencesAllowed)
        {
            foreach (decimal diff in differencesAllowed)
            {
                if (difference == diff)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only runs when the format is still inconclusive, at least one item follows
        /// listStartingIndex, and allowed differences are given. Each later item proposes a format
        /// by value difference. The first acceptable difference selects that format, unless the
        /// item is in a multi-reference cluster and cluster items are excluded; then it is only
        /// recorded as a candidate. An unacceptable difference can still settle the format when it
        /// completes an earlier candidate set. Returns true only when Number.SelectAsFormat was
        /// called.
        /// </summary>
        public bool ResolveNumberingFormat(List<Reference> surroundingListItems, int listStartingIndex, bool stopSearchOnMatchingPosition, bool includeClusterItems, params decimal[] differencesAllowed)
        {
            bool formatResolved = false;

            if (Number.FormatInconclusive && surroundingListItems != null && listStartingIndex >= 0 && listStartingIndex + 1 < surroundingListItems.Count && differencesAllowed != null && differencesAllowed.Length > 0)
            {
                ReferenceFormatCandidates candidates = new ReferenceFormatCandidates();

                for (int i = listStartingIndex + 1; i < surroundingListItems.Count; i++)
                {
                    Reference referenceOfPrimeInterest = surroundingListItems[i];

                    // Term definitions carry no comparable number and are skipped.
                    if (referenceOfPrimeInterest.Type != ReferenceType.TermDefinition)
                    {
                        // An inline item is considered only when this reference is inline too.
                        // Non-inline items are always considered.
                        if (Inline == referenceOfPrimeInterest.Inline || !referenceOfPrimeInterest.Inline)
                        {
                            decimal difference;
                            // The least-value-difference format is tried first. Only when that is
                            // inconclusive are the allowed differences searched explicitly.
                            string numberFormat = Number.GetFormatWithLeastValueDifference(referenceOfPrimeInterest.Number, out difference);
                            if (numberFormat == "Inconclusive")
                                numberFormat = Number.GetFormatWithSpecifiedValueDifference(referenceOfPrimeInterest.Number, out difference, differencesAllowed);

                            if (numberFormat != "Inconclusive")
                            {
                                if (!IsDifferenceAcceptable(difference, differencesAllowed))
                                {
                                    // Candidates only help once at least one has been gathered. A
                                    // successful add means they now agree on candidates.Format.
                                    if (candidates.Count > 0 && candidates.AddIfAcceptable(referenceOfPrimeInterest, difference, numberFormat, differencesAllowed))
                                    {
                                        Number.SelectAsFormat(candidates.Format);
                                        formatResolved = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // Items in a real cluster may belong to another sequence, so
                                    // they are only collected, and continue skips the
                                    // exact-position stop check below.
                                    if (!includeClusterItems && referenceOfPrimeInterest.Cluster != null && !referenceOfPrimeInterest.Cluster.IsSingleReference())
                                    {
                                        candidates.AddIfAcceptable(referenceOfPrimeInterest, difference, numberFormat, differencesAllowed);
                                        continue;
                                    }
                                    else
                                    {
                                        Number.SelectAsFormat(numberFormat);
                                        formatResolved = true;
                                        break;
                                    }
                                }

                                if (stopSearchOnMatchingPosition && difference == 0)  // exact position match (same decoration) with a value difference of primitive may not be accurate since the next may not be one from the right cluster
                                    break;
                            }
                        }
                    }
                }
            }

            return formatResolved;
        }

        /// <summary>
        /// With non-empty decorations, anything other than a hyphen, or a hyphen when
        /// includeHyphens is set, counts. An excluded hyphen falls back to HasTrailingPeriod. For
        /// example, decorations "-" with includeHyphens false returns HasTrailingPeriod(). Without
        /// decorations, a trailing period counts only when includeTrailingPeriods is set.
        /// </summary>
        public bool HasDecorations(bool includeTrailingPeriods, bool includeHyphens = false)
        {
            if (!string.IsNullOrEmpty(Number.FormatDecorations))
            {
                if (includeHyphens || !Number.FormatDecorations.IsHyphen())
                    return true;
                if (includeTrailingPeriods || Number.FormatDecorations != ".")
                    return HasTrailingPeriod();
            }
            else if (includeTrailingPeriods)
                return HasTrailingPeriod();

            return false;
        }

        /// <summary>
        /// Delegates validity of the numbering's keyword to TokenNumbering.IsValidKeyword, so
        /// placeholder keywords do not count.
        /// </summary>
        public bool HasKeyword()
        {
            return TokenNumbering.IsValidKeyword(Keyword);
        }

        public bool HasKeywordInherited()
        {
            return !string.IsNullOrEmpty(KeywordInherited);
        }

        /// <summary>
        /// A null reference returns false, so null is not reported as "no keyword".
        /// </summary>
        public static bool HasNoKeyword(Reference reference)
        {
            return (reference != null && !reference.HasKeyword());
        }

        /// <summary>
        /// Checks the own keyword and, if requested, the inherited keyword. Both checks use a
        /// case-insensitive ordinal comparison.
        /// </summary>
        public bool HasKeyword(string keyword, bool includeInheritedKeyword, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            bool matchFound = ReferenceCommon.AreEqual(Number.Keyword, keyword, true, StringComparison.OrdinalIgnoreCase);
            if (!matchFound && includeInheritedKeyword)
                matchFound = ReferenceCommon.AreEqual(KeywordInherited, keyword, true, StringComparison.OrdinalIgnoreCase);

            return matchFound;
        }

        /// <summary>
        /// With inheritance on, any of this reference's own or inherited keywords may match any of
        /// the other's own or inherited keywords. Without it, only the two own keywords are
        /// compared. A null other reference gives false.
        /// </summary>
        public bool HasMatchingKeywords(Reference thatReference, bool includeInheritedKeyword, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            bool keywordMatch = false;
            if (thatReference != null)
            {
                keywordMatch = HasKeyword(thatReference.Keyword, includeInheritedKeyword, stringComparisonForKeyword);
                if (!keywordMatch && includeInheritedKeyword)
                    keywordMatch = HasKeyword(thatReference.KeywordInherited, true, stringComparisonForKeyword);
            }

            return keywordMatch;
        }

        /// <summary>
        /// Plural and possessive endings are stripped before the lookup, so forms such as
        /// "sections" and "section's" match a "section" entry. Null or empty input gives false.
        /// </summary>
        public static bool IsRequiredKeyword(string keyword, HashSet<string> acceptableTargetKeywords)
        {
            if (!string.IsNullOrEmpty(keyword) && acceptableTargetKeywords != null)
            {
                string keywordLowercase = NaturalWordHelper.RemovePluralAndPossessive(keyword);
                if (acceptableTargetKeywords.Contains(keywordLowercase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Instance form of IsRequiredKeyword applied to the own keyword. It backs the cached
        /// KeywordIsRequired.
        /// </summary>
        private bool HasRequiredKeyword(HashSet<string> acceptableTargetKeywords)
        {
            if (acceptableTargetKeywords != null)
            {
                string keywordLowercase = NaturalWordHelper.RemovePluralAndPossessive(Keyword);
                if (acceptableTargetKeywords.Contains(keywordLowercase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether the source may point at the target, checked in this order. A term
        /// definition on either side always passes. A target that requires a keyword must carry the
        /// specified keyword, or else the source's keyword, as its own keyword; inheritance does
        /// not count here. Otherwise a specified keyword that is not a required target keyword
        /// passes, while a required one may match the target's own or inherited keyword. With no
        /// specified keyword, a source without a required keyword passes. Failing that, the two
        /// must share a keyword, inheritance allowed.
        /// </summary>
        public static bool MeetsKeywordRequirements(Reference referenceSource, Reference referenceTarget, string specifiedKeyword = null)
        {
            bool meetsKeywordRequirements = false;

            if (referenceSource != null && referenceTarget != null)
            {
                if (referenceSource.Type == ReferenceType.TermDefinition || referenceTarget.Type == ReferenceType.TermDefinition)
                    meetsKeywordRequirements = true;
                else if (referenceTarget.KeywordIsRequired)
                {
                    if (!string.IsNullOrEmpty(specifiedKeyword))
                        meetsKeywordRequirements = referenceTarget.HasKeyword(specifiedKeyword, includeInheritedKeyword: false);
                    else
                        meetsKeywordRequirements = referenceTarget.HasMatchingKeywords(referenceSource, includeInheritedKeyword: false);
                }
                else if (!string.IsNullOrEmpty(specifiedKeyword))
                {
                    if (!IsRequiredKeyword(specifiedKeyword, Shared.ReferenceTargetKeywords))
                        meetsKeywordRequirements = true;
                    else
                        meetsKeywordRequirements = referenceTarget.HasKeyword(specifiedKeyword, includeInheritedKeyword: true);
                }
                else if (!referenceSource.KeywordIsRequired)
                    meetsKeywordRequirements = true;
                else
                    meetsKeywordRequirements = referenceTarget.HasMatchingKeywords(referenceSource, includeInheritedKeyword: true);
            }

            return meetsKeywordRequirements;
        }

        /// <summary>
        /// This reference plays the source and the argument plays the target.
        /// </summary>
        public bool MeetsKeywordRequirements(Reference referenceToFind, string specifiedKeyword = null)
        {
            return MeetsKeywordRequirements(this, referenceToFind, specifiedKeyword);
        }

        // selects candidates for inherited keywords from outlines where the keyword is required
        public bool SetInheritedKeyword(Reference referenceToInheritFrom)
        {
            // Only fills an empty slot: the reference must have neither its own keyword nor an
            // inherited one. The donor's own required keyword is preferred. Otherwise a required
            // keyword that the donor itself inherited is passed on, so a keyword can travel down
            // several levels. Returns false when nothing was set.
            bool keywordSet = false;
            if (referenceToInheritFrom != null && !HasKeyword() && !HasKeywordInherited())
            {
                if (referenceToInheritFrom.KeywordIsRequired)
                {
                    KeywordInherited = referenceToInheritFrom.Keyword;
                    keywordSet = true;
                }
                else if (IsRequiredKeyword(referenceToInheritFrom.KeywordInherited, Shared.ReferenceTargetKeywords))
                {
                    KeywordInherited = referenceToInheritFrom.KeywordInherited;
                    keywordSet = true;
                }
            }

            return keywordSet;
        }

        /// <summary>
        /// True as soon as any numbering type key of the other reference also exists here. A null
        /// reference gives false.
        /// </summary>
        public bool HasCommonFormat(Reference thatReference)
        {
            if (thatReference != null)
            {
                foreach (string type in thatReference.Number.TokenNumbersByType.Keys)
                {
                    if (Number.TokenNumbersByType.ContainsKey(type))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exact Format equality succeeds first. With ignoreDecorations, formats that differ only
        /// in trailing punctuation also count as the same.
        /// </summary>
        public bool HasSameBaseFormat(Reference reference, bool includeKeyword, bool ignoreDecorations = false, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            if (reference != null && Number != null && reference.Number != null)
            {
                if (!includeKeyword || HasMatchingKeywords(reference, includeInheritedKeyword: false, stringComparisonForKeyword: stringComparisonForKeyword))
                {
                    if (Number.Format == reference.Number.Format)
                        return true;
                    else if (ignoreDecorations)                     // if true then formats are "incompatible" unless there are no decorations
                    {
                        string thisNumberFormat = Number.Format.RemoveTrailingPunctuation();
                        string thatNumberFormat = reference.Number.Format.RemoveTrailingPunctuation();
                        if (thisNumberFormat == thatNumberFormat)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares through GetPlacement with decorations considered. Any placement that
        /// TextComparison treats as compatible means the formats are the same.
        /// </summary>
        public bool HasSameFormat(Reference reference, bool includeKeyword, bool ignoreTrailingDecorations = false, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            return TextComparison.IsCompatible(GetPlacement(this, reference, includeKeyword, ignoreDecorations: false, ignoreTrailingDecorations: ignoreTrailingDecorations, stringComparisonForKeyword: stringComparisonForKeyword));
        }

        /// <summary>
        /// Relies on CompareTo with partial and primitive matching on. A full primitive-format
        /// match always counts, and a partial one only with allowPartialMatch. When includeKeyword
        /// is set, the own keywords must match first.
        /// </summary>
        public bool HasSamePrimitiveFormat(Reference reference, bool includeKeyword, bool allowPartialMatch, bool ignoreDecorations = false, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            if (reference != null && Number != null && reference.Number != null)
            {
                bool keywordMatch = false;
                if (includeKeyword)
                    keywordMatch = HasMatchingKeywords(reference, false, StringComparison.OrdinalIgnoreCase);

                if (!includeKeyword || keywordMatch)
                {
                    ComparisonResult comparisonResult = this.CompareTo(reference, true, true);
                    if ((comparisonResult & ComparisonResult.PrimitiveFormat) != 0)
                        return true;
                    else if (allowPartialMatch && (comparisonResult & ComparisonResult.PrimitiveFormatPartial) != 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With sameIfNoDecorations, two undecorated references count as the same. Otherwise both
        /// decoration strings must be non-empty and equal ignoring case.
        /// </summary>
        public bool HasSameFormatDecorations(Reference reference, bool sameIfNoDecorations, bool includeTrailingPeriods)
        {
            if (reference != null && Number != null && reference.Number != null)
            {
                if (sameIfNoDecorations && !HasDecorations(includeTrailingPeriods) && !reference.HasDecorations(includeTrailingPeriods))
                    return true;
                else if (!string.IsNullOrEmpty(Number.FormatDecorations) && !string.IsNullOrEmpty(reference.Number.FormatDecorations) && string.Compare(Number.FormatDecorations, reference.Number.FormatDecorations, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Equal formats are Exact only when includeTrailingPunctuationRemoved is set and both
        /// numbers agree on whether trailing punctuation was removed; otherwise they are Partial.
        /// Different formats that share any numbering type are also Partial. With includeKeyword,
        /// the raw keywords must compare equal first.
        /// </summary>
        public FormatMatch HasMatchingFormat(Reference reference, bool includeTrailingPunctuationRemoved, bool includeKeyword = true, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            FormatMatch match = FormatMatch.None;
            if (reference != null && Number != null && reference.Number != null)
            {
                if (!includeKeyword || string.Compare(Number.Keyword, reference.Number.Keyword, stringComparisonForKeyword) == 0)
                {
                    if (Number.Format == reference.Number.Format)
                    {
                        match = FormatMatch.Exact;
                        if (!includeTrailingPunctuationRemoved || Number.TrailingPunctuationRemoved != reference.Number.TrailingPunctuationRemoved)
                            match = FormatMatch.Partial;
                    }
                    else if (Number.TokenNumbersByType.HasType(reference.Number.TokenNumbersByType.Keys))
                    {
                        match = FormatMatch.Partial;
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Substring test on the selected format name. For example, IgnoreGuiIndent asks for
        /// "Lowercase".
        /// </summary>
        public bool HasFormatWithCategory(string category)
        {
            return (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(Number.FormatSelected) && Number.FormatSelected.Contains(category));
        }

        public bool HasNumber()
        {
            return (Number.NumberCount > 0);
        }

        /// <summary>
        /// Auto-numbered levels are always trusted. A typed number's level is trusted only with
        /// explicit indentation, or when it is left-justified at the very start of its paragraph.
        /// </summary>
        public bool HasValidLevel()
        {
            if (!Typed || Indentation != null || (Justification == EJustfication.Left && FirstToken.ParagraphCharacterOffset == 0))
                return true;

            return false;
        }

        /// <summary>
        /// Compares the truncated indentation level against Level, which may be a corrected value.
        /// Without indentation there is nothing to disagree with.
        /// </summary>
        public bool HasInconsistentLevel()
        {
            if (Indentation != null && (int)this.GetLevel(useIndentation: true) != Level)
                return true;

            return false;
        }

        public bool HasUnreliableLevel()
        {
            // dropped margin lists have a level of zero and no indentation; therefore, it does not
            // rule out the possibility of being nested, just unknown
            if (Level == 0 && Indentation == null)
                return true;

            return false;
        }

        /// <summary>
        /// Any field code other than EQ makes the tokens invalid. With
        /// skipTokensWithoutReferenceCategory, only tokens carrying a number-reference category are
        /// examined. Null lists and null tokens are passed over.
        /// </summary>
        public static bool HasInvalidFieldCodes(List<ISequentialTokenPlus> tokens, bool skipTokensWithoutReferenceCategory)
        {
            if (tokens != null)
            {
                foreach (ISequentialTokenPlus token in tokens)
                {
                    if (token?.FieldCodes != null && token.FieldCodes.Count > 0)
                    {
                        if (!skipTokensWithoutReferenceCategory || token.HasCategory(Reference.NumberingCategoriesForNumberReferences))
                        {
                            foreach (EFieldCode fieldCode in token.FieldCodes)
                            {
                                if (!Reference.ReferenceFieldCodes.Contains(fieldCode))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The instance form examines every token of the group, whatever its category.
        /// </summary>
        public bool HasInvalidFieldCodes()
        {
            return HasInvalidFieldCodes(Tokens, false);
        }

        /// <summary>
        /// Accepts when the numeric difference to the other reference equals one of the allowed
        /// values. No values means no match.
        /// </summary>
        public bool IsDifference(Reference reference, params decimal[] differencesAllowed)
        {
            if (reference != null && Number != null && reference.Number != null)
            {
                decimal value = Number.GetDifference(reference.Number, true, false);
                foreach (decimal difference in differencesAllowed)
                {
                    if (value == difference)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When CompareTo finds no common ground at all, the raw difference decides, and a
        /// difference of exactly -1 is not counted. For example, -2 returns true but -1 returns
        /// false. When there is a partial number or partial primitive-format match, the two values
        /// are compared directly.
        /// </summary>
        public bool IsNumberLessThan(Reference reference)
        {
            if (reference != null)
            {
                ComparisonResult comparisonResult = CompareTo(reference, true, true);

                if (comparisonResult == ComparisonResult.None)
                {
                    decimal difference = Number.GetDifference(reference.Number, false, false);

                    if (difference != -1 && difference < 0)
                        return true;
                }
                else if ((comparisonResult & (ComparisonResult.NumberPartial | ComparisonResult.PrimitiveFormatPartial)) != 0 && Number.Value < reference.Number.Value)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// If one of the candidate numbering types holds a starting value, that type becomes the
        /// selected format. Returns whether a selection was made.
        /// </summary>
        public bool SetTypeToStartingValue()
        {
            bool typeSet = false;

            string type = Number.TokenNumbersByType.GetTypeOfStartingValue();
            if (!string.IsNullOrEmpty(type))
            {
                Number.SelectAsFormat(type);
                typeSet = true;
            }

            return typeSet;
        }

        public bool HasTypeWithStartingValue()
        {
            if (!string.IsNullOrEmpty(Number.TokenNumbersByType.GetTypeOfStartingValue()))
                return true;

            return false;
        }

        /// <summary>
        /// True only when the given type is the one holding the starting value. Empty input gives
        /// false.
        /// </summary>
        public bool IsTypeWithStartingValue(string typeToCheck)
        {
            if (!string.IsNullOrEmpty(typeToCheck))         // make sure
            {
                string type = Number.TokenNumbersByType.GetTypeOfStartingValue();
                if (!string.IsNullOrEmpty(type))
                {
                    if (typeToCheck == type)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only auto-numbered references have a parent numbering element. Typed ones, or those
        /// without a parent, give null.
        /// </summary>
        public string GetParentAsString()
        {
            string parentText = null;
            if (!Typed && FirstToken != null && FirstToken.NumberingElement != null && FirstToken.NumberingElement.Parent != null)
                parentText = FirstToken.NumberingElement.Parent.Text;

            return parentText;
        }

        /// <summary>
        /// Ordinal, case-sensitive match against the auto-numbering text of the first token. Typed
        /// references and empty text always give false.
        /// </summary>
        public bool HasAutoText(string text)
        {
            if (!string.IsNullOrEmpty(text) && !Typed)
                return (string.Compare(FirstToken?.NumberingElement?.Text, text, StringComparison.Ordinal) == 0);

            return false;
        }

        /// <summary>
        /// Rejects a number glued to foreign text. Starting from the token before the group, the
        /// loop walks back while tokens are attached, and stops after the first token that has
        /// whitespace before it. Any non-period token outside the adjacent reference categories
        /// makes the group invalid. For example, a "(a)" written directly after a plain word is
        /// rejected. The right side is then checked the same way, walking forward.
        /// </summary>
        public bool IsBetweenInvalidTokens()
        {
            // check left or previous tokens

            if (FirstToken != null && FirstToken.Previous != null && !FirstToken.HasWhiteSpaceBefore)
            {
                ISequentialToken token = FirstToken.Previous;
                bool nextWhiteSpaceFound = false;
                do
                {
                    if (token.HasWhiteSpaceBefore)
                        nextWhiteSpaceFound = true;

                    if (token.Text != ".")
                    {
                        if (!token.HasCategory(ReferenceAdjacentCategories))
                            return true;
                    }

                    token = token.Previous;
                } while (token != null && !nextWhiteSpaceFound);
            }

            // check right or later tokens

            if (LastToken != null && LastToken.Next != null && !LastToken.HasWhiteSpaceAfter)
            {
                ISequentialToken token = LastToken.Next;
                bool nextWhiteSpaceFound = false;
                do
                {
                    if (token.HasWhiteSpaceAfter)
                        nextWhiteSpaceFound = true;

                    if (token.Text != ".")
                    {
                        if (!token.HasCategory(ReferenceAdjacentCategories))
                            return true;
                    }

                    token = token.Next;
                } while (token != null && !nextWhiteSpaceFound);
            }

            return false;
        }

        /// <summary>
        /// True when no token follows, or when the next token, after skipping one period if asked,
        /// is missing or on another line. The test compares LineNumber, not paragraph boundaries.
        /// </summary>
        public bool IsAtEndOfParagraph(bool skipFollowingPeriods = true)
        {
            if (LastToken.Next == null)
                return true;

            ISequentialToken token = LastToken.Next;
            if (skipFollowingPeriods && token.Text == ".")
                token = token.Next;

            if (token == null ||
                LastToken.LineNumber != token.LineNumber)
                return true;

            return false;
        }

        /// <summary>
        /// True when the group starts with an opening bracket and ends with its matching closing
        /// bracket, as in "(a)".
        /// </summary>
        public bool HasEnclosingDecorations()
        {
            if (FirstToken.Text.GetEnclosingPunctuationType() == StringHelper.EnclosingPunctuationType.Opening)
            {
                string charToMatch = FirstToken.Text.GetMatchingPunctuatation();
                if (LastToken.Text == charToMatch)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Like HasEnclosingDecorations, but checks the tokens just outside the group.
        /// </summary>
        public bool IsEnclosedByPunctuation()
        {
            if (FirstToken.Previous != null && LastToken.Next != null && FirstToken.Previous.Text.GetEnclosingPunctuationType() == StringHelper.EnclosingPunctuationType.Opening)
            {
                string charToMatch = FirstToken.Previous.Text.GetMatchingPunctuatation();
                if (LastToken.Next.Text == charToMatch)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Drops a trailing closing bracket that closes a bracket opened before the group, but
        /// keeps one that is a decoration. The list is changed in place, and the return value is
        /// true only when a token was removed. For example, "(section 3)" with group tokens "3" and
        /// ")" finds "(" before the group on the same line and removes ")". In "(a)" the opening
        /// "(" is inside the group, so the bracket stays.
        /// </summary>
        public static bool RemoveTrailingPunctuationIfEnclosingAndNotDecoration(List<ISequentialTokenPlus> tokens)
        {
            bool wasBeingPerformed = false;
            if (tokens != null && tokens.Count > 0)
            {
                ISequentialTokenPlus firstTokenOnLine = tokens[0];
                ISequentialTokenPlus lastTokenOnLine = tokens[tokens.Count - 1];

                // Only a closing bracket as the last token starts the check. Every later test can
                // cancel the removal.
                if (lastTokenOnLine.Text.GetEnclosingPunctuationType() == StringHelper.EnclosingPunctuationType.Closing)
                {
                    wasBeingPerformed = true;
                    string charToMatch = lastTokenOnLine.Text.GetMatchingPunctuatation();
                    ISequentialToken token = lastTokenOnLine.Previous;

                    // opening punctuation matches closing
                    while (token != null && token.LineNumber == lastTokenOnLine.LineNumber)
                    {
                        if (token.Text == charToMatch || token.Text == lastTokenOnLine.Text)
                        {
                            wasBeingPerformed = false;
                            break;
                        }

                        if (token.Equals(firstTokenOnLine))
                            break;

                        token = token.Previous;
                    }

                    if (wasBeingPerformed)
                    {
                        // No token before the group on the same line means there is nothing to
                        // close, so the bracket stays.
                        token = firstTokenOnLine.Previous;

                        if (token == null || token.LineNumber != firstTokenOnLine.LineNumber)
                            wasBeingPerformed = false;
                        else
                        {
                            // Brackets are balanced walking backwards from the group start. Each
                            // extra closer raises the count and each opener lowers it. Reaching
                            // zero on the same line finds the opener, for example "( x ) ( 3"
                            // reaches zero at the second "(".
                            int getCount = 1;

                            // find previous matching punctuation from line start
                            while (token != null && token.LineNumber == firstTokenOnLine.LineNumber)
                            {
                                if (token.Text == charToMatch)
                                {
                                    getCount--;
                                    if (getCount == 0)
                                        break;
                                }

                                if (token.Text == lastTokenOnLine.Text)     // count matching punctuation from line start to remove decorations as matching
                                    getCount++;

                                token = token.Previous;
                            }

                            if (token == null || token.LineNumber != firstTokenOnLine.LineNumber)
                                wasBeingPerformed = false;
                        }
                    }

                    if (wasBeingPerformed)
                        tokens.RemoveAt(tokens.Count - 1);
                }
            }

            return wasBeingPerformed;
        }

        /// <summary>
        /// Only the token directly after the group is examined.
        /// </summary>
        public bool IsFollowedByEnclosingPunctuation()
        {
            if (LastToken.Next != null && LastToken.Next.Text.GetEnclosingPunctuationType() == StringHelper.EnclosingPunctuationType.Closing)
                return true;

            return false;
        }

        /// <summary>
        /// True when either reference belongs to a cluster holding more than one reference, or is
        /// part of a sequence within its cluster.
        /// </summary>
        public static bool IsOneInReferenceCluster(Reference firstItem, Reference secondItem)
        {
            if (firstItem != null && firstItem.Cluster != null)
            {
                if (!firstItem.Cluster.IsSingleReference() || firstItem.Cluster.IsReferenceInSequence(firstItem))
                    return true;
            }

            if (secondItem != null && secondItem.Cluster != null)
            {
                if (!secondItem.Cluster.IsSingleReference() || secondItem.Cluster.IsReferenceInSequence(secondItem))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// These three level and alignment tests return false when either reference is null. Level
        /// already includes any correction.
        /// </summary>
        public static bool HasSameAlignment(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null && olderReference.Inline == youngerReference.Inline)
                return true;
            return false;
        }

        public static bool HasSameLevel(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null && olderReference.Level == youngerReference.Level)
                return true;
            return false;
        }

        public static bool HasGreaterOrEqualLevel(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null && olderReference.Level >= youngerReference.Level)
                return true;
            return false;
        }

        /// <summary>
        /// Adds that the pair must not form a sequence when keywords are compared and all
        /// decorations are ignored.
        /// </summary>
        public static bool HasGreaterOrEqualLevelAndNotSequential(Reference olderReference, Reference youngerReference)
        {
            if (HasGreaterOrEqualLevel(olderReference, youngerReference) && !TextComparison.IsSequential(GetPlacement(olderReference, youngerReference, true, true, true)))
                return true;
            return false;
        }
  
        /// <summary>
        /// Centered paragraphs make indentation meaningless. A left-justified older item is only
        /// comparable with a left- or both-justified younger one. A null reference gives false.
        /// </summary>
        public static bool HasValidJustificationForIndentation(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null)
            {
                if (olderReference.Justification == EJustfication.Center || youngerReference.Justification == EJustfication.Center)
                    return false;
                else if (olderReference.Justification == EJustfication.Left && youngerReference.Justification != EJustfication.Left && youngerReference.Justification != EJustfication.Both)
                    return false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// GUI indents are compared only when both have indentation, the older is not the root, and
        /// the justification allows it.
        /// </summary>
        public static bool MeetsGuiIndentComparisonPrerequisites(Reference olderReference, Reference youngerReference)
        {
            bool meetsConditions = false;

            if (olderReference != null && youngerReference != null &&
                olderReference.Indentation != null && youngerReference.Indentation != null &&
                !ReferenceNode.IsRootReference(olderReference) &&
                HasValidJustificationForIndentation(olderReference, youngerReference))
                meetsConditions = true;

            return meetsConditions;
        }

        /// <summary>
        /// Both GUI indent tests return false when the prerequisites fail, so a false result does
        /// not prove the younger is indented more.
        /// </summary>
        public static bool HasGreaterGuiIndent(Reference olderReference, Reference youngerReference)
        {
            if (MeetsGuiIndentComparisonPrerequisites(olderReference, youngerReference))
            {
                if (olderReference.Indentation.GuiIndent > youngerReference.Indentation.GuiIndent)
                    return true;
            }

            return false;
        }

        public static bool HasGreaterOrEqualGuiIndent(Reference olderReference, Reference youngerReference)
        {
            if (MeetsGuiIndentComparisonPrerequisites(olderReference, youngerReference))
            {
                if (olderReference.Indentation.GuiIndent >= youngerReference.Indentation.GuiIndent)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Both references need numbering elements. Otherwise the numbering ids cannot be compared
        /// and the result is false.
        /// </summary>
        public static bool HasSameNumberingId(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null)
            {
                return (olderReference.NumberingElement != null && youngerReference.NumberingElement != null && olderReference.NumberingElement.NumId == youngerReference.NumberingElement.NumId);
            }

            return false;
        }

        /// <summary>
        /// Requires a non-null older reference, because its HasMatchingKeywords is called directly
        /// once the numbering ids differ.
        /// </summary>
        public static bool CanCompareGuiIndent(Reference olderReference, Reference youngerReference)
        {
            return !HasSameNumberingId(olderReference, youngerReference) && olderReference.HasMatchingKeywords(youngerReference, false);
        }

        /// <summary>
        /// Returns true, meaning the indent is ignored, when indentation is missing on either side.
        /// When both have keywords, the indent is ignored exactly when only one keyword is
        /// first-level. A keyword only on the older side also means ignore, and only on the younger
        /// side means compare. Without keywords, the indent is ignored when the younger item is
        /// indented, or when it switches to a lowercase format the older lacks. It is also ignored
        /// when both levels are consistent and the older level is lower.
        /// </summary>
        public static bool IgnoreGuiIndent(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null && olderReference.Indentation != null && youngerReference.Indentation != null)
            {
                if (olderReference.HasKeyword() && youngerReference.HasKeyword())
                {
                    if (olderReference.KeywordIsFirstLevel && !youngerReference.KeywordIsFirstLevel)
                        return true;
                    else if (!olderReference.KeywordIsFirstLevel && youngerReference.KeywordIsFirstLevel)
                        return true;
                    else if (olderReference.KeywordIsFirstLevel && youngerReference.KeywordIsFirstLevel)
                        return false;
                    else if (!olderReference.KeywordIsFirstLevel && !youngerReference.KeywordIsFirstLevel)
                        return false;
                }

                if (olderReference.HasKeyword() && !youngerReference.HasKeyword())
                    return true;
                if (!olderReference.HasKeyword() && youngerReference.HasKeyword())
                    return false;

                if (!olderReference.HasKeyword() && !youngerReference.HasKeyword())
                {
                    if ((olderReference.Indentation.GuiIndent > 0 && youngerReference.Indentation.GuiIndent > 0) || youngerReference.Indentation.GuiIndent > 0)
                        return true;
                    else if (!olderReference.HasFormatWithCategory("Lowercase") && youngerReference.HasFormatWithCategory("Lowercase"))
                        return true;
                    else if (!olderReference.HasInconsistentLevel() && !youngerReference.HasInconsistentLevel() && olderReference.Level < youngerReference.Level)
                        return true;               // try using calculated level in the case of two outlines without keywords
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// An inline younger item fits only after an inline older one. An outline younger item
        /// needs a level at least as deep.
        /// </summary>
        public static bool IsInlineOrGreaterOrEqualLevel(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null)
            {
                if (youngerReference.Inline)
                {
                    if (olderReference.Inline)
                        return true;
                }
                else if (youngerReference.Level >= olderReference.Level)
                    return true;
            }

            return false;
        }

        public static bool HasSameStoryLineNumberAndAlignment(Reference olderReference, Reference youngerReference)
        {
            // same alignment means same type of paragraph, not nesting; lists are not nested in this case
            if (olderReference != null && youngerReference != null && olderReference.Inline == youngerReference.Inline)
            {
                if (olderReference.StoryLineNumber == youngerReference.StoryLineNumber)
                    return true;    // nested list items should not be at the same level
            }

            return false;
        }

        public static bool HasSiblingAlignment(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null)
            {
                // both nonInline, no other criteria needed
                if (!olderReference.Inline && !youngerReference.Inline)
                    return true;

                // both inline, must be at the same storyline number
                if (olderReference.Inline && youngerReference.Inline && olderReference.StoryLineNumber == youngerReference.StoryLineNumber)
                    return true;

                // a leading inline item followed by a nonInline item
                if (olderReference.Inline && olderReference.InlineLeader && !youngerReference.Inline)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Keywords are always compared, because GetPlacement is called with includeKeyword true.
        /// The younger must follow the older directly or by rollover, and must have sibling
        /// alignment when enforceAlignment is set.
        /// </summary>
        public static bool IsSibling(Reference olderReference, Reference youngerReference, bool includeKeyword, bool enforceAlignment = true)
        {
            if (olderReference != null && youngerReference != null)
            {
                TextComparison.ComparisonResult result = GetPlacement(olderReference, youngerReference, true);
                if (result != TextComparison.ComparisonResult.Incompatible)
                {
                    if (TextComparison.IsFollowing(result, true) || TextComparison.IsFollowingRollover(result))
                    {
                        if (!enforceAlignment || HasSiblingAlignment(olderReference, youngerReference))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Catches siblings whose decorations differ. The formats differ with decorations but form
        /// a sequence once decorations are ignored.
        /// </summary>
        public static bool IsSiblingWithInconsistentDecorations(Reference olderReference, Reference youngerReference, bool enforceAlignment = true)
        {
            if (olderReference != null && youngerReference != null)
            {
                if (!olderReference.HasSameFormat(youngerReference, true, false))
                {
                    if (TextComparison.IsSequential(GetPlacement(olderReference, youngerReference, true, true, true)))    // ignore decorations or undecorated items will slip through
                    {
                        if (!enforceAlignment || HasSiblingAlignment(olderReference, youngerReference))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Starts from Incompatible and stays there when a side is null or, with includeKeyword,
        /// the own keywords differ. Formats match when decorations are ignored, when
        /// FormatDecorationsWithFiller is equal, or, with ignoreTrailingDecorations, when it is
        /// equal after trailing punctuation is stripped. Two multi-component numbers are still
        /// compared when their formats differ, but the result gains the IncompatibleDecorations
        /// flag. A pair of term definitions counts as Equal. Any other matching pair takes the
        /// numbering's own placement.
        /// </summary>
        public static TextComparison.ComparisonResult GetPlacement(Reference olderReference, Reference youngerReference, bool includeKeyword = true, bool ignoreDecorations = false, bool ignoreTrailingDecorations = false, StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase)
        {
            TextComparison.ComparisonResult comparisonResult = TextComparison.ComparisonResult.Incompatible;
            bool formatIncompatible = false;

            if (olderReference != null && youngerReference != null && olderReference.Number != null && youngerReference.Number != null)
            {
                bool sameFormat = false;
                if (!includeKeyword || olderReference.HasMatchingKeywords(youngerReference, includeInheritedKeyword: false, stringComparisonForKeyword: stringComparisonForKeyword))     // ignore inherited to be undirectional in comparison by level, etc.
                {
                    if (ignoreDecorations || olderReference.Number.FormatDecorationsWithFiller == youngerReference.Number.FormatDecorationsWithFiller)
                        sameFormat = true;
                    if (ignoreTrailingDecorations)
                    {
                        string olderRefFormat = olderReference.Number.FormatDecorationsWithFiller.RemoveTrailingPunctuation();
                        string youngerRefFormat = youngerReference.Number.FormatDecorationsWithFiller.RemoveTrailingPunctuation();
                        if (olderRefFormat == youngerRefFormat)
                            sameFormat = true;
                    }
                    // Multi-component numbers such as dotted outline numbers are compared anyway.
                    // formatIncompatible records that their decorations differed.
                    if (!sameFormat && olderReference.Number.IsMultiComponentNumber() && youngerReference.Number.IsMultiComponentNumber())
                    {
                        sameFormat = true;
                        formatIncompatible = true;
                    }
                }

                if (sameFormat)
                {
                    if (olderReference.Type == ReferenceType.TermDefinition && youngerReference.Type == ReferenceType.TermDefinition)
                        comparisonResult = TextComparison.ComparisonResult.Equal;
                    else
                        comparisonResult = olderReference.Number.GetPlacement(youngerReference.Number);
                }
            }

            if (formatIncompatible)
                comparisonResult |= TextComparison.ComparisonResult.IncompatibleDecorations;

            return comparisonResult;
        }

        // cascading requires matching decorations (and optionally keywords) and is decided by the numbers themselves
        public static bool IsCascading(Reference olderReference, Reference youngerReference, bool includeEqualValues, bool requireMatchingKeywords = false, bool requireMatchingFormats = true)
        {
            // The decoration check treats two undecorated references as equal and leaves trailing
            // periods out. Either check can be turned off, and the numbers then decide.
            if (olderReference != null && youngerReference != null)
            {
                if (!requireMatchingFormats || olderReference.HasSameFormatDecorations(youngerReference, true, false))
                {
                    if (!requireMatchingKeywords || olderReference.HasMatchingKeywords(youngerReference, false))
                        return olderReference.Number.IsCascading(youngerReference.Number, includeEqualValues);
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the older has a keyword, both have numbers, their placement is
        /// Incompatible, and the numeric difference comes out as -1.
        /// </summary>
        public static bool IsCascadingValue(Reference olderReference, Reference youngerReference)
        {
            if (olderReference != null && youngerReference != null && olderReference.HasNumber() && youngerReference.HasNumber())
            {
                if (olderReference.Number.GetPlacement(youngerReference.Number) == TextComparison.ComparisonResult.Incompatible && olderReference.Number.GetDifference(youngerReference.Number, true, true) == -1)
                {
                    if (olderReference.HasKeyword())
                        return true;
                }
            }
            return false;
        }
     
        /// <summary>
        /// Forwards to the numbering's own check. A null reference gives false.
        /// </summary>
        public static bool IsCascadingChildWithStartingValue(Reference olderReference, Reference youngerReference)
        {
            return (olderReference != null && youngerReference != null && olderReference.Number.IsCascadingChildWithStartingValue(youngerReference.Number));
        }

        /// <summary>
        /// KeywordType is evaluated lazily on first use. A null reference gives false.
        /// </summary>
        public static bool HasNestedLevelKeyword(Reference reference)
        {
            if (reference != null && reference.KeywordType == KeywordCategory.Nested)
                return true;

            return false;
        }

        public static bool IsTyped(Reference reference)
        {
            return (reference != null && reference.Typed);
        }

        /// <summary>
        /// The possible child must be an outline, not inline, and this reference must be inline but
        /// treated as an outline.
        /// </summary>
        public bool IsOutlineReferenceChildOfInline(Reference possibleChildReference)
        {
            return (possibleChildReference != null && !possibleChildReference.Inline && this.InlineButTreatedAsOutline);
        }

        /// <summary>
        /// A single number component whose group carries the SingleLetter category.
        /// </summary>
        public bool IsSingleLetter()
        {
            if (Number.NumberCount == 1 && HasCategory("SingleLetter"))
                return true;

            return false;
        }

        /// <summary>
        /// A single letter without decorations. includeTrailingPeriods decides whether a trailing
        /// period counts as a decoration.
        /// </summary>
        public bool IsSingleLetterUndecorated(bool includeTrailingPeriods)
        {
            if (IsSingleLetter() && !HasDecorations(includeTrailingPeriods))
                return true;

            return false;
        }

        public bool IsSpecialGroupValue()
        {
            return (IsSingleLetter() && Number.IsSpecialGroupValue());
        }

        /// <summary>
        /// Detects a number glued to plain text. Either punctuation at the start touches a
        /// preceding word or integer, or punctuation at the end touches a following word.
        /// Neighbours that are themselves reference numbering do not count.
        /// </summary>
        public bool IsAdjacentToNonReferenceWordOrNumber()
        {
            if (FirstToken.Text.IsPunctuation() && !FirstToken.HasWhiteSpaceBefore && FirstToken.Previous != null && FirstToken.Previous.HasCategory("Word", "Integer") && !FirstToken.Previous.HasCategory("ReferenceNumbering"))
                return true;
            if (LastToken.Text.IsPunctuation() && !LastToken.HasWhiteSpaceAfter && LastToken.Next != null && LastToken.Next.HasCategory("Word") && !LastToken.Next.HasCategory("ReferenceNumbering"))
                return true;

            return false;
        }

        public bool PrecedesConjunctionAndReference()
        {
            // True only when at least one relative-child keyword follows and a ReferenceNumbering
            // token comes right after the last of them.
            ISequentialToken nextToken = LastToken.Next;
            bool foundRelativeKeyword = false;

            while (nextToken != null && nextToken.HasCategory("ReferenceRelativeChildKeyword"))       // such as "as outlined in paragraph(a)"
            {
                foundRelativeKeyword = true;
                nextToken = nextToken.Next;
            }

            if (foundRelativeKeyword && nextToken != null && nextToken.HasCategory("ReferenceNumbering"))
                return true;

            return false;
        }

        /// <summary>
        /// Outline and inline targets, whether auto-numbered or typed. HasTargetOutlineType below
        /// accepts only the two outline kinds.
        /// </summary>
        public bool HasTargetType()
        {
            if (Type == ReferenceType.TargetAuto || Type == ReferenceType.TargetTyped || Type == ReferenceType.TargetInlineAuto || Type == ReferenceType.TargetInlineTyped)
                return true;

            return false;
        }

        public bool HasTargetOutlineType()
        {
            if (Type == ReferenceType.TargetAuto || Type == ReferenceType.TargetTyped)
                return true;

            return false;
        }

        /// <summary>
        /// Keywords are left out only when both sides are term definitions. A null reference gives
        /// false.
        /// </summary>
        public bool IncludeKeywordWhenComparingTo(Reference reference)
        {
            return (reference != null && (Type != ReferenceType.TermDefinition || reference.Type != ReferenceType.TermDefinition));
        }

        /// <summary>
        /// Builds a flag set. Format is set when HasSameFormat holds without keywords, Number when
        /// the number texts match, and the partial and primitive flags only when requested. Text
        /// comparison is ordinal, and case-insensitive only when both sides are cardinal numbers. A
        /// null reference gives None.
        /// </summary>
        public ComparisonResult CompareTo(Reference reference, bool includePartialMatch = false, bool includePrimitiveMatch = false)
        {
            ComparisonResult comparisonResult = ComparisonResult.None;

            if (reference != null)
            {
                StringComparison comparison = StringComparison.Ordinal;
                if (HasCategory(NumberingCategoriesForCaseInsensitiveReferences) && reference.HasCategory(NumberingCategoriesForCaseInsensitiveReferences))
                    comparison = StringComparison.OrdinalIgnoreCase;

                if (HasSameFormat(reference, includeKeyword: false, ignoreTrailingDecorations: false))
                    comparisonResult |= ComparisonResult.Format;
                if (Number.CompareText(reference.Number, comparison))
                    comparisonResult |= ComparisonResult.Number;
                if (includePartialMatch && Number.ComparePartialText(reference.Number, comparison))
                    comparisonResult |= ComparisonResult.NumberPartial;

                if (includePrimitiveMatch)
                {
                    if (Number.ComparePrimitiveFormat(reference.Number, comparison))
                        comparisonResult |= ComparisonResult.PrimitiveFormat;
                    if (includePartialMatch && Number.ComparePrimitivePartialFormat(reference.Number, comparison))
                        comparisonResult |= ComparisonResult.PrimitiveFormatPartial;
                }
            }

            return comparisonResult;
        }

        /// <summary>
        /// A symbol keyword prints the first token's text followed by its UTF-16 bytes in hex, for
        /// example "-" followed by [2D-00]. Otherwise the description is printed. The story line
        /// number follows in brackets. The padding adds paddingBeforeDescription minus the
        /// description length in spaces, then a tab; with 20 and an 8-character description that is
        /// 12 spaces. The description text is appended for every type except term definitions.
        /// </summary>
        public override string ToString(int paddingBeforeDescription = -1)
        {
            StringBuilder builder = new StringBuilder();
            if (KeywordIsSymbol)
                builder.AppendFormat("{0}[{1}]", FirstToken.Text, BitConverter.ToString(Encoding.Unicode.GetBytes(FirstToken.Text)));
            else
                builder.AppendFormat("{0}", Description);
            builder.AppendFormat("[{0}]", StoryLineNumber);

            if (paddingBeforeDescription > 0 && !string.IsNullOrEmpty(Description))
            {
                int paddingNeeded = paddingBeforeDescription - (Description.Length);
                for (int i = 1; i <= paddingNeeded; i++)
                    builder.Append(" ");

                builder.Append("\t");
            }

            if (!string.IsNullOrEmpty(DescriptionText) && Type != ReferenceType.TermDefinition)
                builder.AppendFormat(" => {0}", DescriptionText);

            return builder.ToString();
        }

        #endregion Methods

        /// <summary>
        /// Backing field for Typed. References start as typed until Initialize finds
        /// auto-numbering.
        /// </summary>
        private bool _typed = true;
    }
}
