using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
	/// <summary>
	/// Default class used for creation and comparison of an <see cref="IAbbreviationDefinition"/> instance
	/// </summary>
	internal class AbbreviationDelimiterless : Abbreviation
	{
		/// <summary>
		/// Leading and trailing inline delimiter tokens are removed before the tokens go to the
		/// base, so "(ABC)" and "ABC" compare the same.
		/// </summary>
		public AbbreviationDelimiterless(IEnumerable<IToken> abbreviationTokens, string categoryToApply = "Abbreviation")
			: base(new EnumerableDelimiterlessAbbreviation(abbreviationTokens), categoryToApply)
		{

		}
	}

	/// <summary>
	/// Default class used for creation and comparison of an <see cref="IAbbreviation"/> instance
	/// </summary>
	internal class Abbreviation : IAbbreviation
	{
		#region Properties

		public IEnumerable<IToken> Tokens { get { return SubjectTokens.Tokens; } }
		public int LowestTokenId { get { return SubjectTokens.LowestTokenId; } }
		public IEnumerable<IToken> FindFormat { get { return new EnumerableDelimiterlessAbbreviation(SubjectTokens.FindFormat); } }
		public IToken FirstToken { get { return SubjectTokens.FirstToken; } }

		protected Subject SubjectTokens { get; }
		#endregion

		#region Constructor
		/// <summary>
		/// Create a new instance of the <see cref="Abbreviation"/> class.
		/// </summary>
		/// <param name="abbreviationTokens">The tokens that comprise the <see cref="Abbreviation"/></param>
		public Abbreviation(IEnumerable<IToken> abbreviationTokens, string categoryToApply = "Abbreviation")
		{
			if (abbreviationTokens == null)
			{
				throw new ArgumentNullException(nameof(abbreviationTokens));
			}
			SubjectTokens = new Subject(abbreviationTokens);
		}
		#endregion

		#region IEquatable Members

		/// <summary>
		/// Equality and hashing go entirely through the Subject, so two instances with the same
		/// tokens compare equal in sets and dictionaries.
		/// </summary>
		public bool Equals(IAbbreviation other) { return SubjectTokens.Equals(other); }

		public bool Equals(ISubject other) { return SubjectTokens.Equals(other); }

		public override int GetHashCode() { return SubjectTokens.GetHashCode(); }

		#endregion
		public override string ToString() { return SubjectTokens.ToString(); }

		internal struct EnumerableDelimiterlessAbbreviation : IEnumerable<IToken>
		{
			private readonly List<IToken> _tokens;

			internal EnumerableDelimiterlessAbbreviation(IEnumerable<IToken> tokens)
			{
				// Takes a copy of the list when built, so later changes to the source sequence are
				// not seen.
				_tokens = tokens.ToList();
			}

			public IEnumerator<IToken> GetEnumerator()
			{
				// Only the first and last tokens are tested for delimiters; a delimiter in the
				// middle is kept. A single delimiter token on its own gives an empty sequence.
				if (_tokens != null && _tokens.Count > 0)
				{
					// Check if the first token is a left paren delimiter
					if (!_tokens[0].HasCategories("InlineAbbreviationDelimiter"))
					{
						// The first token is not a delimiter; yield the first token
						yield return _tokens[0];
					}

					// Yield all inner tokens of the match
					for (int i = 1; i < _tokens.Count - 1; i++)
					{
						yield return _tokens[i];
					}

					if (_tokens.Count > 1)
					{
						// check if the last token is a right paren delimiter
						if (!_tokens[_tokens.Count - 1].HasCategories("InlineAbbreviationDelimiter"))
						{
							// The last token is not a delimiter; yield the last token
							yield return _tokens[_tokens.Count - 1];
						}
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		/// <summary>
		/// Yields copies of the first and last tokens with the outer whitespace flags cleared;
		/// inner tokens are yielded as they are. The count is fixed when built, so the source must
		/// not change size afterwards.
		/// </summary>
		internal struct WhitespaceTrimmedAbbreviation : IEnumerable<IToken>
		{
			private IEnumerable<IToken> _tokens;
			private int _tokenCount;

			internal WhitespaceTrimmedAbbreviation(IEnumerable<IToken> tokens)
			{
				_tokens = tokens;
				_tokenCount = tokens?.Count() ?? 0;
			}

			public IEnumerator<IToken> GetEnumerator()
			{
				if (_tokens != null)
				{
					ISequentialTokenPlus trimmed = null;
					var index = 0;
					foreach (var token in _tokens)
					{
						if (index == 0)
						{
							trimmed = new SequentialTokenPlus();
							trimmed.CopyWithRichTextPropertiesFrom(token as ISequentialTokenPlus);
							trimmed.HasWhiteSpaceBefore = false;
						}

						// For a single token, the first and last are the same copy, so both flags
						// are cleared on that one copy.
						if (index + 1 == _tokenCount)
						{
							if (trimmed == null)
							{
								trimmed = new SequentialTokenPlus();
								trimmed.CopyWithRichTextPropertiesFrom(token as ISequentialTokenPlus);
							}

							trimmed.HasWhiteSpaceAfter = false;
						}

						if (trimmed != null)
						{
							yield return trimmed;
							trimmed = null;
						}
						else
						{
							yield return token;
						}

						++index;
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}
