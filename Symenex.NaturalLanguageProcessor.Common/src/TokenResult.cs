/*
 * Builds and carries one analysis finding over a piece of text. A TokenResult holds phrases of
 * tokens (TextSources) and derives from them, lazily, its text, its first-phrase token list and
 * its head and tail tokens. It also carries messages, severity, highlights, replacements and
 * citation data, with data-contract members for serialization. Static helpers filter results by
 * token categories, collect their tokens and marks, and pick the result whose text occurs most
 * often, using MostPopular to break ties by lowest token id. TokenSequenceMatcher holds an ordered
 * list of comparers: Matches walks tokens from a start token against them, and Merge folds a run
 * into its first token, rewriting its categories and text; Merge does no matching of its own and
 * takes its count from the comparer list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    #region Class TokenResult

    /// <summary>
    /// Only members marked DataMember are serialized, and with EmitDefaultValue = false their null,
    /// false and zero values are left out. Text is always written, and reading it during
    /// serialization rebuilds it from the phrases if it is empty.
    /// </summary>
    [DataContract( Namespace = "http://www.symenex.example/2015/shared" )]
    public class TokenResult : ITokenResult, ISemanticUnit
    {
        /// <summary>
        /// Returned when there are no phrases. It also sits in _tokens as a marker, compared by
        /// reference, meaning the token list has not been built yet.
        /// </summary>
        private static readonly List<ISequentialToken> EmptyTokenList = new List<ISequentialToken>();

        /// <summary>
        /// Cached results of HeadToken and TailToken; the TextSources setter resets both to null so
        /// they are looked up again.
        /// </summary>
        private ISequentialToken _headToken;
        private ISequentialToken _tailToken;

        /// <summary>
        /// Cache for LexView, built on first read.
        /// </summary>
        private string _lexView;

        public ISequentialToken HeadToken
        {
            // First token of Tokens, or null when there are none; a null result is not kept, so an
            // empty span is looked up again on every read.
            get { return _headToken ?? (_headToken = Tokens.FirstOrDefault()); }
        }

        public ISequentialToken TailToken
        {
            // Last token of Tokens, cached the same way as HeadToken.
            get { return _tailToken ?? (_tailToken = Tokens.LastOrDefault()); }
        }

        private List<ISequentialToken> _tokens = EmptyTokenList;

        /// <summary>
        /// Only the first phrase supplies tokens. When that phrase exists and has a token list, its
        /// tokens are cast to ISequentialToken and copied into a new list the first time, and that
        /// list is reused afterwards; otherwise the shared empty list is returned. Example: phrases
        /// [t1, t2] and [t3] give [t1, t2].
        /// </summary>
        public IList<ISequentialToken> Tokens => TextSources != null && TextSources.Count != 0 && TextSources[0].Tokens != null 
            ? (_tokens == EmptyTokenList ? (_tokens = TextSources[0].Tokens.Cast<ISequentialToken>().ToList()) : _tokens)
            : EmptyTokenList;

        /// <summary>
        /// Starts at 1.0 when the object is constructed.
        /// </summary>
        private double _expressionLevel = 1.0;

        public double ExpressionLevel
        {
            get { return _expressionLevel; }
            set { _expressionLevel = value; }
        }

        public string BaseLexView
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Joins each token's Text with single spaces and trims the leading one, so tokens "a" and
        /// "b" give "a b". Unlike UpdateText, it ignores the whitespace flags and uses only the
        /// first phrase.
        /// </summary>
        public string LexView => _lexView ?? (_lexView = Tokens.Cast<Token>().Aggregate("", (text, token) => text + " " + token.Text).Trim());

        [DataMember(EmitDefaultValue = false)]
        public bool OnlyShowIfDiagnosticsEnabled { get; set; }

        /// <summary>
        /// Set from the group argument of the constructors; the copy methods carry it over unless
        /// GetCopy is given a group.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string GroupNameId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string GroupName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<ITokenResultPhrase> TextSources
        {
            get
            {
                // Never returns null: a missing list is created on first read and kept, so callers
                // can add to it directly.
                return _textSources ?? (_textSources = new List<ITokenResultPhrase>());
            }
            set
            {
                // Replacing the phrases clears the cached head and tail tokens, so they are taken
                // from the new phrases on the next read.
                _textSources = value;
                _headToken = null;
                _tailToken = null;
            }
        }

        private List<ITokenResultPhrase> _textSources;

        /// <summary>
        /// Rebuilds _text from the tokens of every phrase in order, skipping null phrases, null
        /// tokens and tokens with empty text. One space goes between two kept tokens when the
        /// earlier one has whitespace after it or the later one has whitespace before it. For
        /// example, "Smith" then "," with neither flag gives "Smith,", while "New" (space after)
        /// then "York" gives "New York". With no phrases, _text is left as it was.
        /// </summary>
        public void UpdateText()
        {
            if ( TextSources != null && TextSources.Count > 0 )
            {
                StringBuilder textSourceText = new StringBuilder();
                IToken previousToken = null;

                foreach ( var textSource in TextSources )
                {
                    if ( textSource != null && textSource.Tokens != null )
                    {
                        foreach ( var token in textSource.Tokens )
                        {
                            if ( token != null && !string.IsNullOrEmpty( token.Text ) )
                            {
                                if ( previousToken != null )
                                {
                                    if ( previousToken.HasWhiteSpaceAfter || token.HasWhiteSpaceBefore )
                                    {
                                        textSourceText.Append( " " );
                                    }
                                }
                                textSourceText.Append( token.Text );
                                previousToken = token;
                            }
                        }
                    }
                }

                _text = textSourceText.ToString();
            }
        }

        private string _text;

        [DataMember]
        public string Text
        {
            get
            {
                // A null or empty value triggers a rebuild, so a Text set to an empty string is
                // replaced by the phrase text on the next read; the result is never null.
                if ( string.IsNullOrEmpty( _text ) )
                {
                    UpdateText();
                }
                return _text ?? string.Empty;
            }
            set { _text = value; }
        }

        /// <summary>
        /// Returns a new list of the non-null results in their original order, minus any result in
        /// which a token or mark of any phrase reports HasCategory for the given set. A null
        /// results list gives an empty list, and a null or empty category set keeps every non-null
        /// result.
        /// </summary>
        public static List<TokenResult> RemoveResultsWithTextSourcesContainingTheseCategories( List<TokenResult> results, HashSet<string> badCategories )
        {
            List<TokenResult> newList = new List<TokenResult>();

            if ( results != null )
            {
                foreach ( var result in results )
                {
                    if ( result != null )
                    {
                        bool ok = true;
                        if ( badCategories != null && badCategories.Count > 0 )
                        {
                            var tokens = GetAllTextSourceTokens( result );
                            if ( tokens != null )
                            {
                                foreach ( var token in tokens )
                                {
                                    if ( token != null && token.HasCategory( badCategories ) )
                                    {
                                        ok = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if ( ok )
                        {
                            newList.Add( result );
                        }
                    }
                }
            }

            return newList;
        }

        /// <summary>
        /// Collects, phrase by phrase, each phrase's tokens followed by its Mark. Nulls are
        /// skipped, and so is any token already added (as judged by the HashSet's equality), so a
        /// token's first occurrence fixes its position. Returns an empty list, not null, when there
        /// is nothing to collect.
        /// </summary>
        public static List<IToken> GetAllTextSourceTokens( ITokenResult result )
        {
            List<IToken> allTextSourceTokens = new List<IToken>();

            if ( result != null && result.TextSources != null && result.TextSources.Count > 0 )
            {
                HashSet<IToken> alreadyIncluded = new HashSet<IToken>();
                foreach ( var phrase in result.TextSources )
                {
                    if ( phrase != null )
                    {
                        if ( phrase.Tokens != null )
                        {
                            foreach ( var token in phrase.Tokens )
                            {
                                if ( token != null && !alreadyIncluded.Contains( token ) )
                                {
                                    allTextSourceTokens.Add( token );
                                    alreadyIncluded.Add( token );
                                }
                            }
                        }
                        // The mark is added after the phrase's tokens, even when the phrase has no
                        // token list.
                        var mark = phrase.Mark;
                        if ( mark != null && !alreadyIncluded.Contains( mark ) )
                        {
                            allTextSourceTokens.Add( mark );
                            alreadyIncluded.Add( mark );
                        }
                    }
                }
            }

            return allTextSourceTokens;
        }

        [DataMember(EmitDefaultValue = false)]
        public TokenResultSeverity Severity { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string MessageTitle { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Message { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long CustomSortOrder { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string HelpUrl { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<ITokenResultPhrase> Highlights { get; set; }

        /// <summary>
        /// The members from here through CitationForm have no DataMember attribute, so they are not
        /// serialized.
        /// </summary>
        public string ReferenceContainingPath { get; set; }
        public List<string> ReferenceContainingPathAsComponents { get; set; }

        public int Type { get; set; }

        public List<CitationLookup> CitationLookups { get; set; }

        public int TableOfAuthoritiesCategory { get; set; }

        public CitationForm CitationForm { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsTaCodeResultSuperceded { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsTaCodeResultUnmatched { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string TaCodeLongForm { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string TaCodeShortForm { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool TaCodeAdjacent { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool TaCodeOnLeft { get; set; }

        [DataMember( EmitDefaultValue = false )]
        public bool TextIsWordML { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<ITokenResultPhrase> Related { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<string> Replacements { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<string> SeeAlso { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string EngineName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string DiagnosticMessage { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Technique { get; set; }

        /// <summary>
        /// Sets Technique to the first category, in phrase and token order, that
        /// GetCategoryThatStartsWith returns for the prefix "Technique" with case ignored, and
        /// stops at that first hit. Technique is reset to null first, so it stays null when no
        /// token has such a category.
        /// </summary>
        public void PopulateTechniqueFromPhrases()
        {
            Technique = null;
            if ( TextSources != null )
            {
                foreach ( var phrase in TextSources )
                {
                    if ( phrase != null && phrase.Tokens != null )
                    {
                        foreach ( var token in phrase.Tokens )
                        {
                            if ( token != null )
                            {
                                Technique = token.GetCategoryThatStartsWith( "Technique" , StringComparison.OrdinalIgnoreCase );
                                if ( Technique != null )
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public List<ITokenResult> Children { get; set; }

        #region Ctor

        /// <summary>
        /// Wraps the given token list, by reference, in a single new phrase. An empty list yields
        /// one phrase with no tokens, which AddToTextSources later fills in place.
        /// </summary>
        public TokenResult( List<IToken> textSource , string group , string messageTitle = null , string message = null , TokenResultSeverity severity = TokenResultSeverity.None )
        {
            TextSources = new List<ITokenResultPhrase>() { new TokenResultPhrase() { Tokens = textSource } };
            GroupNameId = group;
            MessageTitle = messageTitle;
            Message = message;
            Severity = severity;
        }

        /// <summary>
        /// Uses the given phrase list as is; assigning through the setter clears the cached head
        /// and tail tokens. A null list is stored and replaced by a new empty list on the next
        /// TextSources read.
        /// </summary>
        public TokenResult( List<ITokenResultPhrase> textSources , string group , string messageTitle = null , string message = null, TokenResultSeverity severity = TokenResultSeverity.None )
        {
            TextSources = textSources;
            GroupNameId = group;
            MessageTitle = messageTitle;
            Message = message;
            Severity = severity;
        }

        #endregion

        /// <summary>
        /// Produces six tab-separated fields: phrase count, text, severity (empty for None),
        /// message title, message and technique, with null strings written as empty. Reading Text
        /// here may rebuild it from the phrases.
        /// </summary>
        public override string ToString()
        {
            // Number of text sources used to make this result
            int textSourcesCount = TextSources == null ? 0 : TextSources.Count;

            string numberOfTextSourcesAsString = textSourcesCount.ToString();
                
            string severity = Severity == TokenResultSeverity.None ? string.Empty : Severity.ToString();

            string resultText = Text ?? string.Empty;

            return string.Format( "{0}\t{1}\t{2}\t{3}\t{4}\t{5}" , numberOfTextSourcesAsString , resultText , severity , MessageTitle ?? string.Empty , Message ?? string.Empty , Technique ?? String.Empty );
        }

        /// <summary>
        /// Appends a non-empty replacement, creating the list on first use; null and empty strings
        /// are ignored and duplicates are kept.
        /// </summary>
        public void AddReplacement( string replacement )
        {
            if ( !string.IsNullOrEmpty( replacement ) )
            {
                if ( Replacements == null )
                {
                    Replacements = new List<string>();
                }
                Replacements.Add( replacement );
            }
        }

        /// <summary>
        /// Adds each item through the single-value overload, so the same filtering applies; a null
        /// sequence does nothing.
        /// </summary>
        public void AddReplacement( IEnumerable<string> replacements )
        {
            if ( replacements != null )
            {
                foreach ( var replacement in replacements )
                {
                    AddReplacement( replacement );
                }
            }
        }

        /// <summary>
        /// There are three cases. With no phrase list yet, the tokens become a single new phrase.
        /// With exactly one phrase whose token list is empty, such as the one a constructor makes
        /// from an empty list, the tokens are copied into that phrase so no empty phrase is left in
        /// front. Otherwise the tokens are added as a new phrase that holds the caller's list by
        /// reference.
        /// </summary>
        public void AddToTextSources( List<IToken> phraseTokens )
        {
            if ( _textSources == null )
            {
                _textSources = new List<ITokenResultPhrase>()
                                  {
                                      new TokenResultPhrase()
                                          {
                                              Tokens = phraseTokens
                                          }
                                  };
            }
            else if (_textSources.Count == 1 && _textSources[0].Tokens.Count == 0 )
            {
                _textSources[0].Tokens.AddRange(phraseTokens);
            }
            else
            {
                TextSources.Add(new TokenResultPhrase() { Tokens = phraseTokens });
            }
        }

        /// <summary>
        /// Highlights a single token as a one-token phrase; null is ignored.
        /// </summary>
        public void AddToHighlights( ISequentialToken token )
        {
            if ( token != null )
            {
                List<IToken> tokens = new List<IToken>() { token };
                AddToHighlights( tokens );
            }
        }

        /// <summary>
        /// Highlights the run from startingToken to endingToken as one phrase, using the list
        /// TokenLinkedList.ToITokenList builds; nothing happens when startingToken is null.
        /// </summary>
        public void AddToHighlights( ISequentialToken startingToken , ISequentialToken endingToken )
        {
            if ( startingToken != null )
            {
                List<IToken> tokens = TokenLinkedList.ToITokenList( startingToken , endingToken );
                AddToHighlights( tokens );
            }
        }

        /// <summary>
        /// Adds the list as a new highlight phrase that holds it by reference, creating Highlights
        /// on first use. An empty list still adds a phrase; only null is ignored.
        /// </summary>
        public void AddToHighlights( List<IToken> tokens )
        {
            if ( tokens != null )
            {
                TokenResultPhrase phrase = new TokenResultPhrase() { Tokens = tokens };
                if ( Highlights == null )
                {
                    Highlights = new List<ITokenResultPhrase>();
                }
                Highlights.Add( phrase );
            }
        }


        /// <summary>
        /// Makes a new result with the same messages, text, severity, diagnostics and pattern,
        /// taking engineName and group instead of the current values when they are given. The
        /// current phrases are appended to the copy's phrase list as the same phrase objects, so a
        /// change to a phrase shows in both results. Members not set here, such as Highlights,
        /// Replacements, Technique, PatternHitPath and the citation members, keep their defaults.
        /// </summary>
        public TokenResult GetCopy( string engineName = null , string group = null )
        {
            TokenResult copy = new TokenResult( new List<IToken>() , group ?? GroupNameId )
            {
                Message = Message,
                MessageTitle = MessageTitle,
                Text = Text,
                DiagnosticMessage = DiagnosticMessage,
                EngineName = engineName ?? EngineName,
                ExpressionLevel = ExpressionLevel,
                HelpUrl = HelpUrl,
                OnlyShowIfDiagnosticsEnabled = OnlyShowIfDiagnosticsEnabled,
                CustomSortOrder = CustomSortOrder,
                Severity = Severity,
                Children = Children,
                GroupName = GroupName,
                Pattern = Pattern
            };
            // Replaces the Children reference set above with a list of the copy's own that holds
            // the same child objects, so adding to one result's children does not change the
            // other.
            if ( Children != null )
            {
                copy.Children = new List<ITokenResult>();
                copy.Children.AddRange( Children );
            }
            copy.TextSources.AddRange( TextSources );
            return copy;
        }

        /// <summary>
        /// Copies the message and display members, but no phrases beyond the constructor's empty
        /// one, and no Children. A non-null messageTitle or message replaces the current one. A
        /// severity other than None replaces the current severity, so this method cannot lower a
        /// severity to None.
        /// </summary>
        public TokenResult GetShallowCopy(
            string messageTitle = null , string message = null , TokenResultSeverity tokenResultSeverity = TokenResultSeverity.None )
        {
            return new TokenResult( new List<IToken>() , GroupNameId )
            {
                Message = message ?? Message , 
                MessageTitle = messageTitle ?? MessageTitle ,
                Text = Text ,
                DiagnosticMessage = DiagnosticMessage ,
                EngineName = EngineName , 
                ExpressionLevel = ExpressionLevel ,
                HelpUrl = HelpUrl ,
                OnlyShowIfDiagnosticsEnabled = OnlyShowIfDiagnosticsEnabled ,
                CustomSortOrder = CustomSortOrder ,
                Severity = tokenResultSeverity != TokenResultSeverity.None ? tokenResultSeverity : Severity ,
                GroupName = GroupName ,
                Pattern = Pattern
            };
        }

        /// <summary>
        /// Smallest token id over all phrases, each phrase giving its own lowest through
        /// GetLowestTokenId; phrases whose lowest ids are 12 and 7 give 7. With no phrases, or only
        /// null ones, int.MaxValue is returned, so such a result loses a MostPopular tie against
        /// any result with a real id.
        /// </summary>
        public static int LowestTokenId( List<ITokenResultPhrase> phrases )
        {
            int lowest = int.MaxValue;
            if ( phrases != null )
            {
                foreach ( var phrase in phrases )
                {
                    if ( phrase != null )
                    {
                        int lowestFromPhrase = phrase.GetLowestTokenId();
                        if ( lowest > lowestFromPhrase )
                        {
                            lowest = lowestFromPhrase;
                        }
                    }
                }
            }
            return lowest;
        }
        /// <summary>
        /// Returns the result whose Text is shared by the most results, with each result's lowest
        /// token id breaking ties. It returns null when the list is null or empty or holds only
        /// nulls. For texts "A", "B", "A", the "A" result with the lower token id is returned.
        /// </summary>
        public static ITokenResult MostPopularText( List<ITokenResult > results )
        {
            if ( results != null && results.Count > 0 )
            {
                // Decide which is the "best" text
                // The best is the one that appears most often in the results list

                // Create a candidate for each result
                List<MostPopular> candidates = new List<MostPopular>();
                foreach ( var result in results )
                {
                    if ( result != null )
                    {
                        MostPopular candidate = new MostPopular( result.Text , LowestTokenId( result.TextSources ) , result );
                        candidates.Add( candidate );
                    }
                }

                // Get list of counts, grouped by unique candidates, then get the most popular one
                var mostPopular = MostPopular.GetMostPopular( candidates );
                if ( mostPopular != null )
                {
                    return mostPopular.Source as ITokenResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns, in order, the items that are instances of TConversionType, dropping null items
        /// and items of other types; the input list must not be null, since foreach over null
        /// throws.
        /// </summary>
        public static List<TConversionType> GetMatchingTypes<TConversionType, TOriginType>( IList<TOriginType> tokenListToConvert )
            where TConversionType : class, ISequentialToken
            where TOriginType : class, IToken
        {
            var convertedTokenList = new List<TConversionType>();

            foreach ( var originToken in tokenListToConvert )
            {
                var conversionToken = originToken as TConversionType;
                if ( conversionToken != null )
                {
                    convertedTokenList.Add( conversionToken );
                }
            }
            return convertedTokenList;
        }

        /// <summary>
        /// Counts the tokens of the first phrase, as Tokens exposes them; a null result gives 0.
        /// </summary>
        public static int GetResultTokenCount( TokenResult tokenResult )
        {
            if ( tokenResult?.Tokens != null )
            {
                return tokenResult.Tokens.Count;
            }
            return 0;
        }

        [DataMember( EmitDefaultValue = false )]
        public string Pattern { get; set; }

        [DataMember( EmitDefaultValue = false )]
        public string PatternHitPath { get; set; }
    }

    #endregion

    /// <summary>
    /// Candidate in popularity voting: Text is the grouping key, Order breaks ties (the lowest
    /// value wins), and Source carries the object handed back to the caller.
    /// </summary>
    public class MostPopular
    {
        public string Text;
        public int Order;
        public object Source;

        public MostPopular( string text , int order , object source )
        {
            Text = text;
            Order = order;
            Source = source;
        }

        /// <summary>
        /// Groups the non-null candidates by Text, picks the largest group and returns its
        /// lowest-Order member. When groups tie on size, the group holding the lower Order wins; on
        /// equal Order, the group met first in the dictionary's enumeration stays. Example: group A
        /// with orders 5 and 9 and group B with orders 3 and 8 tie at two members; B's lowest is 3
        /// and A's is 5, so the order-3 candidate is returned. Returns null for a null list, an
        /// empty list or a list of only nulls.
        /// </summary>
        public static MostPopular GetMostPopular( List<MostPopular> candidates )
        {
            MostPopular winner = null;
            if ( candidates != null && candidates.Count > 0 )
            {
                Dictionary<string , List<MostPopular>> countedGroups = new Dictionary<string , List<MostPopular>>();
                foreach ( var candidate in candidates )
                {
                    if ( candidate != null )
                    {
                        // Dictionary keys cannot be null, so each candidate needs a non-null Text.
                        if ( !countedGroups.TryGetValue( candidate.Text , out List<MostPopular> group ) || group == null )
                        {
                            group = new List<MostPopular>();
                            countedGroups.Add( candidate.Text , group );
                        }
                        group.Add( candidate );
                    }
                }

                List<MostPopular> popularGroup = null;
                foreach ( List<MostPopular> currentGroup in countedGroups.Values )
                {
                    if ( currentGroup != null )
                    {
                        if ( popularGroup == null || popularGroup.Count < currentGroup.Count )
                        {
                            popularGroup = currentGroup;
                            // winner caches the lowest-Order member of popularGroup. It is cleared
                            // whenever a larger group takes over, and it is only filled on a size
                            // tie or at the end.
                            winner = null;
                        }
                        else if ( popularGroup.Count == currentGroup.Count )
                        {
                            MostPopular lowestOrderInCurrentGroup = GetLowestOrder( currentGroup );
                            if ( lowestOrderInCurrentGroup != null )
                            {
                                if ( winner == null )
                                {
                                    winner = GetLowestOrder( popularGroup );
                                }
                                if ( winner != null && winner.Order > lowestOrderInCurrentGroup.Order )
                                {
                                    popularGroup = currentGroup;
                                    winner = lowestOrderInCurrentGroup;
                                }
                            }
                        }
                    }
                }
                if ( winner == null && popularGroup != null )
                {
                    winner = GetLowestOrder( popularGroup );
                }
            }
            return winner;
        }

        /// <summary>
        /// Returns the non-null item with the smallest Order, the first one seen on a tie, or null
        /// for a null or empty group.
        /// </summary>
        public static MostPopular GetLowestOrder( List<MostPopular> group )
        {
            MostPopular result = null;
            if ( group != null )
            {
                foreach ( var item in group )
                {
                    if ( item != null )
                    {
                        if ( result == null || result.Order > item.Order )
                        {
                            result = item;
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Matches a run of consecutive tokens against Comparers in order and merges the run into its
    /// first token. StartOfSentenceOnly, SameLineOnly and CanOverideClaimed limit where a match may
    /// start or run. ReplacementCategories and ReplacementText rewrite the merged token, and
    /// KeepExistingCategories with KeepExistingCategoriesExceptions decide which of its old
    /// categories survive.
    /// </summary>
    public class TokenSequenceMatcher
    {
        /// <summary>
        /// Number of tokens Merge joins. Each AddComparer call resets it to the comparer count, so
        /// a different value only lasts if it is set after the comparers are added.
        /// </summary>
        public int MergeThisMany;
        public HashSet<string> ReplacementCategories;
        public bool KeepExistingCategories;
        public HashSet<string> KeepExistingCategoriesExceptions;

        public string ReplacementText;

        public readonly List<ITokenComparer> Comparers = new List<ITokenComparer>();

        public bool StartOfSentenceOnly;

        public bool SameLineOnly;

        /// <summary>
        /// Added to MergeThisMany in Merge; a negative value shrinks the merge, and a total below
        /// one makes Merge do nothing.
        /// </summary>
        public int MergeAdjustment;

        public bool CanOverideClaimed;

        /// <summary>
        /// Categories that Merge puts back on the merged token after rewriting its categories, so
        /// table membership survives a merge.
        /// </summary>
        private static readonly HashSet<string> NeverRemoveCategories = new HashSet<string>() { "InTable" , "InTableContent" };
        private HashSet<string> GetTokenMustHaveCategories( ISequentialToken token )
        {
            var mustHave = new HashSet<string>();
            if ( token != null && token.Categories != null )
            {
                foreach ( var category in token.Categories )
                {
                    if ( NeverRemoveCategories.Contains( category ) )
                    {
                        mustHave.Add( category );
                    }
                }
            }
            return mustHave;
        }

        /// <summary>
        /// Appends a non-null comparer to the sequence and returns it so the caller can set further
        /// options on it; null is ignored and returned as is.
        /// </summary>
        public ITokenComparer AddComparer( ITokenComparer comparer )
        {
            if ( comparer != null )
            {
                Comparers.Add( comparer );
                MergeThisMany = Comparers.Count;
            }
            return comparer;
        }

        public ITokenComparer AddCategoryComparer( params string[] categories )
        {
            return AddComparer( new TokenComparer( categories ) );
        }

        /// <summary>
        /// The length limit is set on the returned comparer after it has been added.
        /// </summary>
        public ITokenComparer AddTextLengthAndCategoryComparer( int textMustBeThisLength , params string[] categories )
        {
            var comparer = AddComparer( new TokenComparer( categories ) );
            comparer.TextMustBeThisLength = textMustBeThisLength;
            return comparer;
        }

        public ITokenComparer AddTextComparer( params string[] categories )
        {
            return AddComparer( new TokenComparer( true , categories ) );
        }

        public ITokenComparer AddTextComparer( string value )
        {
            return AddComparer( new TokenComparer( true , value ) );
        }

        /// <summary>
        /// Sets TextMustBeThisLength to the length of value, so value must not be null.
        /// </summary>
        public ITokenComparer AddTextComparerFixedLength( string value )
        {
            var comparer = AddComparer( new TokenComparer( true , value ) );
            comparer.TextMustBeThisLength = value.Length;
            return comparer;
        }

        /// <summary>
        /// An optional comparer may reject a token, or meet the end of the tokens, without failing
        /// the whole match.
        /// </summary>
        public ITokenComparer AddOptionalTextComparer( string value )
        {
            var comparer = AddComparer( new TokenComparer( true , value ) );
            comparer.Optional = true;
            return comparer;
        }

        public ITokenComparer AddOptionalTextComparerFixedLength( string value )
        {
            var comparer = AddComparer( new TokenComparer( true , value ) );
            comparer.Optional = true;
            comparer.TextMustBeThisLength = value.Length;
            return comparer;
        }

        /// <summary>
        /// Returns how many comparers accepted a token, or 0 for no match. A hit is counted and the
        /// walk moves to the next token. A miss by an optional comparer leaves the token in place
        /// for the next comparer, and a miss by a wildcard comparer moves on without counting. Any
        /// other miss, a claimed token (unless CanOverideClaimed is set), a token on another line
        /// (with SameLineOnly) or running out of tokens for a non-optional comparer ends the match
        /// with 0.
        /// </summary>
        public virtual int Matches( ISequentialTokenCollection tokens , ISequentialToken token , bool isStartOfSentence )
        {
            int howManyMatched = 0;
            if ( ( isStartOfSentence || !StartOfSentenceOnly ) )
            {
                if ( tokens != null && token != null && Comparers.Count > 0 )
                {
                    int lineNumber = token.LineNumber;
                    ISequentialToken firstToken = token;
                    foreach ( var comparer in Comparers )
                    {
                        if ( token == null )
                        {
                            // Running out of tokens

                            if ( comparer.Optional )
                            {
                                // The comparer isn't mandatory, so keep going
                                continue;
                            }

                            // no match
                            howManyMatched = 0;
                            break;
                        }

                        if (SameLineOnly && token.LineNumber != lineNumber)
                        {
                            howManyMatched = 0;
                            break;
                        }

                        if (!CanOverideClaimed && token.IsClaimed)
                        {
                            howManyMatched = 0;
                            break;
                        }

                        // Example: comparers C1, optional C2 and C3 on tokens t1, t2: C1 takes t1,
                        // C2 rejects t2 and is skipped, C3 takes t2, giving 2.
                        if ( comparer.Equals( token ) )
                        {
                            // This token was matched, no worries
                            howManyMatched++;
                        }
                        else
                        {
                            // This comparer was not matched so the whole sequence of comparers
                            // has failed, unless the failing comparer was optional
                            if ( comparer.Optional )
                            {
                                continue;
                            }
                            if ( !comparer.IsWildcard )
                            {
                                howManyMatched = 0;
                                break;
                            }
                        }
                        // Reached after a hit or a wildcard miss; an optional miss leaves through
                        // continue, so the same token is tried by the next comparer.
                        token = tokens.Next(token);
                    }
                    if ( howManyMatched > 0 )
                    {
                        // Only a non-zero count is passed to the HowManyMatched hook, which
                        // derived matchers can use to change it.
                        howManyMatched = HowManyMatched( tokens , firstToken , howManyMatched );
                    }
                }
            }
            return howManyMatched;
        }

        /// <summary>
        /// Derived matchers can override this method to adjust the number of matched tokens.
        /// It is called once matching has succeeded. It can return the original count or a changed one.
        /// </summary>
        public virtual int HowManyMatched( ISequentialTokenCollection tokens , ISequentialToken initialToken , int howManyMatched )
        {
            // can be overridden if needed
            return howManyMatched;
        }

        /// <summary>
        /// Folds the tokens after token into it, then rewrites its categories and text. The number
        /// of extra tokens is MergeThisMany + MergeAdjustment - 1, so 3 comparers with an
        /// adjustment of 0 merge the next 2 tokens; the count Matches returned is not used. Table
        /// categories are read before merging and added back last, so they survive
        /// RemoveExistingCategories.
        /// </summary>
        public virtual void Merge( ISequentialTokenCollection tokens , ISequentialToken token )
        {
            if ( tokens != null && token != null )
            {
                // we don't merge the first, that is always matched.
                int withHowManyMore = MergeThisMany + MergeAdjustment - 1;
                if ( withHowManyMore >= 0 )
                {
                    HashSet<string> mustHave = GetTokenMustHaveCategories(token);
                    // Categories of the merged tokens are kept during MergeTo whenever
                    // KeepExistingCategories is set or exceptions are listed; the exceptions are
                    // dealt with just below.
                    Merge( tokens , token , withHowManyMore , KeepExistingCategories || (KeepExistingCategoriesExceptions != null && KeepExistingCategoriesExceptions.Count > 0 ) );
                    // Categories are pruned only when at least one token was merged; with a count
                    // of 0 the token only gains the replacement categories and text.
                    if ( withHowManyMore > 0 && token.Categories != null )
                    {
                        RemoveExistingCategories(token);
                    }
                    token.AddCategories( ReplacementCategories );
                    if ( !string.IsNullOrEmpty( ReplacementText ) )
                    {
                        token.Text = ReplacementText;
                    }
                    token.AddCategories( mustHave );
                }
            }
        }

        /// <summary>
        /// Merges up to withHowManyMore following tokens into token one at a time, stopping early
        /// at the end of the collection.
        /// </summary>
        private static void Merge( ISequentialTokenCollection tokens , ISequentialToken token , int withHowManyMore , bool keepExistingCategories )
        {
            if ( token != null && withHowManyMore > 0 )
            {
                for ( var current = tokens.Next( token ) ;
                     current != null && withHowManyMore > 0 ;
                     withHowManyMore-- )
                {
                    current.MergeTo( token , keepExistingCategories );
                    var toBeRemoved = current;
                    // The successor is read before Remove, so the walk never asks the collection
                    // for the neighbour of a token it has just removed.
                    current = tokens.Next( current );
                    tokens.Remove( toBeRemoved );
                }
            }
        }

        /// <summary>
        /// Creates the set on first use and adds the given names through AddAllNotNullOrWhitespace;
        /// a null array does nothing.
        /// </summary>
        public void AddReplacementCategories( params string[] replacementCategories )
        {
            if ( replacementCategories != null )
            {
                if (ReplacementCategories == null)
                {
                    ReplacementCategories = new HashSet<string>();
                }
                ReplacementCategories.AddAllNotNullOrWhitespace( replacementCategories );
            }
        }

        /// <summary>
        /// Scratch set reused by RemoveExistingCategories and cleared at the start of each use.
        /// </summary>
        private HashSet<string> CategoriesToRemove { get; set; }

        private void AddCategoriesToRemove( params string[] categoriesToRemove)
        {
            if (categoriesToRemove != null)
            {
                if (CategoriesToRemove == null)
                {
                    CategoriesToRemove = new HashSet<string>();
                }
                CategoriesToRemove.AddAllNotNullOrWhitespace(categoriesToRemove);
            }
        }

        private void ClearCategoriesToRemove()
        {
            if (CategoriesToRemove != null)
            {
                CategoriesToRemove.Clear();
            }
        }

        /// <summary>
        /// Returns a new set holding the union of the category sets of all non-null comparers.
        /// </summary>
        public HashSet<string> GetAllCategories()
        {
            var allCategories = new HashSet<string>();

            if ( Comparers != null )
            {
                foreach ( var comparer in Comparers )
                {
                    if ( comparer != null )
                    {
                        allCategories.UnionWith( comparer.Categories );
                    }
                }
            }

            return allCategories;
        }

        /// <summary>
        /// Removes each matcher whose ToString text equals that of a later matcher, and returns how
        /// many were removed. It walks from the end, so the last occurrence stays and removals do
        /// not shift indices still to be visited. Example: [A, B, A2], where A and A2 print the
        /// same, becomes [B, A2] and returns 1.
        /// </summary>
        public static int RemoveDuplicates<T>( List<T> matchers ) where T : TokenSequenceMatcher
        {
            int removedThisManyDuplicates = 0;
            
            if ( matchers != null && matchers.Count > 1 )
            {
                HashSet<string> existingMatcherStrings = new HashSet<string>();
                for ( int count = matchers.Count - 1 ; count >= 0 ; count-- )
                {
                    string proposedMatcherString = matchers[count].ToString();
                    if ( existingMatcherStrings.Contains( proposedMatcherString ) )
                    {
                        matchers.RemoveAt( count );
                        removedThisManyDuplicates++;
                    }
                    else
                    {
                        existingMatcherStrings.Add( proposedMatcherString );
                    }
                }
            }

            return removedThisManyDuplicates;
        }

        /// <summary>
        /// Unlike RemoveDuplicates, keeps the first matcher for each ToString text and returns a
        /// new list, leaving the input unchanged. A null list, or one with at most one item, is
        /// returned as the same instance.
        /// </summary>
        public static List<T> GetUniqueList<T>(List<T> matchers) where T : TokenSequenceMatcher
        {
            if (matchers == null || matchers.Count <= 1)
            {
                return matchers;
            }

            HashSet<string> existingMatcherStrings = new HashSet<string>();
            List<T> uniqueMatchers = new List<T>();
            foreach (var matcher in matchers)
            {
                string proposedMatcherString = matcher.ToString();
                if (!existingMatcherStrings.Contains(proposedMatcherString))
                {
                    existingMatcherStrings.Add(proposedMatcherString);
                    uniqueMatchers.Add(matcher);
                }
            }

            return uniqueMatchers;
        }

        /// <summary>
        /// Looks at the first howManyMatched tokens from initialToken. It returns true when the
        /// first token has a Decimal, DecimalWithCommas or IntegerWithCommas category, or when any
        /// later token in range has such a category, is on another line, or has a tab or line break
        /// before it. With a count of 3, initialToken and the next two tokens are checked. Null
        /// arguments or a count of 0 or less give false.
        /// </summary>
        protected static bool HasCommaDecimalNumberOrTabOrLinefeed( ISequentialTokenCollection tokens , ISequentialToken initialToken , int howManyMatched )
        {
            if ( tokens != null && initialToken != null && howManyMatched > 0 )
            {
                if ( initialToken.HasCategory( "Decimal" , "DecimalWithCommas" , "IntegerWithCommas" ) )
                {
                    return true;
                }
                var endToken = tokens.Next( initialToken );
                howManyMatched--;
                for ( ; endToken != null && howManyMatched > 0 ; endToken = tokens.Next( endToken ) , howManyMatched-- )
                {
                    if ( endToken.LineNumber != initialToken.LineNumber || endToken.HasTabBefore ||
                        endToken.LineBreakBefore )
                    {
                        return true;
                    }
                    if ( endToken.HasCategory( "Decimal" , "DecimalWithCommas" , "IntegerWithCommas" ) )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With KeepExistingCategories set, only the categories listed as exceptions are removed;
        /// otherwise every category except the exceptions is removed. Example: categories {Noun,
        /// Name} with exceptions {Name} leave {Noun} in keep mode and {Name} otherwise.
        /// </summary>
        private void RemoveExistingCategories( IToken token )
        {
            bool existExceptions = KeepExistingCategoriesExceptions != null;

            if ( KeepExistingCategories )
            {
                // keep the existing categories, except the listed exceptions
                if (existExceptions)
                {
                    foreach (string exceptionCategory in KeepExistingCategoriesExceptions)
                    {
                        token.RemoveCategories(exceptionCategory);
                    }
                }
            }
            else
            {
                // remove the existing categories that don't have an exception
                ClearCategoriesToRemove();
                // Names are gathered first and removed after the loop, so token.Categories is not
                // changed while it is being enumerated.
                foreach (string tokenCategory in token.Categories)
                {
                    if(!existExceptions || !KeepExistingCategoriesExceptions.Contains(tokenCategory))
                    {
                        AddCategoriesToRemove(tokenCategory);
                    }
                }
                token.RemoveCategories(CategoriesToRemove);
            }
        }
    }
}
