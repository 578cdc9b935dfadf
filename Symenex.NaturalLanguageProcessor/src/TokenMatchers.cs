/*
 * Holds the set of matchers and indexes it by the kind of character a token starts with, so
 * callers fetch only the matchers for that character. Add gives each new matcher the one shared
 * Context and keeps the last TokenMatcherWhiteSpaceWithLineCounter seen. It also files the matcher
 * in each bucket that its StartsWithFilter flags name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Symenex.NaturalLanguageProcessor
{
	public sealed class TokenMatchers
	{
		/// <summary>
		/// Stops Add from registering the same matcher instance twice; All keeps the insertion
		/// order.
		/// </summary>
		public readonly HashSet<TokenMatcher> AllLookup = new HashSet<TokenMatcher>();
		public readonly List<TokenMatcher> All = new List<TokenMatcher>();
		public readonly List<TokenMatcher> Letter = new List<TokenMatcher>();
		public readonly List<TokenMatcher> Digit = new List<TokenMatcher>();
		public readonly List<TokenMatcher> WhiteSpace = new List<TokenMatcher>();
		public readonly List<TokenMatcher> Punctuation = new List<TokenMatcher>();
		public readonly List<TokenMatcher> Other = new List<TokenMatcher>();
		public readonly TokenMatcherContext Context = new TokenMatcherContext();
		/// <summary>
		/// Null until a matcher of that type is added; a later one replaces it.
		/// </summary>
		public TokenMatcherWhiteSpaceWithLineCounter WhiteSpaceSpecialMatcher;

		public TokenMatchers([AllowNull] IEnumerable<TokenMatcher> matchers)
		{
			if (matchers != null)
			{
				foreach (var item in matchers)
				{
					Add(item);
				}
			}
		}

		public static TokenMatcherStartsWithFilter GetTokenMatcherStartsWithFilter(char startsWith)
		{
			// The tests run in the same order as in GetMatchers, so a character maps to the bucket
			// that method returns. '$' is not punctuation to Char.IsPunctuation, so it falls to
			// Other.
			if (Char.IsLetter(startsWith)) { return TokenMatcherStartsWithFilter.Letter; }
			if (Char.IsWhiteSpace(startsWith)) { return TokenMatcherStartsWithFilter.WhiteSpace; }
			if (Char.IsDigit(startsWith)) { return TokenMatcherStartsWithFilter.Digit; }
			if (Char.IsPunctuation(startsWith)) { return TokenMatcherStartsWithFilter.Punctuation; }
			return TokenMatcherStartsWithFilter.Other;
		}

		public List<TokenMatcher> GetMatchers(char startsWith)
		{
			if (Char.IsLetter(startsWith)) { return this.Letter; }
			if (Char.IsWhiteSpace(startsWith)) { return this.WhiteSpace; }
			if (Char.IsDigit(startsWith)) { return this.Digit; }
			if (Char.IsPunctuation(startsWith)) { return this.Punctuation; }
			return this.Other;
		}

		public void Add(TokenMatcher matcher)
		{
			if (matcher != null && !this.AllLookup.Contains(matcher))
			{
				matcher.Context = this.Context;
				if (matcher is TokenMatcherWhiteSpaceWithLineCounter special)
				{
					WhiteSpaceSpecialMatcher = special;
				}
				this.AllLookup.Add(matcher);
				this.All.Add(matcher);
				var filter = matcher.StartsWithFilter;
				// An empty filter is widened to All before the flag tests.
				if (filter == TokenMatcherStartsWithFilter.None) { filter = TokenMatcherStartsWithFilter.All; }
				if ((filter & TokenMatcherStartsWithFilter.Digit) != 0) { this.Digit.Add(matcher); }
				if ((filter & TokenMatcherStartsWithFilter.Letter) != 0) { this.Letter.Add(matcher); }
				if ((filter & TokenMatcherStartsWithFilter.WhiteSpace) != 0) { this.WhiteSpace.Add(matcher); }
				if ((filter & TokenMatcherStartsWithFilter.Punctuation) != 0) { this.Punctuation.Add(matcher); }
				if ((filter & TokenMatcherStartsWithFilter.Other) != 0) { this.Other.Add(matcher); }
			}
		}
	}
}
