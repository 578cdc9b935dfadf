using System;
using System.Collections.Generic;
using System.Text;

namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// This is the entry in the list holding similar sentences or paragraphs to the ones of interest.
	/// Technically this is found like "string families" (redundant)
	/// </summary>
	public class InconsistentPhraseFamily
	{
		/// <summary>
		/// Holds the family members defined by start token and length (in instances/tokens/words).  Everything before the declared shortest length is used in for sorting, reductions etc. all over the place.
		/// This array is going to be accessed by multiple threads for the checker so all code must be locked down
		/// </summary>
		private readonly List<InconsistentPhrase> _familyMembers = new List<InconsistentPhrase>();

		/// <summary>
		/// This holds tokens already seen from other process threads.  If this is not null there will be an optimization problem, and that starting node of a phrase can have only one occurance somewhere among families.  This lowers complex repetition in time which gets to be a bigger problem after you have a lot of sentence or paragraph matches.
		/// This array is going to be accessed by multiple threads for the checker so all code must be locked down
		/// </summary>
		public HashSet<InconsistentToken> AlreadySeenTheseTokens = new HashSet<InconsistentToken>();

		/// <summary>
		/// Holds the family members that were deviant from the main ones with at least a lower score by at least a minimum
		/// This array is going to be accessed by multiple threads for the checker so all code must be locked down
		/// </summary>
		public List<InconsistentPhrase> SimilarPhrases;

		/// <summary>
		/// Holds the candidates that were chosen as source or origination of compares for other phrases/sentences or paragraphs
		/// This may contain many different families so caution is advised.
		/// This is the lowest common denominator of a list but is sorted highest to lowest.
		/// This array is going to be accessed by multiple threads for the checker so all code must be locked down
		/// </summary>
		public List<InconsistentToken> OriginalCandidates;

		/// <summary>
		/// Defines the within the list the shortest length
		/// </summary>
		public int ShortestLength;

		/// <summary>
		/// This is used to position the sort more naturally to show where the problem is occurring on a document
		/// </summary>
		public int TextIndex;

		/// <summary>
		/// This caches the text for quicker sorting between families
		/// </summary>
		private string _shortestTextForSorting;

		/// <summary>
		/// Saves allocations on garbage collect for sorting so entries in lists point back to allocation.Clear() when done
		/// </summary>
		private StringBuilder _stringBuilder;

		/// <summary>
		/// This is a delta index between this family head (the member at the TextIndex location) and another start token pointer. This only contains one direction, but often the pointer will be towards Previous but not always
		/// </summary>
		public int IntroIndex;
		/// <summary>
		/// Minimize allocation by re-using the container (maybe)
		/// </summary>
		public void QuickReuse()
		{
			// I do not want to allocate here
			_familyMembers.Clear();
			// The lists themselves are kept so their capacity is reused; SimilarPhrases and
			// OriginalCandidates are left as they were.
			AlreadySeenTheseTokens.Clear();
		}

		/// <summary>
		/// Expensive copy
		/// </summary>
		/// <returns>Copy of the internal list</returns>
		public InconsistentPhraseFamily CopyFamilyMembers()
		{
			// Shallow copy: the new family shares the same phrase objects and OriginalCandidates
			// list with this one.
			InconsistentPhraseFamily copy = new InconsistentPhraseFamily();

			// Only the array / list is copied, not the content
			foreach ( InconsistentPhrase phrase in _familyMembers )
			{
				copy._familyMembers.Add( phrase );
			}

			// ShortestLength, TextIndex and the seen set start at defaults on the copy;
			// ReduceFamily must run before sorting it.
			copy.OriginalCandidates = OriginalCandidates;

			// **Can't copy these because these may have deeper implications of an allocated collection
			return copy;
		}

		/// <summary>
		/// Cleans up unnecessary array and hash references as well as Garbage Collection and allocation
		/// </summary>
		public void FinishedUsing()
		{
			// After this AlreadySeenTheseTokens is null, so MergeToFamily,
			// PrepareAlreadySeenTheseTokens and AddToSimilar must not be called again.
			_stringBuilder = null;
			AlreadySeenTheseTokens = null;
			OriginalCandidates = null;
			_shortestTextForSorting = null;
		}

		/// <summary>
		/// This marks the mandatory token phrase length so you don't create families that intersect each other, and the mandatory limit must be based on the shortest item in the family
		/// </summary>
		/// <param name="tokens">Token store to dump to</param>
		/// <param name="phrase">Phrase to add</param>
		/// <param name="shortestLength">Length to store</param>
		public void DoNotCheckThisAgain( HashSet<InconsistentToken> tokens, InconsistentPhrase phrase, int shortestLength )
		{
			if ( ( phrase != null ) && ( tokens != null ) )
			{
				// Only the first min(Length, shortestLength) tokens are marked, e.g. a 12-token
				// phrase in a family with shortest length 8 marks 8 tokens.
				int length = Math.Min( phrase.Length, shortestLength );

				for ( InconsistentToken arrow = phrase.Start; arrow != null && length > 0; arrow = arrow.Next, length-- )
				{
					tokens.Add( arrow );
				}
			}
		}

		/// <summary>
		/// Determines if there is a phrase and tokens available
		/// </summary>
		/// <param name="tokens">Number of tokens to seek and match</param>
		/// <param name="phrase">Phrase that might be start of an already seen sentence/paragraph</param>
		/// <returns>True if we have already seen this phrase</returns>
		public bool AlreadyHaveAtLeastOneOfTheseTokens( HashSet<InconsistentToken> tokens, InconsistentPhrase phrase )
		{
			if ( ( phrase != null ) && ( tokens != null ) )
			{
				int length = phrase.Length;

				// Checks every token of the phrase, not just its start, so any overlap with a
				// marked span counts.
				for ( InconsistentToken arrow = phrase.Start; arrow != null && length > 0; arrow = arrow.Next, length-- )
				{
					if ( tokens.Contains( arrow ) ) { return true; }
				}
			}
			return false;
		}

		/// <summary>
		/// Convenience
		/// </summary>
		/// <returns>Longest member in the list</returns>
		public InconsistentPhrase GetLongestFamilyMemberAfterReduction()
		{
			// Index 0 is the longest only after ReduceFamily has sorted by length.
			if ( _familyMembers.Count > 0 ) { return _familyMembers[ 0 ]; }
			return null;
		}

		/// <summary>
		/// Convenience
		/// </summary>
		/// <returns>Shortest member in the list (the code should be guralanteeing this after family reductions are complete)</returns>
		public InconsistentPhrase GetShortestFamilyMemberAfterReduction()
		{
			// The last entry is the shortest only after ReduceFamily, or after MergeToFamily moves
			// its element to the end.
			if ( _familyMembers.Count > 0 ) { return _familyMembers[ _familyMembers.Count - 1 ]; }
			return null;
		}

		/// <summary>
		/// Convenience counter
		/// </summary>
		public int CountOfFamilyMembers { get { return _familyMembers.Count; } }

		/// <summary>
		/// This marks each token seen in each family so it is not checked again
		/// </summary>
		public void PrepareAlreadySeenTheseTokens()
		{
			foreach ( InconsistentPhrase phrase in _familyMembers )
			{
				// Relies on ShortestLength from ReduceFamily; with ShortestLength 0 nothing is
				// marked.
				DoNotCheckThisAgain( AlreadySeenTheseTokens, phrase, ShortestLength );
			}
		}

		/// <summary>
		/// Simple barrier of a private list
		/// </summary>
		/// <param name="family">Add this to the family as it was found later</param>
		public void MergeToFamily( InconsistentPhraseFamily family )
		{
			// Family members are matched by start token only; a merged phrase whose start is
			// already here is dropped even if its length differs.
			if ( ( family != null ) && ( _familyMembers != null ) )
			{
				// Bunch of work for mostly special cases but this keeps things fast and often prevents a sentence and paragraph match
				if ( AlreadySeenTheseTokens.Count == 0 )
				{
					foreach ( InconsistentPhrase need in _familyMembers )
					{
						AlreadySeenTheseTokens.Add( need.Start );
					}
				}
				// Remembered so the reorder below only runs when something was actually added to a
				// non-empty family.
				int countBefore = _familyMembers.Count;
				foreach ( InconsistentPhrase phrase in family._familyMembers )
				{
					// Don't add (additional) sentence start locations in this case by verifying the not duplication of all tokens
					if ( !AlreadySeenTheseTokens.Contains( phrase.Start ) )
					{
						_familyMembers.Add( phrase );
						AlreadySeenTheseTokens.Add( phrase.Start );
					}
				}

				// Need to put the new entry at the bottom of the entries so it can get removed or trimmed in other family member merges
				if ( ( countBefore != _familyMembers.Count ) && ( countBefore > 0 ) )
				{
					// First in the list going down in length order
					InconsistentPhrase firstElement = _familyMembers[ countBefore - 1 ];

					// Shuttle element to end by mandatory sorting, remove it
					_familyMembers.RemoveAt( countBefore - 1 );

					// Add to end, it is the shortest
					_familyMembers.Add( firstElement );
				}
			}
		}

		/// <summary>
		/// Simple barrier of a private list
		/// </summary>
		/// <param name="start">Add this to the family as it was found later</param>
		/// <param name="length">Length of tokens to add</param>
		public void AddToFamily( InconsistentToken start, int length )
		{
			// Zero or negative lengths and null starts are silently ignored.
			if ( ( start != null ) && ( length > 0 ) )
			{
				_familyMembers.Add( new InconsistentPhrase( start, length ) );
			}
		}

		/// <summary>
		/// This is a list of entries when the set did not meet the 100% match line, but we found similarity and declared some phrases nested and to be checked later
		/// </summary>
		/// <param name="similarPhrase">Just a pointer to the same class in a family member but much lower weight or higher length</param>
		/// <returns>True if this was similar</returns>
		public bool AddToSimilar( InconsistentPhrase similarPhrase )
		{
			// Returns true even when SimilarPhrases is null and nothing is stored; false means the
			// phrase overlaps tokens already claimed by a family.
			if ( ( similarPhrase != null ) && ( !AlreadyHaveAtLeastOneOfTheseTokens( AlreadySeenTheseTokens, similarPhrase ) ) )
			{
				// Some families are so short that they say there is no similar but have a result
				if ( SimilarPhrases != null )
				{
					SimilarPhrases.Add( similarPhrase );
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Cheaper Family peek
		/// </summary>
		/// <returns>Returns a fresh copy of the family members but doesn't allow changes that affect other calling functions</returns>
		public List<InconsistentPhrase> GetCopyOfFamilyMembers()
		{
			// New list
			return new List<InconsistentPhrase>( _familyMembers );
		}

		/// <summary>
		/// This claims to keep the performance of the overall checker higher by allowing sentence and paragraphs family
		/// matches to also include the same starting node before the end of its determined length
		/// </summary>
		/// <param name="minimumQuantityOfPhrasesToConstituteAFamily">Don't let the class become empty</param>
		public void ReduceFamily( int minimumQuantityOfPhrasesToConstituteAFamily )
		{
			// A minimum above Count would index past the end below, so callers must pass a value
			// no greater than the member count.
			if ( ( _familyMembers.Count > 0 ) && ( minimumQuantityOfPhrasesToConstituteAFamily > 0 ) )
			{
				// Empty this in case someone has already pre-sorted it with a different shortest length
				_shortestTextForSorting = null;

				// Sort it by Start length first so we don't accidentally end up with a family of two highly rate different lengths
				_familyMembers.Sort( InconsistentPhrase.ByLongestLength );

				// After sorting longest first, the entry at position minimum-1 sets the shortest
				// length that still leaves the minimum number of members, e.g. lengths 9,7,5,3
				// with minimum 2 give 7.
				InconsistentPhrase nextEntry = _familyMembers[ minimumQuantityOfPhrasesToConstituteAFamily - 1 ];
				int shortestLength = nextEntry.Length;
				// Members beyond the minimum are kept while they are at least shortestLength long;
				// only strictly shorter tail entries are removed.
				if ( _familyMembers.Count > minimumQuantityOfPhrasesToConstituteAFamily )
				{
					// Iterate from the end where iterating forward would include everything and skipping 
					for ( int index = _familyMembers.Count - 1; index >= minimumQuantityOfPhrasesToConstituteAFamily; index-- )
					{
						InconsistentPhrase removeEntry = _familyMembers[ index ];

						// Completely useless shorter than length of minimum constituting length, so reduce it but is full equivalent to the family
						// 2014/8/21 I had to move to equal so the algorithm sorting can find the best match
						if ( removeEntry.Length >= shortestLength )
						{
							// We should stop here with this now because iterating the remaining families to find the next shortest :)
							break;
						}

						_familyMembers.RemoveAt( index );
					}
				}

				// Find the next shortest entry to the last entry in the family and do whatever family members ended up being left over below that to the minimum
				ShortestLength = shortestLength;
				// TextIndex comes from the member that defined shortestLength, not from the tail
				// member.
				TextIndex = nextEntry.Start.TextIndex;
			}
			// Runs even when nothing was reduced, so IntroIndex always matches the current
			// shortest member.
			CheckForStartWordInIntro();
		}

		/// <summary>
		/// This reduces a family and recalculates lengths even if you can't reduce more
		/// </summary>
		public void ReduceFamily()
		{
			// Unlike the overload above this neither sorts nor removes; it just reads the last
			// member.
			InconsistentPhrase shortest = GetShortestFamilyMemberAfterReduction();
			if ( shortest == null )
			{
				ShortestLength = 0;
				TextIndex = 0;
			}
			else
			{
				ShortestLength = shortest.Length;
				TextIndex = shortest.Start.TextIndex;
			}
			CheckForStartWordInIntro();
		}

		/// <summary>
		/// Used when sorting closely-related phrases where the repetitive start dominates everything
		/// </summary>
		public void CheckForStartWordInIntro()
		{
			// 0 means no repeated start was found within the first four tokens.
			IntroIndex = 0;
			InconsistentPhrase phrase = GetShortestFamilyMemberAfterReduction();
			if ( phrase != null )
			{
				InconsistentToken start = phrase.Start;
				// Uses NextNeverNull, so the walk assumes that chain never ends within the first
				// three steps.
				InconsistentToken arrow = start.NextNeverNull;
				// Only tokens 1..3 are examined, e.g. "the cat the dog" gives IntroIndex 2.
				int count = Math.Min( 4, phrase.Length );

				// Skip the first one as I already have it
				for ( int index = 1; index < count; index++ )
				{
					// Compares text first so it only checks the case when absolutely necessary
					if ( ( arrow.Text == start.Text ) )
					{
						IntroIndex = index;
						break;
					}

					// Move on
					arrow = arrow.NextNeverNull;
				}
			}
		}

		/// <summary>
		/// Used for recompiling sorted phrases with repetitive starts.  Does not work going up
		/// </summary>
		/// <param name="startOfSimilar">Start token of a suspect dissimilar phrase</param>
		/// <returns>True if this claims that there is a part of the shortest family member before any phrase that might be sorted in harmony with the initially sorted list</returns>
		public bool HasIntroBeforeIt( InconsistentToken startOfSimilar )
		{
			// Steps back IntroIndex tokens from the candidate, then compares those tokens to the
			// opening of the shortest member.
			if ( ( startOfSimilar != null ) && ( IntroIndex > 0 ) )
			{
				int count = IntroIndex;
				InconsistentToken mark = startOfSimilar;
				// Stops at the list head, after which mark is null and the match below fails.
				while ( mark != null && count > 0 )
				{
					mark = mark.Previous;
					count--;
				}

				// This came from start family member
				InconsistentPhrase shortest = GetShortestFamilyMemberAfterReduction();
				if ( shortest != null )
				{
					// Just reset the count
					count = IntroIndex;

					// Compare last X tokens where X is IntroIndex
					InconsistentToken walk = shortest.Start;
					while ( mark != null && walk != null && count > 0 )
					{
						if ( mark.Text != walk.Text ) { break; }
						mark = mark.Next;
						walk = walk.Next;

						// Yes this is inside bound or outside bounds condition
						count--;
					}

					// Did we complete a whole match
					if ( count <= 0 ) { return true; }
				}
			}
			return false;
		}

		/// <summary>
		/// Kill time, save memory, centralize pieces, allow clears in derivatives
		/// </summary>
		public StringBuilder StringBuilder
		{
			get
			{
				// Created on demand because FinishedUsing clears it.
				if ( _stringBuilder == null )
				{
					// Allocate it because something wants it
					_stringBuilder = new StringBuilder();
				}
				return _stringBuilder;
			}
		}

		/// <summary>
		/// This is for keeping the usage of allocated resources in one place
		/// </summary>
		/// <param name="alpha">Alpha family to compare or null</param>
		/// <param name="beta">Beta family to compare</param>
		/// <returns>0 if both families are the same object or the same length and same texts. <br />-1 if alpha is null.<br />1 if beta is null.</returns>
		public int ByFamilyLengthAndText( InconsistentPhraseFamily alpha, InconsistentPhraseFamily beta )
		{
			if ( alpha == beta ) { return 0; }
			if ( alpha == null ) { return -1; }
			if ( beta == null ) { return 1; }
			// Shorter families sort first; equal lengths are ordered by their cached joined text.
			int score = alpha.ShortestLength.CompareTo( beta.ShortestLength );
			if ( score == 0 )
			{
				// Both texts share this family's builder; each is turned into a string before the
				// next call clears it.
				string alphaText = alpha.GetShortestTextForSorting( StringBuilder );
				string betaText = beta.GetShortestTextForSorting( StringBuilder );
				score = String.CompareOrdinal( alphaText, betaText );
			}
			return score;
		}

		/// <summary>
		/// This is for keeping the usage of allocated resources in one place
		/// </summary>
		/// <param name="builder">StringBuilder to use or null</param>
		/// <param name="family">Family to compare to</param>
		/// <returns>True if these families are equal or equivalent in terms of first token</returns>
		public bool IsSortTextEqual( StringBuilder builder, InconsistentPhraseFamily family )
		{
			// The builder parameter is ignored and this family's own builder is used.
			if ( ( family != null ) && ( family.ShortestLength == ShortestLength ) )
			{
				string alphaText = GetShortestTextForSorting( StringBuilder );
				string betaText = family.GetShortestTextForSorting( StringBuilder );
				return ( alphaText == betaText );
			}
			return false;
		}

		/// <summary>
		/// Clears and sets the shortest text of the first token of each family for text sorting make sequence in linked list matter in code
		/// </summary>
		/// <param name="builder">Allocation string builder or null to select it automatically from the class</param>
		/// <returns>Text of only the first token of each family</returns>
		private string GetShortestTextForSorting( StringBuilder builder )
		{
			// Cached until ReduceFamily or FinishedUsing clears it, so later membership changes
			// are not reflected.
			if ( _shortestTextForSorting == null )
			{
				// An empty family caches an empty string, so all empty families compare equal.
				_shortestTextForSorting = String.Empty;

				InconsistentPhrase phrase = GetShortestFamilyMemberAfterReduction();
				if ( phrase != null )
				{
					// Do this just to make sure it is clear that this is a copy
					int count = phrase.Length;
					InconsistentToken arrow = phrase.Start;
					builder = builder ?? StringBuilder;
					builder.Clear();
					while ( ( count > 0 ) && ( arrow != null ) )
					{
						// Tokens are joined with single spaces whatever the source spacing, so
						// this is only a sort key, not display text.
						if ( builder.Length != 0 ) { builder.Append( @" " ); }
						builder.Append( arrow.Text );
						arrow = arrow.Next;
						count--;
					}
					_shortestTextForSorting = builder.ToString();
				}
			}
			return _shortestTextForSorting;
		}

		/// <summary>
		/// Convenience debugger
		/// </summary>
		/// <returns></returns>
		public string ToString( InconsistentPhrase phrase )
		{
			// DO NOT USE THE SOURCE IN HERE
			if ( ( phrase != null ) && ( phrase.Start != null ) && ( phrase.Length > 0 ) )
			{
				// Reads Source tokens, so the result shows the original case and quotes rather
				// than Text.
				return TokenHelper.GetCombinedText( TokenLinkedList.ToITokenList( phrase.Start.Source, phrase.Length ), " ", null, null, true, true, null, false );
			}
			return string.Empty;
		}

		/// <summary>
		/// This resolves the resulting level which would indicate sorting on a later run of the checker later on.  Also sets repetition suspicion.
		/// </summary>
		/// <param name="tokens">Token to pull phrases from</param>
		/// <param name="results">Results to add new or existing case checker results to</param>
		/// <param name="lockHasAlreadyBeenCheckedForACaseDifference">For multi-thread, focuses each token family chain at a time so there is less locking</param>
		public void AddCaseDifferenceResult( TokenLinkedList tokens, List<TokenResult> results, object lockHasAlreadyBeenCheckedForACaseDifference )
		{
			// No tokens or parameters means no results
			if ( ( _familyMembers.Count > 1 ) && ( results != null ) && ( lockHasAlreadyBeenCheckedForACaseDifference != null ) && ( tokens != null ) )
			{
				// A family needs at least two members to show an inconsistency; a single member
				// produces nothing.
				int shortestLength = ShortestLength;
				if ( shortestLength > 0 )
				{
					// One tally per token position, covering the first shortestLength tokens of
					// every member.
					List<MostPopularText> mostPopular = MostPopularText.CreateList( _familyMembers, tokens, shortestLength );

					// No need for ratios as this was was inferred on majority we just want to mark all tokens as checked since no deviation was found
					if ( !MostPopularText.CalculateMostPopular( mostPopular, true ) )
					{
						// The flags are shared with other threads, so marking is done under the
						// caller's lock.
						lock ( lockHasAlreadyBeenCheckedForACaseDifference )
						{
							foreach ( InconsistentPhrase phrase in _familyMembers )
							{
								if ( phrase != null )
								{
									int outerCount = Math.Min( shortestLength, phrase.Length );
									int innerCount = 0;
									InconsistentToken current = phrase.Start;
									while ( ( current != null ) && ( innerCount < outerCount ) )
									{
										current.HasAlreadyBeenCheckedForACaseDifference = true;
										innerCount++;

										// Next token
										current = current.Next;
									}
								}
							}
							// No result is added when all positions agree.
							return;
						}
					}

					// This is a list of the probable family that is matches the same length like the specified length of this overall item
					List<IToken> probableMatch = MostPopularText.FindBestMatchingTokens( tokens, _familyMembers, mostPopular, shortestLength );

					// We only added at least one match to the token results if there was at least some evidence of repetition
					foreach ( InconsistentPhrase member in _familyMembers )
					{
						// If one of the candidates has already been looked at don't do it again
						if ( member != null )
						{
							InconsistentToken firstIgnoredWorkmate = null;
							InconsistentToken lastIgnoredWorkmate = null;
							int firstIgnoredWorkmateIndex = 0;
							// Only positions covered by every member are compared, e.g. members of
							// 10 and 12 tokens with shortest length 10 compare 10.
							int countOfTokensAvailable = Math.Min( shortestLength, member.Length );

							int mostPopularIndex = 0;
							InconsistentToken work = member.Start;
							// The lock is held for the marking walk only, not while building the
							// result.
							lock ( lockHasAlreadyBeenCheckedForACaseDifference )
							{
								while ( ( work != null ) && ( mostPopularIndex < countOfTokensAvailable ) )
								{
									// A token already checked by another member or thread ends
									// this member's walk, so the same span is not reported twice.
									if ( work.HasAlreadyBeenCheckedForACaseDifference ) { break; }
									else
									{
										work.HasAlreadyBeenCheckedForACaseDifference = true;

										// Don't do statistical analysis on perfect matches only wrong one deviants
										if ( !mostPopular[ mostPopularIndex ].EqualsMostPopular( tokens, work, true, true ) )
										{
											// First one only
											if ( firstIgnoredWorkmate == null )
											{
												// This option says that all workmates are capitalized words
												if ( !Token.HasWordsOtherThanUppercase( TokenLinkedList.ToITokenList( member.Start.Source, countOfTokensAvailable ) ) ) { break; }
												firstIgnoredWorkmate = work;
												firstIgnoredWorkmateIndex = mostPopularIndex;
											}
											// The reported span runs from the first to the last
											// differing token, including matching tokens between
											// them.
											lastIgnoredWorkmate = work;
										}
									}

									// Get the next token following the type
									mostPopularIndex++;
									work = work.Next;
								}
							}

							// The first token to appear counts for the entire result
							// Dont add a result where this token is part of a heading
							if ( ( firstIgnoredWorkmate != null ) && ( !firstIgnoredWorkmate.IsLikelyHeading ) )
							{
								// We do have results in at least one direction
								// Combine original with probable and cross your fingers
								string replacementText = String.Empty;
								List<IToken> family = new List<IToken>();
								List<IToken> probable = new List<IToken>();
								int maxMostPopular = 0;
								// Start at the member count so any real count lowers it; if no
								// popular form is substituted it stays there.
								int minMostPopular = _familyMembers.Count;
								// Restart at the first deviating token
								mostPopularIndex = firstIgnoredWorkmateIndex;
								work = firstIgnoredWorkmate;
								bool forceResult = false;
								while ( work != null )
								{
									family.Add( work.Source );
									// probable gets fewer entries when the best match is shorter
									// than this position.
									if ( mostPopularIndex < probableMatch.Count ) { probable.Add( probableMatch[ mostPopularIndex ] ); }
									// Add spaces before all but first thing
									if ( ( work != firstIgnoredWorkmate ) && ( work.Source.HasWhiteSpaceBefore ) ) { replacementText += @" "; }
									MostPopularText score = mostPopular[ mostPopularIndex ];
									if ( !score.EqualsMostPopular( tokens, work, true, true ) )
									{
										// May have been in Caps and lowercase or vice-versa, so we should just ignore that result but put in the unchecked value anyway and maybe return an offset one where it would have been
										if ( IgnoreThisDifference( work, score.MostPopular ) )
										{
											replacementText += work.Text;
										}
										else
										{
											replacementText += score.MostPopular;
											// Only a real substitution counts toward "Used N
											// times".
											forceResult = true;

											// Record for displaying number encounters
											maxMostPopular = Math.Max( maxMostPopular, score.MostPopularCount );
											minMostPopular = Math.Min( minMostPopular, score.MostPopularCount );
										}
									}
									// This is the same if it was equal or it was a substitute for an equivalent like capital and lowercase or vice-versa
									// Capital and lowercase or instance versions of both
									else if ( score.EqualsMostPopular( tokens, work, true, false ) )
									{
										// This was either equal with the curly or an instance or something
										replacementText += mostPopular[ mostPopularIndex ].MostPopular;
									}
									// Curly or instance differences
									else
									{
										// Curly above the ignore count should still be corrected
										if ( !IgnoreThisDifference( work, score.MostPopular ) )
										{
											// A curly quote difference on an ordinary word still
											// forces a result, but the token keeps its own text.
											forceResult = true;
										}
										replacementText += work.Text;
									}

									// Stop at the last deviating token
									if ( work == lastIgnoredWorkmate ) { break; }

									// Start catching different things
									mostPopularIndex++;
									work = work.Next;
								}

								// If there was equivalence of all tokens there were no differences or ignored differences
								if ( forceResult )
								{
									string originalText = TokenHelper.GetCombinedText( family, " ", null, null, true, true, null, false );
									// Shows the suggested text in curly quotes, e.g. Did you mean
									// “Have tutors”?
									string explain = String.Format( "Did you mean {1}{0}{2}?", replacementText, '“', '”' );
									int maxUserCount = Math.Max( maxMostPopular, minMostPopular );
									// Counts of 1 add no usage note; a range appears when
									// substituted words were used a different number of times,
									// e.g. "(Used 2 to 5 times)".
									if ( maxUserCount > 1 )
									{
										if ( maxMostPopular != minMostPopular )
										{
											// Taking into account curly here because that is throwing people off
											if ( minMostPopular >= 1 ) { explain += String.Format(" (Used {0} to {1} times)", minMostPopular, maxMostPopular); }
											else { explain += String.Format(" (Used up to {0} times)", maxUserCount ); }
										}
										else { explain += String.Format(" (Used {0} times)", maxUserCount); }
									}
									// The result points at the best matching member's tokens and
									// its child at the deviating span.
									TokenResult result = new TokenResult( probable, @"InconsistentCase", originalText, explain, TokenResultSeverity.Info ) { Text = originalText };
									result.AddReplacement( replacementText );
									if ( result.Children == null ) { result.Children = new List<ITokenResult>(); }
									// Original as child of sentence of paragraph replacement
									result.Children.Add( new TokenResult( family, @"InconsistentCase", null, null, TokenResultSeverity.Info ) );
									results.Add( result );
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Just looking out for instance tokens
		/// </summary>
		/// <param name="token">Token to evaluate or null</param>
		/// <param name="mostPopular">Text to check to see if it might fit an instance (last node in instance chain maybe)</param>
		/// <returns>True if this is a recognized instance token</returns>
		private static bool IgnoreThisDifference( InconsistentToken token, string mostPopular )
		{
			// Only tokens with a term instance or definition category are ignored; mostPopular is
			// checked for null but its value is not used.
			if ( ( token != null ) && ( token.Source != null ) && ( mostPopular != null ) && token.Source.HasCategory( @"TermInstance", @"TermDefinition" ) )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// This is sort of file system packing on the ResultLevel field.  This scans resulting
		/// ranges of items in the family going up each token adding a result
		/// </summary>
		public void AddToResults()
		{
			if ( ( _familyMembers != null ) && ( _familyMembers.Count > 0 ) )
			{
				foreach ( InconsistentPhrase phrase in _familyMembers )
				{
					// Levels count up from -ShortestLength, e.g. a length 4 span marks -4,-3,-2,-1
					// from the start.
					int resultIndex = -ShortestLength;
					InconsistentToken arrow = phrase.Start;
					while ( ( arrow != null ) && ( resultIndex < 0 ) )
					{
						// If there are previous results going this way or an existing result already covers this.  Don't do anything at all and wait until a later round
						if ( ( arrow.ResultLevel > 0 ) || ( arrow.ResultLevel <= resultIndex ) ) { break; }

						// This result applies over the other
						arrow.ResultLevel = resultIndex;

						// Move on
						resultIndex++;
						arrow = arrow.Next;
					}
				}
			}
		}
	}
}
