using System;

namespace Symenex.NaturalLanguageProcessor
{
	/// <summary>
	/// This is a specialized node in a dynamic linked list of tokens
	/// <br />Next and Previous may be null indicating the start or end of a token linked list
	/// </summary>
	public class InconsistentToken
	{
		/// <summary>
		/// The source token linked list node that was analysed
		/// </summary>
		public ISequentialToken Source;

		/// <summary>
		/// The position of this specific text in the token linked list
		/// </summary>
		public int TextIndex;

		/// <summary>
		/// Text with the ignored curly quotes if any
		/// </summary>
		public string Text;

		/// <summary>
		/// Original case of text with the ignored curly quotes if any
		/// </summary>
		public string OriginalCaseNoCurly;

		/// <summary>
		/// This measures the weight of this instance when evaluating different families of inconsistent tokens.
		/// <br />Higher weight is better
		/// </summary>
		public int Score;

		/// <summary>
		/// This determines how many similar tokens are in this family so a similar sentence or paragraph can be called part of the family
		/// </summary>
		public int FamilyLength;

		/// <summary>
		/// Next node, could be null indicating the end of the linked list
		/// </summary>
		public InconsistentToken Next;

		/// <summary>
		/// Previous node, could be null indicating the start of the linked list
		/// </summary>
		public InconsistentToken Previous;

		/// <summary>
		/// This is used for short circuiting processing so it doesn't check the same token an excessive number of times
		/// </summary>
		public InconsistentToken NextNeverNull;

		/// <summary>
		/// True if the token is out of bounds on EndToken or BeginToken
		/// <br />Usually used to short circuit a loop
		/// </summary>
		public bool IsOutOfBounds;

		/// <summary>
		/// 0 means not processed
		/// -1 means Start token
		/// negative result indicates result level.  0 is unknown.  -1 indicates the entire paragraph.  -2 indicates a sentence.  -3 indicates a word (or parsed word for example "3rd").
		/// positive result indcates start hierarchy level (Start of 1, Whole thing is 4)
		/// </summary>
		public int ResultLevel;

		/// <summary>
		/// Determines if this has already been checked for a case difference
		/// </summary>
		public bool HasAlreadyBeenCheckedForACaseDifference;

		/// <summary>
		/// Used to optimization processing
		/// </summary>
		public bool RejectSimilarOnMismatch;

		/// <summary>
		/// True if the pattern of the token seems heading like
		/// </summary>
		public bool IsLikelyHeading;

		/// <summary>
		/// This is for sorting and finding matches but is non causal
		/// </summary>
		/// <param name="first">First token to compare or null</param>
		/// <param name="second">Second token to compare or null</param>
		/// <returns>
		/// 0 if both tokens have the same text ignoring case and have the same index in the token list.
		/// <br />-1 if first is null.
		/// <br />1 if second is null.
		/// </returns>
		public static int TextOrdinalIgnoreCaseComparison( InconsistentToken first, InconsistentToken second )
		{
			// Both tokens are ordered by text ignoring case, then by position, so equal texts sort
			// in document order and only the same node (or two nulls) compares as 0.
			int score;
			if ( first == second ) { score = 0; }
			else if ( first == null ) { score = -1; }
			else if ( second == null ) { score = 1; }
			else
			{
				// Ordinal ignore-case comparison, so "Have" and "have" group together but curly
				// and straight quotes still differ.
				score = String.Compare( first.Text, second.Text, StringComparison.OrdinalIgnoreCase );
				// Ties on text fall back to TextIndex, so two distinct nodes with the same text
				// never compare equal and the sort stays stable across runs.
				if ( score == 0 ) { score = first.TextIndex.CompareTo( second.TextIndex ); }
			}
			return score;
		}

		/// <summary>
		/// Convenience counter
		/// </summary>
		/// <param name="start">Non-null start</param>
		/// <param name="end">End or null for end of linked list</param>
		/// <returns>Count of nodes</returns>
		public static int CountThese( InconsistentToken start, InconsistentToken end )
		{
			// The end node itself is counted; a null or unreached end counts to the end of the
			// list, so start..start gives 1.
			int count = 0;
			while ( start != null )
			{
				count++;
				// Checked after counting so the end node is included; an end before start is never
				// reached and the whole tail is counted.
				if ( start == end ) { break; }
				start = start.Next;
			}
			return count;
		}

		/// <summary>
		/// Convenience debugger
		/// </summary>
		/// <returns>Text of the original text</returns>
		public override string ToString()
		{
			// Text is the form with curly quotes ignored, not the source text.
			return Text;
		}
	}
}
