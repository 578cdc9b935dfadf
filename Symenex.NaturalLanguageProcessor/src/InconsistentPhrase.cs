namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// Semantic
	/// <br />This really means the starting node of a distinct text span in a token list of text.  There can be more InconsistentToken text spans following this can be chained
	/// </summary>
	public class InconsistentPhrase
	{
		/// <summary>
		/// The start or first token (in a linked list) of a phrase
		/// </summary>
		public InconsistentToken Start;

		/// <summary>
		/// The quantity of tokens in a linked list when enumerated to constitute a phrase
		/// </summary>
		public int Length;

		/// <summary>
		/// Holds the cached so no recalcs are necessary unless length is changed
		/// </summary>
		private InconsistentToken _end;

		/// <summary>
		/// If this is non null this phrase/paragraph is similar to at least one phrase already seen.  This is merely a pointer though and if this phrase is removed it doesn't invalidate/deallocate the similar phrase
		/// </summary>
		public InconsistentPhraseFamily SimilarToFamily;

		/// <summary>
		/// Once a similar family is established this is the count of how many tokens were seen to be exactly the same and this number can lower (but not below the family threshhold)
		/// </summary>
		public int SimilarFamilyMatchLength;

		/// <summary>
		/// This is a weight of the length and rarity
		/// </summary>
		public int Score;

		#region Constructors
		/// <summary>
		/// Timesaver
		/// </summary>
		/// <param name="start">Start of the linked list being pointed to</param>
		/// <param name="length">Linked list enumeration count</param>
		public InconsistentPhrase( InconsistentToken start, int length )
		{
			// End is not cached yet; it is computed lazily on first read.
			Start = start;
			Length = length;
		}

		/// <summary>
		/// Timesaver
		/// </summary>
		/// <param name="start">Start of the linked list being pointed to</param>
		/// <param name="length">Linked list enumeration count</param>
		/// <param name="similarToFamily">Handle to the family class when a new match was found</param>
		/// <param name="similarFamilyMatchLength">Constitutes the length of the text that matched</param>
		/// <param name="score">Scoring on quality of the match</param>
		public InconsistentPhrase( InconsistentToken start, int length, InconsistentPhraseFamily similarToFamily, int similarFamilyMatchLength, int score )
		{
			Start = start;
			Length = length;
			SimilarToFamily = similarToFamily;
			SimilarFamilyMatchLength = similarFamilyMatchLength;
			Score = score;
		}
		#endregion

		#region ISemCon (Convenience)

		/// <summary>
		/// This is an auto-calculated value based on Start and Length
		/// </summary>
		public InconsistentToken End
		{
			get
			{
				// The cache is never cleared, so changing Start or Length after End was read
				// leaves a stale End.
				if ( _end == null )
				{
					// NOTE Length can be zero meaning the current thing is invalid
					if ( Start != null )
					{
						InconsistentToken walk = Start;

						// Preload for common or degenerate case
						_end = walk;
						// With Length 3 and tokens A,B,C,D the walk stops with _end at C; with
						// Length 0 _end stays Start.
						for ( int count = Length; count > 0; count-- )
						{
							// A list shorter than Length leaves _end at the last node that exists.
							if ( walk == null ) { break; }
							// Set the cache
							_end = walk;

							// Move up one
							walk = walk.Next;
						}
					}
				}
				// Null only when Start is null.
				return _end;
			}
		}
		#endregion

		#region Sorting
		/// <summary>
		/// Sorter, sorts by lowest scoring = first in the list
		/// </summary>
		/// <param name="first">A instance of InconsistentPhrase</param>
		/// <param name="second">A different instance of InconsistentPhrase (can't be a direct duplicate so not a pure compare)</param>
		/// <returns>Indicates order</returns>
		public static int ByLowestScore( InconsistentPhrase first, InconsistentPhrase second )
		{
			// Yeah, just reverse that other one
			return ( ByHighestScore( first, second ) * -1 );
		}

		/// <summary>
		/// Sorter, sorts by highest scoring = first in the list
		/// </summary>
		/// <param name="first">A instance of InconsistentPhrase</param>
		/// <param name="second">A different instance of InconsistentPhrase (can't be a direct duplicate so not a pure compare)</param>
		/// <returns>Indicates order</returns>
		public static int ByHighestScore( InconsistentPhrase first, InconsistentPhrase second )
		{
			// Null phrases sort to the end of the list.
			int score;
			if ( first == second ) { score = 0; }
			else if ( first == null ) { score = 1; }
			else if ( second == null ) { score = -1; }
			else
			{
				// This is in reverse order here
				score = first.Score.CompareTo( second.Score ) * -1;
				if ( score == 0 )
				{
					// Ties on score put the longer phrase first.
					score = first.Length.CompareTo( second.Length ) * -1;
					if ( score == 0 )
					{
						// Family comparisons only apply when both phrases belong to a family;
						// otherwise the tie drops to position.
						if ( ( first.SimilarToFamily != null ) && ( second.SimilarToFamily != null ) )
						{
							score = first.SimilarToFamily.CountOfFamilyMembers.CompareTo( second.SimilarToFamily.CountOfFamilyMembers ) * -1;
							if ( score == 0 )
							{
								score = first.SimilarToFamily.ShortestLength.CompareTo( second.SimilarToFamily.ShortestLength ) * -1;
								// Family TextIndex is ascending, unlike the reversed keys above,
								// so earlier families come first.
								if ( score == 0 ) { score = first.SimilarToFamily.TextIndex.CompareTo( second.SimilarToFamily.TextIndex ); }
							}
						}
						// Final tie breaker is document position, ascending; assumes Start is
						// non-null here.
						if ( score == 0 ) { score = first.Start.TextIndex.CompareTo( second.Start.TextIndex ); }
					}
				}
			}
			return score;
		}

		/// <summary>
		/// Sorter, sorts by lowest length = first in the list
		/// </summary>
		/// <param name="first">A instance of InconsistentPhrase</param>
		/// <param name="second">A different instance of InconsistentPhrase (can't be a direct duplicate so not a pure compare)</param>
		/// <returns>Indicates order</returns>
		public static int ByShortestLength( InconsistentPhrase first, InconsistentPhrase second )
		{
			// Yeah, just reverse that other one
			return ( ByLongestLength( first, second ) * -1 );
		}

		/// <summary>
		/// Sorter, sorts by highest length = first in the list
		/// </summary>
		/// <param name="first">A instance of InconsistentPhrase</param>
		/// <param name="second">A different instance of InconsistentPhrase (can't be a direct duplicate so not a pure compare)</param>
		/// <returns>Indicates order</returns>
		public static int ByLongestLength( InconsistentPhrase first, InconsistentPhrase second )
		{
			// Longest first, nulls last, then earlier Start first; used by ReduceFamily so the
			// shortest members end up at the tail.
			if ( first == second ) { return 0; }
			if ( first == null ) { return 1; }
			if ( second == null ) { return -1; }
			if ( first.Length > second.Length ) { return -1; }
			if ( first.Length < second.Length ) { return 1; }
			// This is risky to use with different families, and need to change to longest / high scoring first
			if ( first.Start == second.Start ) { return 0; }
			if ( first.Start == null ) { return 1; }
			if ( second.Start == null ) { return -1; }
			return first.Start.TextIndex.CompareTo( second.Start.TextIndex );
		}
		#endregion

		/// <summary>
		/// Temporary debugger
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string buffer = string.Empty;
			InconsistentToken arrow = Start;
			for ( int index = 0; index < Length; index++ )
			{
				if ( arrow == null ) { break; }
				// Source spacing is kept so the output reads like the document; the first token
				// gets no leading space.
				if ( ( index > 0 ) && ( arrow.Source.HasWhiteSpaceBefore ) ) { buffer += @" "; }
				buffer += arrow.Source.Text;
				arrow = arrow.Next;
			}
			return buffer;
		}
	}
}
