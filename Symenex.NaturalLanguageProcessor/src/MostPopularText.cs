using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// This keeps a record of most popular and count of text
	/// </summary>
	public class MostPopularText
	{
		/// <summary>
		/// If this is null or empty the result for AreEqualTo must be true
		/// </summary>
		public readonly Dictionary<string, MostPopularTextSample> Samples;

		/// <summary>
		/// Many times the user is capitalizing a word in a list or table
		/// </summary>
		public int CountOfCapitalStartOfSentence;

		/// <summary>
		/// Most-popular string is determined by doing final analysis in this.AreEqualTo or this.AreBothCapitalizedAndLowercase but not when adding
		/// </summary>
		public string MostPopular;

		/// <summary>
		/// True if the most popular text is lowercase
		/// </summary>
		public bool IsMostPopularLowercase;

		/// <summary>
		/// A cache of the MostPopular but with curly quotes removed
		/// </summary>
		private string _mostPopularNoCurly;

		/// <summary>
		/// True if the capitalized and lowercase forms are treated as equal
		/// </summary>
		public bool EqualsBothCapitalizedAndLowercase;

		/// <summary>
		/// Known as cached/stored before it goes out to the family
		/// </summary>
		public int MostPopularCount;

		/// <summary>
		/// This holds the sample repetitions
		/// There are three values stored here so "Have Tutors" "have tutors" "Have tutors" resolve as the same for MostPopular calcualtions (capitalcount = 1)
		/// </summary>
		/// <param name="comparer">Proper string comparer for family comparison or null</param>
		public MostPopularText( StringComparer comparer = null )
		{
			// Without a comparer keys are exact, so "Have" and "have" are separate samples.
			if ( comparer != null ) { Samples = new Dictionary<string, MostPopularTextSample>( comparer ); }
			else { Samples = new Dictionary<string, MostPopularTextSample>(); }
		}

		/// <summary>
		/// Adds a token to inventory of samples
		/// </summary>
		/// <param name="tokens">Token store</param>
		/// <param name="token">Token to the sample, and maybe these evaluations should take place in a different place, but this resolves other discrepancies</param>
		public void Add( TokenLinkedList tokens, InconsistentToken token )
		{
			if ( ( tokens != null ) && ( token != null ) )
			{
				// Record this fact
				if ( tokens.IsCapitalizedButLikelyStartOfSentence( token.Source ) ) { CountOfCapitalStartOfSentence++; }

				// Add this to the dictionary
				string text = token.Source.Text;
				MostPopularTextSample data;
				// The key is the source text, while NoCurly keeps the first seen token's
				// curly-free form.
				if ( !Samples.TryGetValue( text, out data ) || ( data == null ) )
				{
					Samples[ text ] = new MostPopularTextSample() { Text = text, NoCurly = token.OriginalCaseNoCurly, Count = 1 };
				}
				else
				{
					data.Count++;
				}
			}
		}

		/// <summary>
		/// Special equals calculations for case differences
		/// </summary>
		/// <param name="tokens">Token container</param>
		/// <param name="token">Token in question</param>
		/// <param name="ignoreCurly">True if this mark should be removed as it is equal to or the analogous mark of this.MostPopular string</param>
		/// <param name="allowCapitalAndLower">Do we allow capital and lowercase words</param>
		/// <returns>Used for finding a token/word is an overall match to calculated families</returns>
		public bool EqualsMostPopular( TokenLinkedList tokens, InconsistentToken token, bool ignoreCurly, bool allowCapitalAndLower )
		{
			if ( token != null )
			{
				// With ignoreCurly a straight-quote token matches a curly most-popular form, using
				// the cache set by CalculateMostPopular.
				if ( ( token.Source.Text == MostPopular ) || ( ignoreCurly && ( _mostPopularNoCurly == token.OriginalCaseNoCurly ) ) ) { return true; }
				// This is used for pulling extra options out of the mix were a word in a family can either be alone or in a sentence at a given position where capitals and lowercase could match sometimes arbitrarily.
				// If it is evenly tied, use the token as-is
				//
				// If uppercase only as part of a video "sheet" like songs can match sometimes
				// and if it is the same word and not upper case
				else if ( allowCapitalAndLower )
				{
					// Only set when exactly two forms occur and the capitals line up with sentence
					// starts, see CalculateMostPopular.
					if ( EqualsBothCapitalizedAndLowercase )
					{
						// Only allow single uppercase single letters to match either Capitalized single letter or Lowercase single letter
						// These are tokens ready to be forwarded to the return list
						if ( token.Source.HasCategory( "Lowercase", "Capitalized" ) || ( token.Source.HasCategory( "Uppercase" ) && token.Source.HasCategory( "SingleLetter" ) ) ) { return true; }
					}
					else if ( IsMostPopularLowercase && ( CountOfCapitalStartOfSentence > 0 ) && ( tokens != null ) && tokens.IsCapitalizedButLikelyStartOfSentence( token.Source ) )
					{
						// A popular sentence token would be matched to the lowercase equivalent in terms of this.MostPopular which we should encompass the weight
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// After adding tokens to this sample file, and once created outside this object, and just prior to analysis this should be done
		/// </summary>
		/// <param name="mergeCurly">True if curly quotes not to be considered as duplicates</param>
		/// <returns>False if something claims to be most popular but in reality this means everything matched in harmoney and the guesswork is meaningless pointing in all directions</returns>
		public bool CalculateMostPopular( bool mergeCurly )
		{
			// Zero or one form means nothing to correct and returns true; the flags below are not
			// reset by this call.
			bool gotHere = Samples.Count < 2;
			MostPopular = string.Empty;
			_mostPopularNoCurly = string.Empty;
			MostPopularCount = 0;
			if ( Samples.Count == 1 )
			{
				var singleEntry = Samples.Values.First();
				MostPopular = singleEntry.Text;
				_mostPopularNoCurly = singleEntry.NoCurly;
				MostPopularCount = singleEntry.Count;
			}
			else if ( Samples.Count > 1 )
			{
				// Could swap both but since capital letter is first it probably should be first
				// Default comparison implementation
				List<MostPopularTextSample> list = new List<MostPopularTextSample>( Samples.Values );
				// Highest count first; ties are broken by reverse ordinal text, so lowercase sorts
				// ahead of a capitalized form with equal count.
				list.Sort( ByLargestCount );

				// Merge equal curly counts like "Alpha" 4 and "“Alpha”" 4 into 8 for example
				if ( mergeCurly )
				{
					bool needToSort = false;

					// Stop at the next to last entry if more than two entries, and stop after the first entry if two entries (the next logical step is set compare all)
					for ( int outer = 0; outer < ( list.Count - 1 ); outer++ )
					{
						MostPopularTextSample alpha = list[ outer ];
						// This needs to entirely stop
						{
							// Walks backwards so RemoveAt does not skip the next entry.
							for ( int inner = list.Count - 1; inner > outer; inner-- )
							{
								MostPopularTextSample beta = list[ inner ];

								// Remove duplicates, and add the quantity to the top entry
								if ( beta.NoCurly == alpha.NoCurly )
								{
									alpha.Count += beta.Count;
									list.RemoveAt( inner );
									needToSort = true;
								}
							}
						}
					}

					// Did we possibly merge
					if ( needToSort )
					{
						// Needs at least 1
						gotHere = ( list.Count < 2 );

						// Needs at least two
						if ( !gotHere )
						{
							list.Sort( ByLargestCount );
						}
					}
				}

				// Set the default
				MostPopular = list[ 0 ].Text;
				_mostPopularNoCurly = list[ 0 ].NoCurly;
				MostPopularCount = list[ 0 ].Count;

				// Do two entries special cases right here because we know there was exactly two entries so everything else would have been merged
				IsMostPopularLowercase = ( NaturalWordHelper.Case( MostPopular, true ) == @"Lowercase" );
				// Two forms are accepted as consistent when one is just the sentence-start capital
				// of the other.
				if ( list.Count == 2 )
				{
					// Allow deviation of capital and lower
					if ( CountOfCapitalStartOfSentence > 0 )
					{
						if ( IsMostPopularLowercase )
						{
							// E.g. "have" 3 and "Have" 2 with both "Have" at sentence starts
							// counts as consistent.
							if ( CountOfCapitalStartOfSentence == list[ 1 ].Count )
							{
								// Expensive sorting will only need to be done and expected to need to be done rarely
								EqualsBothCapitalizedAndLowercase = true;
								gotHere = true;
							}
						}
						else if ( ( NaturalWordHelper.Case( list[ 1 ].Text, true ) == @"Lowercase" ) && ( CountOfCapitalStartOfSentence == list[ 0 ].Count ) )
						{
							// The most popular text is set to the lowercased version in this case
							MostPopular = list[ 1 ].Text;
							IsMostPopularLowercase = true;
							_mostPopularNoCurly = list[ 1 ].NoCurly;
							MostPopularCount = list[ 1 ].Count;
							EqualsBothCapitalizedAndLowercase = true;
							gotHere = true;
						}
					}
				}
			}
			// True means consistent; false means a real deviation at this position.
			return gotHere;
		}

		/// <summary>
		/// Sort this by largest count
		/// </summary>
		/// <param name="alpha">The first instance of the node to compare</param>
		/// <param name="beta">The second instance of the compare</param>
		/// <returns>0 for match, 1 is less, -1 is greater</returns>
		private static int ByLargestCount( MostPopularTextSample alpha, MostPopularTextSample beta )
		{
			if ( alpha == beta ) { return 0; }
			if ( alpha == null ) { return 1; }
			if ( beta == null ) { return -1; }
			int result = alpha.Count.CompareTo( beta.Count ) * -1;
			if ( result == 0 )
			{
				// Reverse ordinal ordering on ties keeps the order deterministic across dictionary
				// enumeration.
				result = String.CompareOrdinal( alpha.Text, beta.Text ) * -1;
			}
			return result;
		}

		/// <summary>
		/// Easier to make the entire list to match
		/// </summary>
		/// <param name="familyMembers">Collection of token links in alignment to key phrase list</param>
		/// <param name="tokens">Token container object</param>
		/// <param name="shortestLength">Max length of tokens to deal with</param>
		/// <returns>List which needs to be analysed as a whole segment from index 0 to inf</returns>
		public static List<MostPopularText> CreateList( List<InconsistentPhrase> familyMembers, TokenLinkedList tokens, int shortestLength )
		{
			List<MostPopularText> mostPopularPhrase = new List<MostPopularText>();
			if ( ( tokens != null ) && ( familyMembers != null ) )
			{
				foreach ( InconsistentPhrase member in familyMembers )
				{
					if ( member != null )
					{
						// Do the post tallies
						int outerCount = Math.Min( shortestLength, member.Length );
						int innerCount = 0;
						InconsistentToken current = member.Start;
						while ( ( current != null ) && ( innerCount < outerCount ) )
						{
							// These have to match exactly
							if ( innerCount >= mostPopularPhrase.Count ) { mostPopularPhrase.Add( new MostPopularText() ); }

							// Record this fact
							mostPopularPhrase[ innerCount ].Add( tokens, current );

							// Next token, we are breaking out once here
							innerCount++;
							current = current.Next;
						}
					}
				}
			}
			return mostPopularPhrase;
		}

		/// <summary>
		/// Convenience wrapper
		/// </summary>
		/// <param name="mostPopularPhrase">List to make</param>
		/// <param name="mergeCurly">Should maybe be cached where popular text no longer changes after this</param>
		/// <returns>False if this collection is considered finished</returns>
		public static bool CalculateMostPopular( List<MostPopularText> mostPopularPhrase, bool mergeCurly )
		{
			bool allMatch = false;
			if ( mostPopularPhrase != null )
			{
				foreach ( MostPopularText score in mostPopularPhrase )
				{
					// All that matters for now is to indicate whether this family needs to have deviations added to results immediately
					if ( !score.CalculateMostPopular( mergeCurly ) ) { allMatch = true; }
				}
			}
			return allMatch;
		}

		/// <summary>
		/// Provide a best fit family to all to the family of interest
		/// </summary>
		/// <param name="tokens">Tokens to pull data source from</param>
		/// <param name="familyMembers">Members of the family to match against</param>
		/// <param name="mostPopularPhrase">The desired match to the family it came from being checked</param>
		/// <param name="shortestLength">The shortest length of the family which is hopefully also the longest length of the mostPopularPhrase</param>
		/// <returns>The family member as derived from tokens which is an absolute match to the mostPopularPhrase taking into account exceptions for case and curly quotes</returns>
		public static List<IToken> FindBestMatchingTokens( TokenLinkedList tokens, List<InconsistentPhrase> familyMembers, List<MostPopularText> mostPopularPhrase, int shortestLength )
		{
			List<IToken> probableMatch = null;
			if ( ( familyMembers != null ) && ( mostPopularPhrase != null ) )
			{
				int maxAbsoluteMatches = 0;
				int maxCapitalMatches = 0;
				foreach ( InconsistentPhrase member in familyMembers )
				{
					if ( member != null )
					{
						int countOfTokensAvailable = Math.Min( shortestLength, member.Length );
						List<IToken> current = new List<IToken>();
						int absoluteEqualityCalculation = 0;
						int priorityCalculation = 0;
						int mostPopularIndex = 0;
						InconsistentToken work = member.Start;
						while ( ( work != null ) && ( mostPopularIndex < countOfTokensAvailable ) )
						{
							// Exact matches rank first; curly-only matches break ties.
							if ( mostPopularPhrase[ mostPopularIndex ].EqualsMostPopular( tokens, work, false, false ) ) { absoluteEqualityCalculation++; }
							else if ( mostPopularPhrase[ mostPopularIndex ].EqualsMostPopular( tokens, work, true, false ) ) { priorityCalculation++; }
							current.Add( work.Source );

							// Get the next token following the type
							mostPopularIndex++;
							work = work.Next;
						}

						// Do this for every family member and evaluate each one in one pass to find the best statistical match
						if ( ( probableMatch == null ) || ( maxAbsoluteMatches < absoluteEqualityCalculation ) || ( ( maxAbsoluteMatches == absoluteEqualityCalculation ) && ( maxCapitalMatches < priorityCalculation ) ) )
						{
							probableMatch = current;
							maxAbsoluteMatches = absoluteEqualityCalculation;
							maxCapitalMatches = priorityCalculation;
						}
					}
				}
			}
			return probableMatch;
		}
	}
}
