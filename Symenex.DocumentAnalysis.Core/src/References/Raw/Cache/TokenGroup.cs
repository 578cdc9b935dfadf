/*
 * Wraps a run of sequential tokens as one unit and derives layout facts about it, such as whether
 * it starts a paragraph, has text before or after it on its line, sits in a table cell or spans
 * columns. The list constructor, or Initialize, copies the tokens, builds a description from their
 * combined text and runs AnalyzeTokens once, which caches those facts in properties. The text
 * constructor instead gives a group with no tokens and only a fixed description. The remaining
 * queries read the cached facts or step through the tokens' Previous and Next links to test
 * neighbors for categories, text, punctuation and white space, and the category methods read or
 * write categories on every token in the group; groups order by an Id taken from the first token.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// TToken is a reference type so that neighbors reached through Previous and Next can be cast
    /// with as; a neighbor of another token type comes back null and ends any walk or test that
    /// reads it. The debugger shows a group by its Description.
    /// </summary>
    [DebuggerDisplay("{Description}")]
    public class TokenGroup<TToken> : IComparable<TokenGroup<TToken>>
       where TToken : class, ISequentialTokenPlus
    {
        /// <summary>
        /// Text returned by Description when no description was set and by GetIndentAsString when
        /// the first token has no indent; because it is not empty, IsEmpty reports false for such
        /// groups.
        /// </summary>
        public const string DescriptionNotAvailable = "None";
        /// <summary>
        /// Chooses which stored string Description returns; Initialize always switches it to
        /// Tokens, replacing a setting given to the text constructor.
        /// </summary>
        public enum DescriptionFrom
        {
            None,
            Setting,
            Tokens
        };
        /// <summary>
        /// Runs in the list constructor before the null and empty check, so it may add or remove
        /// tokens in place and the group is built from what remains; the list constructor does not
        /// look at its bool result.
        /// </summary>
        public delegate bool TokenPreProcessor(List<TToken> tokens);

        /// <summary>
        /// Left null until AnalyzeTokens or a caller sets it; while null, FirstTokenNonDelimiter
        /// falls back to FirstToken.
        /// </summary>
        private TToken _firstTokenNonDelimiter;
        /// <summary>
        /// Same fallback as the first-token field, against LastToken; AnalyzeTokens sets it from
        /// the forward walk.
        /// </summary>
        private TToken _lastTokenNonDelimiter;
        private List<TToken> _tokens;

        #region Properties
        public int Count => Tokens.Count;

        /// <summary>
        /// Returns DescriptionNotAvailable for DescriptionFrom.None, so the result is null only
        /// when the chosen stored string is null.
        /// </summary>
        public string Description
        {
            get
            {
                string description = TokenGroup<TToken>.DescriptionNotAvailable;
                switch (DescriptionType)
                {
                    case DescriptionFrom.Setting:
                        description = DescriptionFromSetting;
                        break;
                    case DescriptionFrom.Tokens:
                        description = DescriptionFromTokens;
                        break;
                }
                return description;
            }
        }

        protected string DescriptionFromSetting { get; set; }

        protected string DescriptionFromTokens { get; set; }

        public DescriptionFrom DescriptionType { get; protected set; }

        /// <summary>
        /// Takes the first token's Id, subtracting 100000000 when it is larger than that: 100000042
        /// gives 42, and 42 stays 42. An empty group gives IdInvalid. CompareTo orders groups by
        /// this value.
        /// </summary>
        public int Id
        {
            get
            {
                if (FirstToken != null)
                {
                    if (FirstToken.Id > 100000000)
                    {
                        return FirstToken.Id - 100000000;
                    }
                    else
                    {
                        return FirstToken.Id;
                    }
                }
                return IdInvalid;
            }
        }

        /// <summary>
        /// True only when the group has tokens before it on its line and has not been marked
        /// InlineButTreatedAsOutline; TokensBefore comes from AnalyzeTokens, so a group that was
        /// never analyzed reads false.
        /// </summary>
        public bool Inline
        {
            get
            {
                if (!TokensBefore || InlineButTreatedAsOutline)
                {
                    return false;
                }
                return true;
            }
        }

        public bool InlineLeader { get; set; }

        public bool InlineButTreatedAsOutline { get; set; }

        public bool ParagraphStart { get; protected set; }

        /// <summary>
        /// StoryLineNumber, StoryType and Indentation come from the first token alone; later tokens
        /// in the group are not consulted.
        /// </summary>
        public int StoryLineNumber
        {
            get
            {
                if (FirstToken != null)
                {
                    return FirstToken.StoryLineNumber;
                }
                return StoryLineInvalid;
            }
        }

        public EStoryType StoryType
        {
            get
            {
                if (FirstToken != null)
                {
                    return FirstToken.StoryType;
                }
                return EStoryType.Unknown;
            }
        }

        public bool InTable
        {
            get
            {
                if (TableCell != null)
                {
                    return true;
                }
                return false;
            }
        }

        public EJustfication Justification { get; protected set; }

        public TToken FirstToken
        {
            get
            {
                if (Tokens != null &&
                    Tokens.Count > 0)
                {
                    return Tokens[0];
                }
                return default(TToken);
            }
        }

        /// <summary>
        /// The public setter lets a caller replace the value AnalyzeTokens stored; setting null
        /// restores the fallback to FirstToken.
        /// </summary>
        public TToken FirstTokenNonDelimiter
        {
            get
            {
                if (_firstTokenNonDelimiter == null)
                {
                    return FirstToken;
                }
                return _firstTokenNonDelimiter;
            }
            set { _firstTokenNonDelimiter = value; }
        }

        public Indent Indentation
        {
            get
            {
                if (FirstToken != null)
                {
                    return FirstToken.Indent;
                }
                return null;
            }
        }

        public TToken LastToken
        {
            get
            {
                if (Tokens != null &&
                    Tokens.Count > 0)
                {
                   return Tokens[Tokens.Count - 1];
                }
                return default(TToken);
            }
        }

        public TToken LastTokenNonDelimiter
        {
            get
            {
                if (_lastTokenNonDelimiter == null)
                {
                    return LastToken;
                }
                return _lastTokenNonDelimiter;
            }
            set { _lastTokenNonDelimiter = value; }
        }

        /// <summary>
        /// Computed only when the group lies in a table cell of column 0; for any other group it
        /// stays false.
        /// </summary>
        public bool SpansMultipleColumns { get; protected set; }

        public TableCell TableCell { get; protected set; }

        public bool TokensAfter { get; protected set; }

        public bool TokensAfterIndicateOutline { get; protected set; }

        /// <summary>
        /// Returned by Id for a group with no tokens; as a public instance field it can be changed
        /// per group.
        /// </summary>
        public int IdInvalid = -1;

        /// <summary>
        /// Returned by StoryLineNumber for a group with no tokens.
        /// </summary>
        public int StoryLineInvalid = -1;

        public bool TokensBefore { get; protected set; }

        protected bool TokenPreProcessorResult { get; set; }

        /// <summary>
        /// Created empty on first read, so Tokens and Count never see a null list, even for a group
        /// from the text constructor.
        /// </summary>
        public List<TToken> Tokens
        {
            get
            {
                return _tokens ?? (_tokens = new List<TToken>());
            }
            private set { _tokens = value; }
        }
        #endregion
       
        #region Constructors
        /// <summary>
        /// Builds a group with no tokens and a fixed description; null or empty text leaves
        /// DescriptionType at None. AnalyzeTokens is not run, so layout flags keep their defaults
        /// and token-based queries see an empty list.
        /// </summary>
        public TokenGroup(string descriptionFromSetting)
        {
            if (string.IsNullOrEmpty(descriptionFromSetting))
            {
                DescriptionType = DescriptionFrom.None;
                return;
            }
            DescriptionType = DescriptionFrom.Setting;
            DescriptionFromSetting = descriptionFromSetting;
        }

        /// <summary>
        /// The preprocessor runs first and may change the list; a list that is then null or empty
        /// raises ArgumentNullException, so every group from this constructor has at least one
        /// token, which AnalyzeTokens relies on.
        /// </summary>
        public TokenGroup(List<TToken> tokens,
                          TokenPreProcessor tokenPreProcessor = null)
        {
            if (tokenPreProcessor != null)
            {
                tokenPreProcessor(tokens);
            }
            if (tokens == null ||
                tokens.Count == 0)
            {
                throw new ArgumentNullException("tokens");
            }
            Initialize(tokens);
        }
        #endregion
                     
        #region Methods
        /// <summary>
        /// Copies the references into the group's own list, so later changes to the caller's list
        /// do not affect the group, then sets the description from the combined text and reruns
        /// AnalyzeTokens. Null is ignored; an empty list reaches AnalyzeTokens, which reads the
        /// first and last token, so callers must pass at least one token.
        /// </summary>
        public void Initialize(List<TToken> tokens)
        {
            if (tokens != null)
            {
                Tokens.Clear();
                Tokens.AddRange(tokens);
                DescriptionFromTokens = GetCombinedText();
                DescriptionType = DescriptionFrom.Tokens;
                AnalyzeTokens();
            }
        }

        /// <summary>
        /// A token starts a line when it has no preceding token of type TToken, its predecessor has
        /// a different LineNumber, or it carries LineBreakBefore. The token itself must not be
        /// null.
        /// </summary>
        public static bool IsFirstTokenInLine(TToken token)
        {
            TToken priorToken = token.Previous as TToken;
            if (priorToken == null ||
                priorToken.LineNumber != token.LineNumber ||
                token.LineBreakBefore)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of IsFirstTokenInLine, but the line-break flag is read on the next token, since a
        /// break before the next token ends this one's line.
        /// </summary>
        protected static bool IsLastTokenInLine(TToken token)
        {
            TToken nextToken = token.Next as TToken;
            if (nextToken == null ||
                nextToken.LineNumber != token.LineNumber ||
                nextToken.LineBreakBefore)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subclasses return true to make AnalyzeTokens widen the group's start and end over
        /// adjacent opening punctuation; with false both walks return FirstToken and LastToken
        /// unchanged.
        /// </summary>
        protected virtual bool RequiresDelimiterCheck()
        {
            return false;
        }

        /// <summary>
        /// Walks back from FirstToken while the previous token is on the same story line and opens
        /// a quotation or parenthesis. Both halves of the break test reduce to the same check, so
        /// the TermDefinitionDelimiter category does not change the result. For example, with
        /// tokens word ( " Term and Term first, the walk passes " and ( and stops at word,
        /// returning (.
        /// </summary>
        protected TToken GetFirstTokenOrPreviousDelimiter()
        {
            TToken token = FirstToken;
            if (RequiresDelimiterCheck())
            {
                int currentParagraphNumber = FirstToken.StoryLineNumber;
                TToken previousToken;

                while (token.Previous != null)
                {
                    previousToken = token.Previous as TToken;

                    if (previousToken == null ||
                        previousToken.StoryLineNumber != currentParagraphNumber)
                    {
                        break;
                    }

                    bool tokenIsDelimiter = previousToken.HasCategory("TermDefinitionDelimiter");
                    StringHelper.EnclosingPunctuationType punctuationType = StringHelper.GetEnclosingPunctuationType(previousToken.Text, StringHelper.DifficultToMatchEnclosingPunctuationStrings);

                    if ((!tokenIsDelimiter &&
                         punctuationType != StringHelper.EnclosingPunctuationType.OpenQuotation &&
                         punctuationType != StringHelper.EnclosingPunctuationType.OpenParenthesis) ||
                        (tokenIsDelimiter &&
                         punctuationType != StringHelper.EnclosingPunctuationType.OpenQuotation &&
                         punctuationType != StringHelper.EnclosingPunctuationType.OpenParenthesis))
                    {
                        break;
                    }
                    token = previousToken;
                }
            }
            return token;
        }

        /// <summary>
        /// Walks forwards like GetFirstTokenOrPreviousDelimiter, but only opening punctuation extends
        /// the end, and the walk stops at the story line given by the caller.
        /// </summary>
        protected TToken GetLastTokenOrFollowingDelimiter(int currentParagraphNumber)
        {
            TToken token = LastToken;
            if (RequiresDelimiterCheck())
            {
                TToken nextToken;

                // The story line comes from the caller; AnalyzeTokens passes the line of the
                // widened start, which is the first token's line since the backward walk never
                // leaves it.
                while (token.Next != null)
                {
                    nextToken = token.Next as TToken;

                    if (nextToken == null ||
                        nextToken.StoryLineNumber != currentParagraphNumber)
                    {
                        break;
                    }

                    bool tokenIsDelimiter = nextToken.HasCategory("TermDefinitionDelimiter");
                    StringHelper.EnclosingPunctuationType punctuationType = StringHelper.GetEnclosingPunctuationType(nextToken.Text, StringHelper.DifficultToMatchEnclosingPunctuationStrings);

                    // Breaks on any token that does not open a quotation, whatever its delimiter
                    // category; an opening parenthesis ends this walk, unlike the backward one.
                    if ((!tokenIsDelimiter &&
                         punctuationType != StringHelper.EnclosingPunctuationType.OpenQuotation) ||
                        (tokenIsDelimiter &&
                         punctuationType != StringHelper.EnclosingPunctuationType.OpenQuotation))
                    {
                        break;
                    }
                    token = nextToken;
                }
            }
            return token;
        }

        /// <summary>
        /// Returns the token after LastToken, or after LastTokenNonDelimiter when skipDelimiter is
        /// true; null at the end of the chain or when that token is not a TToken. A one-argument
        /// call binds here, since the two-argument overload has no defaults.
        /// </summary>
        public virtual TToken GetFollowingToken(bool skipDelimiter)
        {
            if (!skipDelimiter)
            {
                return LastToken.Next as TToken;
            }
            return LastTokenNonDelimiter.Next as TToken;
        }
       
        /// <summary>
        /// Only a group that starts a paragraph can qualify. It then counts as an outline marker
        /// when what follows is not exactly one space, when the token after the widened end is
        /// missing or in another paragraph, or when that token is Capitalized. For example, a
        /// paragraph-start "1." followed by a tab returns true at the first test.
        /// </summary>
        public bool HasOutlineIndicators()
        {
            if (ParagraphStart)
            {
                if (!IsFollowedBySingleWhiteSpace())
                {
                    return true;
                }
                TToken token = GetFollowingToken(true);
                if (ReferenceCommon.IsNullOrDifferentParagraph(token, FirstToken))
                {
                    return true;
                }
				if (token.HasCategory("Capitalized"))
				{
					return true;
				}
            }
            return false;
        }

        /// <summary>
        /// Fills the cached layout flags, and the order matters: the widened start must be set
        /// before the widened end, which takes its story line, and both, plus ParagraphStart,
        /// before HasOutlineIndicators, which reads them. TableCell is set before InTable is read.
        /// Needs at least one token.
        /// </summary>
        protected void AnalyzeTokens()
        {
            this.ParagraphStart = StartsParagraph(FirstToken);
            this.TokensBefore = !IsFirstTokenInLine(FirstToken);
            this.TokensAfter = !IsLastTokenInLine(LastToken);
            this.FirstTokenNonDelimiter = GetFirstTokenOrPreviousDelimiter();
            this.LastTokenNonDelimiter = GetLastTokenOrFollowingDelimiter(FirstTokenNonDelimiter.StoryLineNumber);
            this.TokensAfterIndicateOutline = HasOutlineIndicators();
            this.Justification = FirstToken == null ? EJustfication.Unknown : FirstToken.Justification;
            this.TableCell = RetrievedTokens.GetTableCell(FirstToken);
            if (InTable &&
                TableCell.Column == 0)
            {
                // Only groups whose cell is in column 0 are checked for running into other
                // columns.
                this.SpansMultipleColumns = !AreTokensInSameColumn();
            }
        }

        public string GetCombinedText()
        {
            return TokenHelper.GetCombinedText(Tokens);
        }

        /// <summary>
        /// Keeps, in order, each token that can be cast to TTokenTo and drops the rest, so the
        /// result may be shorter than the input; only references are placed in the new list, not
        /// copies of the tokens.
        /// </summary>
        public static List<TTokenTo> GetConverted<TTokenFrom, TTokenTo>(IList<TTokenFrom> tokenListToConvert)
            where TTokenFrom : class, IToken
            where TTokenTo : class, ISequentialToken
        {
            List<TTokenTo> copiedTokens = new List<TTokenTo>();
            foreach (TTokenFrom tokenFrom in tokenListToConvert)
            {
                TTokenTo tokenTo = tokenFrom as TTokenTo;
                if (tokenTo != null)
                {
                    copiedTokens.Add(tokenTo);
                }
            }
            return copiedTokens;
        }
        
        /// <summary>
        /// A group counts as a heading only when its first token's justification, cached by
        /// AnalyzeTokens, is Center.
        /// </summary>
        public bool IsHeading()
        {
            if (Justification == EJustfication.Center)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the token sits at paragraph offset zero or below, or is first on its line, so
        /// a token after a line break inside a paragraph also counts; null gives false.
        /// </summary>
        public static bool StartsParagraph(TToken token)
        {
            if (token != null)
            {
                if (token.ParagraphCharacterOffset <= 0 ||
                    IsFirstTokenInLine(token))
                {
                    return true;
                }
            }
            return false;
        }  
     
        /// <summary>
        /// Needs two or more tokens; with fewer it returns true. Tokens without a table cell are
        /// skipped and do not reset the last seen column, and the method returns false at the first
        /// cell token whose column differs from the previous cell token's. For example, columns 0,
        /// none, 0 give true and 0, 0, 1 give false.
        /// </summary>
        protected static bool AreTokensInSameColumn(List<TToken> tokens)
        {
            if (tokens != null &&
                tokens.Count > 0 &&
                tokens.Count > 1)
            {
                // Becomes true once any token with a cell has been seen, so the first cell token
                // only records its column.
                bool tableCellSpansMultipleColumns = false;
                int priorIteratedColumn = -1;

                foreach (TToken token in tokens)
                {
                    if (token != null &&
                        token.TableCell != null)
                    {
                        if (priorIteratedColumn != token.TableCell.Column &&
                            tableCellSpansMultipleColumns)
                        {
                            return false;
						}
                        priorIteratedColumn = token.TableCell.Column;
                        tableCellSpansMultipleColumns = true;
                    }
                }
            }
            return true;
        }

        public bool AreTokensInSameColumn()
        {
            return AreTokensInSameColumn(Tokens);
        }
             
        /// <summary>
        /// A group built without setting text reports "None" and is not empty; through the public
        /// constructors and Initialize, only a token description whose combined text is null or
        /// empty gives true.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(this.Description);
        }

        public bool IsFollowedBy(string category)
        {
            // The guard and the category test both use the token after LastToken, even when the
            // non-delimiter end has been widened.
            return (LastToken?.Next != null &&
                    LastToken.Next.HasCategory(category));
        }
       
        /// <summary>
        /// Like the single-category overload, this tests only the token right after LastToken; a
        /// null or empty set gives false.
        /// </summary>
        public bool IsFollowedBy(HashSet<string> categories)
        {
            return (LastToken?.Next != null &&
                    categories != null &&
                    categories.Count > 0 &&
                    LastToken.Next.HasCategory(categories));
        }

        /// <summary>
        /// Needs a following token, white space after this token, a count below two and no tab: one
        /// space gives true, two spaces or a tab give false, and a null token gives false.
        /// </summary>
        public static bool IsFollowedBySingleWhiteSpace(TToken token)
        {
            return (token?.Next != null &&
                    token.HasWhiteSpaceAfter &&
                    token.WhiteSpaceAfterCount < 2 &&
                    !token.HasTabAfter);
        }

        /// <summary>
        /// Measured after LastTokenNonDelimiter, which may lie past LastToken when AnalyzeTokens
        /// widened the end.
        /// </summary>
        public bool IsFollowedBySingleWhiteSpace()
        {
            return IsFollowedBySingleWhiteSpace(LastTokenNonDelimiter);
        }
       
        /// <summary>
        /// Compares the whole text of the single token after LastToken against the set, using the
        /// set's own comparer.
        /// </summary>
        public bool IsFollowedByText(HashSet<string> text)
        {
            if (text != null)
            {
                if (LastToken?.Next != null)
                {
                    return text.Contains(LastToken.Next.Text);
                }
            }
            return false;
        }

        /// <summary>
        /// Starts from LastToken, or, when asked, from the last punctuation token that follows it,
        /// and lets TokenLinkedList decide whether text comes next under the given comparison. Null
        /// or empty text, or no next token, gives false.
        /// </summary>
        public bool IsFollowedByTokensWithText(string text,
                                               bool skipToLastFollowingPunctuation,
                                               StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (LastToken?.Next != null)
                {
                    ISequentialToken token = LastToken;
                    if (skipToLastFollowingPunctuation)
                    {
                        token = ReferenceCommon.SkipWhileFollowedBy(token, ReferenceCommon.IsPunctuation);
                    }
                    return TokenLinkedList.IsTokenFollowedBy(null, token, text, comparison);
                }
            }
            return false;
        }

        /// <summary>
        /// Tries each text in the set's enumeration order and returns true at the first match;
        /// unlike the single-text overload it does not filter out empty strings.
        /// </summary>
        public bool IsFollowedByTokensWithText(HashSet<string> texts,
                                               bool skipToLastFollowingPunctuation,
                                               StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
        {
            if (texts != null &&
                LastToken != null &&
                LastToken.Next != null)
            {
                ISequentialToken token = LastToken;
                if (skipToLastFollowingPunctuation)
                {
                    token = ReferenceCommon.SkipWhileFollowedBy(token, ReferenceCommon.IsPunctuation);
                }
                foreach (string text in texts)
                {
                    if (TokenLinkedList.IsTokenFollowedBy(null, token, text, comparison))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tests only the token right before FirstToken; a null or empty set gives false.
        /// </summary>
        public bool IsPrecededBy(HashSet<string> categories)
        {
            return (FirstToken != null &&
                    FirstToken.Previous != null &&
                    categories != null &&
                    categories.Count > 0 &&
                    FirstToken.Previous.HasCategory(categories));
        }

        public bool IsPrecededByTokensWithText(string text, StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (FirstToken?.Previous != null)
                {
                    return TokenLinkedList.IsTokenPrecededBy(null, FirstToken, text, comparison);
                }
            }
            return false;
        }

        /// <summary>
        /// Each text goes through the single-text overload, so null or empty entries are skipped
        /// rather than matched.
        /// </summary>
        public bool IsPrecededByTokensWithText(IEnumerable<string> texts, StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
        {
            if (texts != null &&
                FirstToken != null &&
                FirstToken.Previous != null)
            {
                foreach (string text in texts)
                {
                    if (IsPrecededByTokensWithText(text, comparison))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// One set serves both sides, so the tokens before and after need not form a pair: with the
        /// set ( and ), both ( X ) and ) X ( give true. The group must hold tokens, since
        /// FirstToken and LastToken are read without a null check.
        /// </summary>
        public bool IsBetweenPunctuation(HashSet<string> punctuation)
        {
            if (punctuation != null &&
                FirstToken.Previous != null &&
                punctuation.Contains(FirstToken.Previous.Text) &&
                LastToken.Next != null &&
                punctuation.Contains(LastToken.Next.Text))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Also needs a previous token, so white space before the very first token of the chain
        /// does not count.
        /// </summary>
        public bool IsPrecededByWhiteSpace()
        {
            if ((FirstToken?.Previous != null) &&
                (FirstToken.HasWhiteSpaceBefore))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike IsPrecededByWhiteSpace, this does not check that neighbors exist, and it reads
        /// FirstToken and LastToken directly, so the group must hold tokens.
        /// </summary>
        public bool IsBetweenWhiteSpace()
        {
            if (FirstToken.HasWhiteSpaceBefore &&
                LastToken.HasWhiteSpaceAfter)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns " =&gt; " plus Description, e.g. " =&gt; Term", or an empty string when
        /// Description is null or empty; a group of type None gives " =&gt; None".
        /// </summary>
        public virtual string ToString(int paddingBeforeDescription = -1)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(Description))
            {
                stringBuilder.AppendFormat(" => {0}", Description);
            }          
            return stringBuilder.ToString();
        }
      
        /// <summary>
        /// Writes nothing for a null or empty group. Otherwise appends one line in UTF-8;
        /// Encoding.GetBytes does not emit the byte-order mark, so each call adds only the line's
        /// bytes at the stream's current position. The group type is fixed to ISequentialTokenPlus
        /// rather than TToken.
        /// </summary>
        public static void WriteDescriptionToFile(System.IO.FileStream fileStream, TokenGroup<ISequentialTokenPlus> tokenGroup, int longestDescription = -1)
        {
            if (tokenGroup != null)
            {
                if (tokenGroup.Tokens != null &&
                    tokenGroup.Tokens.Count > 0)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(tokenGroup.ToString(longestDescription));
                    stringBuilder.Append(Environment.NewLine);
                    Encoding encoding = new UTF8Encoding(true);
                    byte[] text = encoding.GetBytes(stringBuilder.ToString());
                    fileStream.Write(text, 0, text.Length);
                }
            }
        }

        /// <summary>
        /// Orders by Id and places any group after null; for example Ids 100000007 and 3 become 7
        /// and 3, so the second sorts first. Groups with no tokens compare by IdInvalid.
        /// </summary>
        public int CompareTo(TokenGroup<TToken> other)
        {
            if (other == null)
            {
                return 1;
            }
            return Id.CompareTo(other.Id);
        }
        /// <summary>
        ///   Determines if any token has a category.
        /// </summary>
        public bool HasCategory(string category)
        {
            // A null or empty category gives false; otherwise the result is true at the first
            // token that has it. Every token must be non-null here, unlike in the set overload.
            if (!string.IsNullOrEmpty(category))
            {
                foreach (TToken token in this.Tokens)
                {
                    if (token.HasCategory(category))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        ///   Determines if there is a single token with a category.
        /// </summary>
        public bool HasSingleCategory(string category)
        {
            // Requires exactly one token; more than one gives false even when all share the
            // category.
            if (this.Tokens.Count == 1 &&
                HasCategory(category))
            {
                return true;
            }
            return false;
        }

        public bool HasSingleCategory(HashSet<string> categories)
        {
            if (categories != null &&
                this.Tokens.Count == 1 &&
                HasCategory(categories))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null tokens are skipped; a null or empty set gives false.
        /// </summary>
        public bool HasCategory(HashSet<string> categories)
        {
            if (categories != null &&
                categories.Count > 0)
            {                
                foreach (TToken token in Tokens)
                {
                    if (token != null &&
                        token.HasCategory(categories))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the category to every token in the group, not to a single one; a null or empty
        /// category adds nothing.
        /// </summary>
        public void AddCategory(string category)
        {
            if (!string.IsNullOrEmpty(category))
            {
                foreach (TToken token in Tokens)
                {
                    token.AddCategories(category);
                }
            }
        }

        /// <summary>
        /// Passes the whole array to each token; null adds nothing, but an empty array still
        /// reaches each token.
        /// </summary>
        public void AddCategory(params string[] categories)
        {
            if (categories != null)
            {
                foreach (TToken token in Tokens)
                {
                    token.AddCategories(categories);
                }
            }
        }

        /// <summary>
        /// A null or empty set adds nothing.
        /// </summary>
        public void AddCategory(HashSet<string> categories)
        {
            if (categories != null &&
                categories.Count > 0)
            {
                foreach (TToken token in Tokens)
                {
                    token.AddCategories(categories);
                }
            }
        }

        /// <summary>
        /// Works per token: only tokens already carrying one of existingCategories get the new
        /// ones, and the result is true when at least one did.
        /// </summary>
        public bool AddCategoryIfCategoriesExist(HashSet<string> existingCategories, HashSet<string> categoriesToAdd)
        {
            bool add = false;
            if (existingCategories != null &&
                categoriesToAdd != null)
            {
                foreach (TToken token in Tokens)
                {
                    if (token.HasCategory(existingCategories))
                    {
                        token.AddCategories(categoriesToAdd);
                        add = true;
                    }
                }
            }
            return add;
        }

        /// <summary>
        /// True when any token holds any of the listed codes; null tokens and tokens without field
        /// codes are skipped.
        /// </summary>
        public bool HasFieldCode(List<EFieldCode> fieldCodes)
        {
            if (fieldCodes != null &&
                fieldCodes.Count > 0)
            {
                foreach (TToken token in Tokens)
                {
                    if (token != null &&
                        token.FieldCodes != null)
                    {
                        foreach (EFieldCode fieldCode in fieldCodes)
                        {
                            if (token.FieldCodes.Contains(fieldCode))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The null-conditional chain yields null for a null token or list, and a comparison with
        /// null is false, so such tokens are skipped.
        /// </summary>
        public bool HasFieldCodes()
        {
            foreach (TToken token in Tokens)
            {
                if (token?.FieldCodes?.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True at the first non-null token with any listed flag. Enum.HasFlag is true for a value
        /// of zero, so a zero member in the list would match every non-null token.
        /// </summary>
        public bool HasFontEffect(List<EFontEffect> eFontEffects)
        {
            if (eFontEffects != null &&
                eFontEffects.Count > 0)
            {
                foreach (TToken token in Tokens)
                {
                    if (token != null)
                    {
                        foreach (EFontEffect eFontEffect in eFontEffects)
                        {
                            if (token.FontEffect.HasFlag(eFontEffect))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        ///   Determines if last token in the group has a trailing period.
        /// </summary>
        public bool HasTrailingPeriod()
        {
            // The last token's text must be exactly a period, so a token such as "etc." with the
            // period attached does not count.
            if (LastToken != null &&
                LastToken.Text == ".")
            {
				return true;
            }
            return false;
        }

        /// <summary>
        /// Walks back from FirstToken, passing punctuation unless includePunctuation is set. The
        /// stop test compares LineNumber, not a paragraph number, so it ends at the first token on
        /// another line. A found token that is not a TToken gives null instead of continuing the
        /// walk.
        /// </summary>
        public TToken GetPrecedingToken(bool includePunctuation = false,
                                        bool stopIfDifferentParagraph = true)
        {
            if (FirstToken != null)
            {
                ISequentialToken sequentialTokenPrior = FirstToken.Previous;
                while (sequentialTokenPrior != null)
                {                  
                    if (stopIfDifferentParagraph &&
                        sequentialTokenPrior.LineNumber != FirstToken.LineNumber)
                    {
                        break;
                    }
                    if (includePunctuation ||
                        !StringHelper.IsPunctuation(sequentialTokenPrior.Text))
                    {
                        return sequentialTokenPrior as TToken;
                    }
                    sequentialTokenPrior = sequentialTokenPrior.Previous;     
                }
            }
            return default(TToken);
        }

        /// <summary>
        /// Forward mirror of GetPrecedingToken, measured from LastToken and its LineNumber; both
        /// flags must be given, and with them this overload is chosen over the one-flag version.
        /// </summary>
        public TToken GetFollowingToken(bool includePunctuation,
                                        bool stopIfDifferentParagraph)
        {
            if (LastToken != null)
            {
                ISequentialToken sequentialTokenNext = LastToken.Next;
                while (sequentialTokenNext != null)
                {
                    if (stopIfDifferentParagraph &&
                        sequentialTokenNext.LineNumber != LastToken.LineNumber)
                    {
                        break;
                    }
                    if (includePunctuation ||
                        !StringHelper.IsPunctuation(sequentialTokenNext.Text))
                    {
                        return sequentialTokenNext as TToken;
                    }
                    sequentialTokenNext = sequentialTokenNext?.Next;
                }
            }
            return default(TToken);
        }
        /// <summary>
        ///   Returns the first token's Word indent in a string.
        /// </summary>
        public string GetIndentAsString()
        {
            if (FirstToken == null ||
                FirstToken.Indent == null)
            {
                return TokenGroup<TToken>.DescriptionNotAvailable;
            }
            StringBuilder stringBuilder = new StringBuilder();
            // GI is always written, so the Length checks before later parts always see text and
            // add a space; L, FL and H appear only when non-zero. For example, GuiIndent 2, Left
            // 0, FirstLine 0 and Hanging 18 give "GI: 2 H: 18".
            stringBuilder.Append(string.Format("GI: {0}", FirstToken.Indent.GuiIndent));
            if (FirstToken.Indent.Left != 0)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(Characters.Space);
                }
                stringBuilder.Append(string.Format("L: {0}", FirstToken.Indent.Left));
            }
            if (FirstToken.Indent.FirstLine != 0)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(Characters.Space);
                }
                stringBuilder.Append(string.Format("FL: {0}", FirstToken.Indent.FirstLine));
            }
            if (FirstToken.Indent.Hanging != 0)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(Characters.Space);
                }
                stringBuilder.Append(string.Format("H: {0}", FirstToken.Indent.Hanging));
            }
            return stringBuilder.ToString();
        }
        #endregion
    }
}
