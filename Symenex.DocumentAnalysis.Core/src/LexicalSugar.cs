using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core 
{
	/// <summary>
	/// Extension functions 
	/// </summary>
	public static class LexicalSugar
	{
		/// <summary>
		/// Both caches are shared static dictionaries with no locking, and entries are never
		/// evicted, so they grow with every distinct input.
		/// </summary>
		public static readonly Dictionary<string, string> BaseLexViewCache = new Dictionary<string, string>();
        public static readonly Dictionary<string, string> SingularOrPluralLexViewCache = new Dictionary<string, string>();

        public static string ToTypedLexView(this string lexView, LexViewType lexViewType = default(LexViewType))
		{
            var cache = GetCache(lexViewType);
			
            // The key is the raw input, so "Cats" and "cats" are cached as separate entries.
            if (cache.TryGetValue(lexView, out var typedLexView))
            {
                return typedLexView;
            }

		    var func = GetFunc(lexViewType);
			// Split() with no arguments splits on any whitespace, and runs of spaces yield empty
			// words that are passed to the function too.
			var lexViewArray = lexView.Split().Select(func).ToArray();
			// Joining with a leading space and trimming gives single-space output, e.g.
			// ["cat","dog"] becomes "cat dog"; a trailing empty word's separator is trimmed away
			// as well.
			var buffer = lexViewArray.Aggregate("", (text, token) => text + " " + token).Trim();
		    cache[lexView] = buffer;
			return buffer;
		}

	    private static Dictionary<string, string> GetCache(LexViewType lexViewType)
	    {
		    switch (lexViewType)
		    {
                case LexViewType.SingularOrPlural:
                    return SingularOrPluralLexViewCache;
		        // Any value other than SingularOrPlural, including the default, uses the base-form
		        // cache and function, so the two always stay paired.
		        default:
				    return BaseLexViewCache;
            }
	    }

	    private static Func<string, string> GetFunc(LexViewType lexViewType)
	    {
	        switch (lexViewType)
	        {
	            case LexViewType.SingularOrPlural:
	                return GetSingularOrPluralLexViewFunc();
	            default:
	                return GetBaseLexViewFunc();
	        }
        }

	    private static Func<string, string> GetSingularOrPluralLexViewFunc()
        {
            return (word) => StringPluralization.RemovePossessivesAndSingularPlural(word);
        }

	    private static Func<string, string> GetBaseLexViewFunc()
	    {
            // The candidates are sorted alphabetically first, and the stable length sort then
            // keeps that order among equal lengths, so the shortest form wins and alphabetical
            // order breaks ties deterministically.
            return (word) => new PluralPossessiveHelper(word, true, true, false, false).OrderBy(s => s).OrderBy(s => s.Length).First();
        }

	    /// <summary> 
		/// Returns if the <see cref="MicroEnginePhrase"/> contained in this 
		/// <see cref="MicroEnginePhrase"/>
		/// </summary>
		/// <param name="phrase"></param>
		/// <returns></returns>
		public static bool ContainsPhrase(this MicroEnginePhrase source, MicroEnginePhrase phrase)
		{
			// Every token of the given phrase must appear by Id in the source; order and count are
			// ignored, and an empty phrase returns true.
			foreach (var token in phrase.TokenIds)
			{
				var found = false;

				foreach (var sourceToken in source.TokenIds)
				{
					if (sourceToken.Id == token.Id)
					{
						found = true;
						break;
					}
				}
				if (found == false)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns if any part of the <see cref="MicroEnginePhrase"/> provided appears in this <see cref="MicroEnginePhrase"/>.
		/// </summary>
		/// <param name="phrase"></param>
		/// <returns></returns>
		public static bool CrossPhrase(this MicroEnginePhrase source, MicroEnginePhrase phrase)
		{
			// True as soon as one Id is shared; an empty phrase on either side returns false.
			foreach (var token in phrase.TokenIds)
			{
				foreach (var sourceToken in source.TokenIds)
				{
					if (sourceToken.Id == token.Id)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary> 
		/// Returns if the <see cref="ITokenResultPhrase"/> contained in this 
		/// <see cref="ITokenResultPhrase"/>
		/// </summary>
		/// <param name="phrase"></param>
		/// <returns></returns>
		public static bool ContainsPhrase(this ITokenResultPhrase source, ITokenResultPhrase phrase)
		{
			// Same rule as the MicroEnginePhrase overload, comparing token Ids rather than text.
			foreach (var token in phrase.Tokens)
			{
				var found = false;

				foreach (var sourceToken in source.Tokens)
				{
					if (sourceToken.Id == token.Id)
					{
						found = true;
						break;
					}
				}
				if (found == false)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns if any part of the <see cref="ITokenResultPhrase"/> provided appears in this <see cref="ITokenResultPhrase"/>.
		/// </summary>
		/// <param name="phrase"></param>
		/// <returns></returns>
		public static bool CrossPhrase(this ITokenResultPhrase source, ITokenResultPhrase phrase)
		{
			foreach (var token in phrase.Tokens)
			{
				foreach (var sourceToken in source.Tokens)
				{
					if (sourceToken.Id == token.Id)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Return if the provided <see cref="ITokenResultPhrase"/> crosses any one of the <see cref="ITokenResultPhrase"/> instances in the collection.
		/// </summary>
		/// <param name="checkedPhrase"></param>
		/// <param name="phrases"></param>
		/// <returns></returns>
		public static bool AnyCross(this ITokenResultPhrase checkedPhrase, List<ITokenResultPhrase> phrases)
		{
			// An empty list returns false.
			foreach (var phrase in phrases)
			{
				if (CrossPhrase(checkedPhrase, phrase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when all <see cref="ISequentialToken"/> instances 
		/// in the semantic unit contain the <see cref="IToken"/> category.
		/// </summary>
		/// <param name="unit"></param>
		/// <param name="category"></param>
		/// <returns></returns>
		public static bool HasCategory(this ISemanticUnit unit, string category)
		{
			// A unit with no tokens counts as having every category.
			var result = true;
			foreach (var token in unit.Tokens)
			{
				if (token.HasCategory(category) == false)
				{
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// A category set holding just this category name, as the trigger merges take it.
		/// </summary>
		public static HashSet<string> ToCategoryHashSet(this string category)
		{
			return new HashSet<string> { category };
		}

		/// <summary>
		/// Gets a collection containing the text values of each <see cref="TokenResult"/> instance in the collection.
		/// </summary>
		/// <param name="tokenResults"></param>
		/// <returns></returns>
		public static HashSet<string> AsTexts(this List<TokenResult> tokenResults)
		{
			var result = new HashSet<string>();

			if (tokenResults == null)
			{
				return result;
			}

			foreach (var tokenResult in tokenResults)
			{
				// Duplicate texts collapse into one entry, using the set's default case-sensitive
				// comparison.
				result.Add(tokenResult.Text);
			}

			return result;
		}

		/// <summary>
		/// Returns if the collection contains the sequence as whole words.
		/// </summary>
		/// <param name="texts"></param>
		/// <param name="tokens"></param>
		/// <returns></returns>
		internal static bool ContainsAsSeparateWords(this HashSet<string> texts, List<ISequentialToken> tokens)
		{
			if (tokens == null || tokens.Count == 0 || texts == null || texts.Count == 0)
			{
				return false;
			}

			// The tokens are joined with single spaces so the sequence can be searched as one
			// string.
			string candidateText = TokenHelper.GetCombinedText(tokens, " ", null, null, true, true, null, false);

			return texts.ContainsAsSeparateWords(candidateText);
		}

		/// <summary>
		/// Returns if the collection contains the candidate text as a whole word.
		/// </summary>
		/// <param name="texts"></param>
		/// <param name="candidateText"></param>
		/// <returns></returns>
		internal static bool ContainsAsSeparateWords(this HashSet<string> texts, string candidateText)
		{
			if (string.IsNullOrEmpty(candidateText) || texts == null || texts.Count == 0)
			{
				return false;
			}

			var contains = false;

			foreach (var text in texts)
			{
				// Only the first occurrence in each text is checked, so a text with a later
				// whole-word occurrence is skipped if its first occurrence sits inside a word.
				int index = text.IndexOf(candidateText, StringComparison.InvariantCultureIgnoreCase);
				if (index != -1)
				{
					// Only letters count as word characters: digits, punctuation or spaces at
					// either side still allow a match, e.g. "tax" is found in "tax-free" but not
					// in "syntax".
					if (index > 0 && Char.IsLetter(text[index - 1]))
					{
						continue;
					}
					if (index + candidateText.Length < text.Length && Char.IsLetter(text[index + candidateText.Length]))
					{
						continue;
					}
					contains = true;
					break;
				}
			}

			return contains;
		}
	}
}
