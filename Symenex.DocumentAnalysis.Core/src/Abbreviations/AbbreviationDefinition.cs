/*
 * Holds the shared state and token ordering for abbreviation definitions. The base constructor can
 * tag every token of the abbreviation and the description with extra categories. It then stores
 * both parts and wraps the derived class's Tokens in a Subject, which supplies equality, the first
 * token and the lowest token id. A nested enumerable joins two token runs and wraps one of them in
 * delimiter tokens. The unknown-definition subclass exposes the bare abbreviation tokens for every
 * format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
	/// <summary>
	/// Base class for shared implementation for <see cref="IAbbreviationDefinition"/> classes.
	/// </summary>
	internal abstract class AbbreviationDefinition : IAbbreviationDefinition, IAbbreviationQCProperties
	{
		#region Properties

		public abstract IEnumerable<IToken> FindFormat { get; }
		public abstract IEnumerable<IToken> ResultDisplayFormat { get; }
		public abstract IEnumerable<IToken> Tokens { get; }

		protected AbbreviationDefinition(IAbbreviation abbreviation, IAbbreviationDescription description, string[] categoriesToApply = null)
		{
			// Categories are added to the caller's token objects in place, so the tags show
			// wherever those tokens are shared; a null part or null token list is skipped.
			if (categoriesToApply != null)
			{
				if (abbreviation?.Tokens != null)
				{
					foreach (var token in abbreviation.Tokens)
					{
						token.AddCategories(categoriesToApply);
					}
				}

				if (description?.Tokens != null)
				{
					foreach (var token in description.Tokens)
					{
						token.AddCategories(categoriesToApply);
					}
				}
			}

			// Both parts must be stored before SubjectTokens is built, because the Tokens override
			// is read right after and, as in UnknownAbbreviationDefinition, reads Abbreviation.
			Abbreviation = abbreviation;
			Description = description;
			SubjectTokens = new Subject(Tokens);
		}

		protected Subject SubjectTokens { get; set; }
		public IAbbreviation Abbreviation { get; private set; }
		public IAbbreviationDescription Description { get; private set; }
		public IToken FirstToken { get { return SubjectTokens.FirstToken; } }

		public AbbreviationInstanceForm InstanceForm { get; set; }
		public AbbreviationLoaInclusion LoaInclusion { get; set; }
		public int LowestTokenId { get { return SubjectTokens.LowestTokenId; } }
		#endregion

		#region IEquatable Implementation

		/// <summary>
		/// Equality comes from the Subject built over Tokens, not from comparing Abbreviation and
		/// Description separately.
		/// </summary>
		public bool Equals(ISubject other) { return SubjectTokens.Equals(other); }

		#endregion

		public override string ToString()
		{
			return Tokens.GetCombinedText();
		}

		/// <summary>
		/// methods used to assist with common implementation
		/// </summary>
		internal struct EnumerableAbbreviationDefinitionTokens : IEnumerable<IToken>
		{
			private IEnumerable<IToken> _firstTokensToEnumerate;
			private IEnumerable<IToken> _secondTokensToEnumerate;
			private IToken _tokensDelimiterStart;
			private IToken _tokensDelimiterEnd;
			private bool _delimitFirstTokens;

			internal EnumerableAbbreviationDefinitionTokens(IEnumerable<IToken> firstTokensToEnumerate, IEnumerable<IToken> secondTokensToEnumerate, bool delimitFirstTokens = false, IToken tokensDelimiterStart = null, IToken tokensDelimiterEnd = null)
			{
				_firstTokensToEnumerate = firstTokensToEnumerate;
				_secondTokensToEnumerate = secondTokensToEnumerate;
				_tokensDelimiterStart = tokensDelimiterStart;
				_tokensDelimiterEnd = tokensDelimiterEnd;
				_delimitFirstTokens = delimitFirstTokens;
			}

			/// <summary>
			/// Each call creates a new token, so separate enumerables never share one delimiter
			/// instance.
			/// </summary>
			internal static IToken CreateDefaultAbbreviationDelimiterStart()
			{
				return new SequentialTokenPlus { Text = "(" };
			}

			internal static IToken CreateDefaultAbbreviationDelimiterEnd()
			{
				return new SequentialTokenPlus { Text = ")" };
			}

			/// <summary>
			/// Yields the first run, then the second. The start and end delimiters wrap the first
			/// run when _delimitFirstTokens is set, and the second run otherwise; a null delimiter
			/// or run is left out. For runs "Federal Bureau" and "FBI" with the default delimiters,
			/// false gives Federal Bureau ( FBI ) and true gives ( Federal Bureau ) FBI. The
			/// sources are re-read on every enumeration.
			/// </summary>
			public IEnumerator<IToken> GetEnumerator()
			{
				if (_delimitFirstTokens && _tokensDelimiterStart != null)
				{
					yield return _tokensDelimiterStart;
				}

				if (_firstTokensToEnumerate != null)
				{
					foreach (var token in _firstTokensToEnumerate)
					{
						yield return token;
					}
				}

				if (_delimitFirstTokens && _tokensDelimiterEnd != null)
				{
					yield return _tokensDelimiterEnd;
				}

				if (!_delimitFirstTokens && _tokensDelimiterStart != null)
				{
					yield return _tokensDelimiterStart;
				}

				if (_secondTokensToEnumerate != null)
				{
					foreach (var token in _secondTokensToEnumerate)
					{
						yield return token;
					}
				}

				if (!_delimitFirstTokens && _tokensDelimiterEnd != null)
				{
					yield return _tokensDelimiterEnd;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}

	/// <summary>
	/// Custom <see cref="IAbbreviationDefinition"/> class used to represent unknown abbreviations
	/// </summary>
	internal class UnknownAbbreviationDefinition : AbbreviationDefinition
	{
		/// <summary>
		/// There is no description (null goes to the base), so every format falls back to the
		/// abbreviation tokens and the instance form is fixed to always abbreviate.
		/// </summary>
		public UnknownAbbreviationDefinition(IAbbreviation abbreviation) : base(abbreviation, null)
		{
			InstanceForm = AbbreviationInstanceForm.AlwaysAbbreviate;
		}

		public override IEnumerable<IToken> FindFormat
		{
			get { return Abbreviation?.Tokens; }
		}

		public override IEnumerable<IToken> ResultDisplayFormat
		{
			get { return Abbreviation?.Tokens; }
		}

		public override IEnumerable<IToken> Tokens
		{
			get { return Abbreviation?.Tokens; }
		}
	}
}
