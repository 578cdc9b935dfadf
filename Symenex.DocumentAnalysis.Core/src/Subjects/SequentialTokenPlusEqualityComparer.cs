using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
  /// <summary>
  /// Provides support for comparing the text of <see cref="ISequentialTokenPlus"/> instances.
  /// </summary>
  internal class SequentialTokenPlusEqualityComparer : ITokenEqualityComparer<ISequentialTokenPlus>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SequentialTokenPlusEqualityComparer"/> class.
    /// </summary>
    /// <param name="normalizedTextComparison">
    /// A value indicating whether text comparison should be attempted on normalized text
    /// (i.e. punctuation and common encapsulation pairs treated as equal).
    /// </param>
    /// <param name="singularizedTextComparison">
    /// A value indicating whether text comparison should be attempted on singularized text
    /// (i.e. plural and possessive forms treated as equal).
    /// </param>
    internal SequentialTokenPlusEqualityComparer(bool normalizedTextComparison = true, bool singularizedTextComparison = true)
    {
      // Exact text comparison always runs first; the looser normalized and singularized checks are
      // appended after it and are tried in list order.
      _tokenTextEqualsFuncs = new List<TokenTextComparerFunc> { TokenTextEqual };

      if (normalizedTextComparison)
      {
        _tokenTextEqualsFuncs.Add(TokenTextNormalizedEqual);
      }

      if (singularizedTextComparison)
      {
        _tokenTextEqualsFuncs.Add(TokenTextSingularizedEqual);
      }
    }

    /// <summary>
    /// This delegate represents a method that compares two token objects' text values based on the specified <see cref="StringComparison" />.
    /// </summary>
    /// <param name="tok1">A token.</param>
    /// <param name="tok2">A token.</param>
    /// <param name="stringComparison">Specifies the culture, case, and sort rules used in the comparison.</param>
    /// <returns><c>true</c> if the values are equal; otherwise, <c>false</c>.</returns>
    internal delegate bool TokenTextComparerFunc(ISequentialTokenPlus tok1, ISequentialTokenPlus tok2, StringComparison stringComparison);

    /// <summary>
    /// Gets or sets a value indicating the rule type used in the comparison.
    /// </summary>
    public StringComparison StringComparison { get; set; } = StringComparison.OrdinalIgnoreCase;

    /// <summary>
    /// Gets a value indicating whether the comparison is setup to be case sensitive.
    /// </summary>
    public bool IsCaseSensitive
    {
      // Only the three IgnoreCase values count as case insensitive; any other StringComparison
      // value is treated as case sensitive.
      get { return IsCaseSensitiveComparison(StringComparison); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether comparison errors should be checked for and flagged when detected.
    /// </summary>
    public InconsistencyKind InconsistencyCheck { get; set; }

    /// <summary>
    /// Gets a value indicating whether any comparison errors were found and match of the appropriate kind.
    /// </summary>
    public InconsistencyKind InconsistencyCheckResult { get; private set; }

    /// <summary>
    /// Gets the <see cref="StringComparer"/> that matches the <see cref="StringComparison"/>.
    /// </summary>
    private StringComparer StringComparer
    {
      get
      {
        switch (StringComparison)
        {
          case StringComparison.OrdinalIgnoreCase:
            return StringComparer.OrdinalIgnoreCase;
          case StringComparison.InvariantCultureIgnoreCase:
            return StringComparer.InvariantCultureIgnoreCase;
          case StringComparison.CurrentCultureIgnoreCase:
            return StringComparer.CurrentCultureIgnoreCase;
          case StringComparison.Ordinal:
            return StringComparer.Ordinal;
          case StringComparison.InvariantCulture:
            return StringComparer.InvariantCulture;
          case StringComparison.CurrentCulture:
            return StringComparer.CurrentCulture;
        }

        // Reached only for a StringComparison value outside the six handled above; hashing then
        // falls back to ordinal, case-insensitive rules.
        return StringComparer.OrdinalIgnoreCase;
      }
    }

    /// <summary>
    /// Determines whether the specified sequential tokens are equal.
    /// </summary>
    /// <param name="token1">The first object of type <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <param name="token2">The second object of type <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <returns>
    ///   <c>true</c> if the specified sequential tokens are equal; otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>Note that symbol values must match exactly, whereas text comparison can be more flexible in what is considered equal.</remarks>
    public bool Equals(ISequentialTokenPlus token1, ISequentialTokenPlus token2)
    {
      if ((token1 == null) && (token2 == null))
      {
        return true;
      }

      if ((token1 == null) || (token2 == null))
      {
        return false;
      }

      // Each comparer function is tried in turn, and the first one that finds the text equal with
      // matching symbols wins.
      foreach (TokenTextComparerFunc tokenTextEqualsFunc in _tokenTextEqualsFuncs)
      {
        if (tokenTextEqualsFunc(token1, token2, StringComparison))
        {
          // This detects if case differences were only detected when not ignoring case.
          // Only do this if we have not determined all inconsistencies have been found or notice has not been already been established for this comparison session.
          if (!IsCaseSensitive && InconsistencyCheck.HasFlag(InconsistencyKind.Capitalization) && !InconsistencyCheckResult.HasFlag(InconsistencyKind.Capitalization))
          {
            // The pair was equal ignoring case, so a failure under ordinal comparison means they
            // differ only in case; this is flagged once per session and is not treated as a
            // mismatch.
            if (!tokenTextEqualsFunc(token1, token2, StringComparison.Ordinal))
            {
              InconsistencyCheckResult |= InconsistencyKind.Capitalization;
            }
          }

          // both tokens here are equal lexically, but do they have the same symbol?
          // for example, this can be used to identify comparison failures of two identical periods with different fonts or symbol code.
          if (!TokenSymbolEquals(token1.Symbol, token2.Symbol))
          {
            // Text matched but the symbol or font differs, so the next, looser function is tried;
            // it compares text too and so fails on the symbol check again unless the hyphen rule
            // below applies.
            continue;
          }

          return true;
        }

        // this detects two tokens are equal when one is a non-breaking hyphen and the other is a regular hyphen.
        if ((token1.HasCategory("NonBreakingHyphen") && token2.IsTextEqual("-")) || 
            (token2.HasCategory("NonBreakingHyphen") && token1.IsTextEqual("-")))
        {
          // A non-breaking hyphen against a plain "-" counts as equal whatever the symbols; this
          // check sits inside the loop, so it is reached after the first function fails or its
          // symbols differ.
          return true;
        }
      }

      // Both tokens are non-null here and no function matched, so the tokens are unequal.
      return false;
    }

    /// <summary>
    /// Resets the <see cref="InconsistencyCheckResult"/> property to <see cref="InconsistencyKind.None"/>. <para/>
    /// This operation should be performed before running related comparisons and then the <see cref="InconsistencyCheckResult"/> property subsequently queried for inconsistency results.
    /// </summary>
    public void ResetInconsistencyCheckResult()
    {
      // Must be called before a comparison session; results are OR-ed in and never cleared
      // otherwise, so old flags would carry over.
      InconsistencyCheckResult = InconsistencyKind.None;
    }

    /// <summary>
    /// Gets the hash code for comparing tokens (basically use the derived text).
    /// </summary>
    /// <param name="token">The token.</param>
    /// <returns>
    ///   <see cref="int" />.
    /// </returns>
    public int GetHashCode(ISequentialTokenPlus token)
    {
      // Hashes the normalized text, so "[" and "(" or "Act" and "Acts" share a hash; the
      // singularized form is not used, so tokens equal only through that check may hash
      // differently.
      return StringComparer.GetHashCode(GetNormalizedTokenText(token));
    }

    /// <summary>
    /// Attempts to identify a known collection of sequential tokens from the specified starting position in a document.
    /// </summary>
    /// <param name="abbreviationTokens">
    /// A collection of abbreviation tokens to match against the document.
    /// </param>
    /// <param name="startingDocumentToken">
    /// The starting token to begin search for the abbreviation match.
    /// </param>
    /// <param name="equalityComparer">
    /// The <see cref="SequentialTokenPlusEqualityComparer"/> used to determine token equality.
    /// </param>
    /// <param name="skipTokenTextForNormalizationPredicate">
    /// Optional <see cref="Predicate{T}"/> to determine whether to skip over tokens during
    /// the comparing process.
    /// </param>
    /// <param name="endingDocumentToken">
    /// The ending token of the matched sequence of tokens, or <c>null</c> if no matching collection was found.
    /// </param>
    /// <param name="inconsistency">The <see cref="InconsistencyKind"/> or <see cref="InconsistencyKind.None"/>.</param>
    /// <param name="onStartMatch">An optional action to invoke on starting a match.</param>
    /// <param name="onEndMatch">An optional action to invoke on ending a match.</param>
    /// <param name="maxConcatenationCount">The maximum number of times that sub/sup tokens can be concatenated for comparison.</param>
    /// <param name="ignoreHyphenationTokens">Value indicating whether hyphenation tokens should be ignored for this match or not.</param>
    /// <returns><c>true</c> if the leading tokens of the document match the abbreviation tokens collection; otherwise, <c>false</c>.</returns>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    internal static bool TokenListMatchesFromStartingToken(List<IToken> abbreviationTokens, ISequentialToken startingDocumentToken, ITokenEqualityComparer<ISequentialTokenPlus> equalityComparer, Predicate<IToken> skipTokenTextForNormalizationPredicate, out ISequentialToken endingDocumentToken, out InconsistencyKind inconsistency, Action<List<IToken>, int> onStartMatch = null, Action onEndMatch = null, int maxConcatenationCount = 2, bool ignoreHyphenationTokens = false)
    {
      // The out parameter is set before any exit path, so callers always see None on an early
      // false return.
      inconsistency = InconsistencyKind.None;
      if ((abbreviationTokens != null) && (abbreviationTokens.Count > 0))
      {
        if (startingDocumentToken != null)
        {
          ISequentialToken lastMatchedToken = null;
          var currentDocumentToken = startingDocumentToken;

          // the normal processing is to exit at the end of the iteration, this allows early exit if need.
          bool breakMatches = false;

          // Start the per token match operations with the fault assumption that all inconsistency errors can be found.
          equalityComparer.ResetInconsistencyCheckResult();
          // All inconsistency kinds are enabled at the start; each kind found is later XOR-ed out
          // so it is not checked again in this match.
          equalityComparer.InconsistencyCheck = InconsistencyKind.All;

          // Safe to index because Count > 0 was checked above; this may later hold a concatenated
          // token rather than a list entry.
          IToken abbreviationToken = abbreviationTokens[0];

          var abbreviationTokenIndex = 0;
          var concatenatePreviousToken = false;
          var concatenationCount = 0;

          while (abbreviationTokenIndex < abbreviationTokens.Count)
          {
            // skip token text that is just whitespace; if this is the case then we need to advance the
            // token in both collections, but only do this for the abbreviation collection if we're
            // already matching (we don't need to compare the whitespace otherwise).
            if (!string.IsNullOrWhiteSpace(abbreviationToken?.Text))
            {
              // START TOKEN DEFINITION MATCH OPERATION
              // setup a field state for matching if required.
              onStartMatch?.Invoke(abbreviationTokens, abbreviationTokenIndex);

              // per token match, same length/size of tokens.
              if (equalityComparer.Equals(abbreviationToken as ISequentialTokenPlus, currentDocumentToken as ISequentialTokenPlus))
              {
                // token matched, keep track of the ending token encountered
                lastMatchedToken = currentDocumentToken;

                // advance the token in document tokens
                currentDocumentToken = currentDocumentToken.Next;

                // keep track of any errors reported.
                inconsistency |= equalityComparer.InconsistencyCheckResult;

                // concatenate inconsistency results created by the concatenated token (expected to be a font location error)
                if (concatenatePreviousToken)
                {
                  // check to see what font location error occured if any; note these flags are set only when
                  // font locations need to be reconciled or one token has no font location and is missing a space.
                  if (abbreviationTokens[abbreviationTokenIndex] is ISequentialTokenPlus abbreviation)
                  {
                    // if it's subscript then add directly
                    if (abbreviation.FontEffect.HasFlag(EFontEffect.Subscript))
                    {
                      if (equalityComparer.InconsistencyCheck.HasFlag(InconsistencyKind.MissingSubscript))
                      {
                        inconsistency |= InconsistencyKind.MissingSubscript;
                      }
                    }
                    // if it's superscript then add directly
                    else if (abbreviation.FontEffect.HasFlag(EFontEffect.Superscript))
                    {
                      if (equalityComparer.InconsistencyCheck.HasFlag(InconsistencyKind.MissingSuperscript))
                      {
                        inconsistency |= InconsistencyKind.MissingSuperscript;
                      }
                    }
                    // otherwise the error must be missing a space
                    else if (equalityComparer.InconsistencyCheck.HasFlag(InconsistencyKind.MissingSpace))
                    {
                      inconsistency |= InconsistencyKind.MissingSpace;
                    }
                  }
                }

                // reset inconsistency flags that were found through iteration of matches.
                // this is important because if aspects the match has been determined to be missing, we don't want
                // to continue to try to match the comparer on every token if we can help it.
                equalityComparer.InconsistencyCheck ^= equalityComparer.InconsistencyCheckResult;

                // concatenation is only done once on the first token match first
                // normally, tokens are one above one and other until/unless the token doesn't match in which
                // case concatenation is tried; if it symbols tokens can't be concatenated correctly, and the
                // match fails and exit.
                // but when a token does match and we're trying to concatenate, we need to set the concatenation
                // flags to false so concatenation is proper and only tried once.
                if (concatenatePreviousToken)
                {
                  concatenatePreviousToken = false;
                  concatenationCount = 0;
                }
              }
              // no token match, but we may be able to continue if the token text indicates this should be skipped
              else if ((skipTokenTextForNormalizationPredicate == null) || !skipTokenTextForNormalizationPredicate(abbreviationToken))
              {
                // if token is a hyphenation token, then we assume the hyphehation tokens to be treated as a null symbol,
                // decrement the abbreviation token count by 1 so that we can continue the match on the next comparison of tokens.
                if (ignoreHyphenationTokens && (currentDocumentToken != null) && (currentDocumentToken.Text != null) && currentDocumentToken.Text.IsHyphen())
                {
                  // A document hyphen is ignored: the index is stepped back so the increment below
                  // leaves the same abbreviation token to compare against the next document token.
                  abbreviationTokenIndex -= 1;
                  currentDocumentToken = currentDocumentToken.Next;
                }
                // if token is a hyphenation token then we assume the hyphenation tokens to be treated as null symbols, proceed to the next token.
                else if ((ignoreHyphenationTokens && (abbreviationToken != null) && (abbreviationToken.Text != null)) && abbreviationToken.Text.IsHyphen())
                {
                  // skip this token
                }
                else
                {
                  // Concatenation needs a following abbreviation token, and at most
                  // maxConcatenationCount joins (2 by default) are tried before the match is
                  // abandoned.
                  if ((concatenationCount < maxConcatenationCount) && (abbreviationTokenIndex + 1 < abbreviationTokens.Count))
                  {
                    // concatenate the tokens and try the match again.
                    concatenatePreviousToken = true;
                  }
                  else
                  {
                    // this was a token match failure, set flag and don't bother evaluating anymore tokens for this match.
                    breakMatches = true;
                  }
                }
              }

              // END TOKEN DEFINITION MATCH OPERATION
              onEndMatch?.Invoke();

              // Only a real mismatch stops the loop; a skipped or ignored token lets matching go
              // on.
              if (breakMatches)
              {
                // if we need to break matching for this subject match, then exit the loop and return as needed.
                break;
              }
            }

            // Whitespace-only abbreviation tokens come straight here, so they are skipped without
            // moving the document token.
            abbreviationTokenIndex++;

            // if a match failed, and we're going to concatenate tokens for this failure then don't advance the tokens,
            // otherwise we do advance the tokens at this point.
            if (concatenatePreviousToken)
            {
              // concatenate the current token with the next token
              abbreviationToken = SubjectHelpers.CreateNewConcatenated(abbreviationToken as ISequentialToken, abbreviationTokens[abbreviationTokenIndex] as ISequentialToken);
              // The concatenation count resets only after a successful match, so repeated failures
              // build longer joined tokens up to the limit.
              concatenationCount += 1;
            }
            else
            {
              // After the final token the index equals Count; the bound check avoids indexing past
              // the end, and the loop condition then ends the loop.
              if (abbreviationTokenIndex < abbreviationTokens.Count)
              {
                abbreviationToken = abbreviationTokens[abbreviationTokenIndex];
              }
            }
          }

          // only return if ending token is found; the last ending token will not be set if match is aborted.
          if (!breakMatches && lastMatchedToken != null)
          {
            // Requires at least one real match; a list of only whitespace or skipped tokens never
            // sets lastMatchedToken and returns false.
            endingDocumentToken = lastMatchedToken;
            return true;
          }
        }
      }
      // if no tokens are there to match, that's considered a match.
      else if (startingDocumentToken == null)
      {
        // An empty or null abbreviation list matches only when there is also no starting document
        // token.
        endingDocumentToken = null;
        return true;
      }

      endingDocumentToken = null;
      return false;
    }

    /// <summary>
    /// Gets the normalized text value based on the token type.
    /// </summary>
    /// <param name="token">The token.</param>
    /// <returns><see cref="string" />.</returns>
    /// <remarks>
    /// This returns a representative "equal" <see cref="string"/> value from a token based on typical
    /// text eqivalence use cases. For example, brackets ('[') and parentheses ('(') are considered equal,
    /// the same holds true for their counter-parts (']') and (')'), and commas (',') and semicolons (';')
    /// are considered equal. Plural and possessive endings are removed.
    /// </remarks>
    private static string GetNormalizedTokenText(ISequentialTokenPlus token)
    {
      string normalizedText = null;
      if (token != null)
      {
        normalizedText = token.Text;

        if (!string.IsNullOrWhiteSpace(token.Text))
        {
          // handle token punctuation comparison as appropriate.
          if (token.Text.IsPunctuation())
          {
            if (token.Text == "[")
            {
              // Opening bracket styles map to "(", closing ones to ")", and "," to ";", so these
              // pairs hash and compare as equal.
              normalizedText = "(";
            }
            else if (token.Text == "]")
            {
              normalizedText = ")";
            }
            else if (token.Text == ",")
            {
              normalizedText = ";";
            }
          }
          // otherwise handle plural or possessive endings
          else if (token.Text.EndsWith("s"))
          {
            // if we have the ending characters of 's followed by an '
            if ((token.Text.Length > 2) && token.Text[token.Text.Length - 2].IsApostrophe())
            {
              // returns a substring without the ending two characters.
              normalizedText = token.Text.ReplaceEnding(2, null);
            }
            // otherwise just the ending character of s
            else if (token.Text.Length > 1)
            {
              // returns a substring without the ending character.
              normalizedText = token.Text.ReplaceEnding(1, null);
            }
          }
          // if the token ends with ' s ' then we assume a phenomenon that originated from an OCR quirk in which
          // the 's characters are blended (apostrophe on top of the s). The normalized text byproduct of this
          // trans/concatenation process should be the same as if the OCR quirk didn't happen.
          else if (token.Text.EndsWith().IsApostrophe() && (token.Text.Length > 2) && (token.Text[token.Text.Length - 2] == 's'))
          {
            // Handles the blended "s'" OCR form, for example "courts'" becomes "court", the same
            // as "court's".
            normalizedText = token.Text.ReplaceEnding(2, null);
          }
        }
      }

      return normalizedText;
    }

    /// <summary>
    /// Determines whether two token symbols are equal.
    /// </summary>
    /// <param name="symbol1">The symbol.</param>
    /// <param name="symbol2">The symbol.</param>
    /// <returns><c>true</c> if the symbols are equal; otherwise <c>false</c>.</returns>
    private bool TokenSymbolEquals(Symbol symbol1, Symbol symbol2)
    {
      // Symbols match only when hex value and font are both identical by ordinal comparison; one
      // null and one non-null never match, and both null always match.
      if ((symbol1 != null) && (symbol2 != null))
      {
        return string.Equals(symbol1.HexValue, symbol2.HexValue, StringComparison.Ordinal) &&
               string.Equals(symbol1.Font, symbol2.Font, StringComparison.Ordinal);
      }

      if ((symbol1 != null) || (symbol2 != null))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns a value indicating whether two <see cref="ISequentialTokenPlus"/> instances are equal lexically during a text comparison.
    /// </summary>
    /// <param name="token1">The first <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <param name="token2">The second <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <param name="stringComparison">One of the enumeration values that determines how this and
    /// <paramref name="token2"/> are compared.</param>
    /// <returns><c>true</c> if <see cref="ISequentialTokenPlus.Text"/> values equal; otherwise <c>false</c>.</returns>
    private static bool TokenTextEqual(ISequentialTokenPlus token1, ISequentialTokenPlus token2, StringComparison stringComparison)
    {
      return string.Equals(token1.Text, token2.Text, stringComparison);
    }

    /// <summary>
    /// Returns a value indicating whether two <see cref="ISequentialTokenPlus"/> instances are equal lexically during a text comparison,
    /// where normalized token text (i.e. punctuation, parenthesis, etc...) are considered to be equal.
    /// </summary>
    /// <param name="token1">The first <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <param name="token2">The second <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <param name="stringComparison">One of the enumeration values that determines how this and
    /// <paramref name="token2"/> are compared.</param>
    /// <returns><c>true</c> if <see cref="ISequentialTokenPlus.Text"/> values equal; otherwise <c>false</c>.</returns>
    private static bool TokenTextNormalizedEqual(ISequentialTokenPlus token1, ISequentialTokenPlus token2, StringComparison stringComparison)
    {
      return string.Equals(GetNormalizedTokenText(token1), GetNormalizedTokenText(token2), stringComparison);
    }

    /// <summary>
    /// Bitwise flags comparisons for <see cref="StringComparison"/> that are deemed to be case sensitive.
    /// Preferred comparisons would be ordinal, invariant culture or current culture.
    /// </summary>
    /// <param name="comparison">The comparison to check.</param>
    /// <returns><c>true</c> if case sensitive; otherwise <c>false</c>.</returns>
    private static bool IsCaseSensitiveComparison(StringComparison comparison)
    {
      // if we use an "ignore" qualifier then we ignore case when comparing
      return ((comparison != StringComparison.OrdinalIgnoreCase) &&
              (comparison != StringComparison.InvariantCultureIgnoreCase) &&
              (comparison != StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Returns a value indicating whether two <see cref="ISequentialTokenPlus"/> instances are equal lexically during a text comparison,
    /// where the strings are compared based on their singular forms for subjects.
    /// </summary>
    /// <param name="token1">The first <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <param name="token2">The second <see cref="ISequentialTokenPlus"/> to compare.</param>
    /// <param name="stringComparison">One of the enumeration values that determines how this and
    /// <paramref name="token2"/> are compared.</param>
    /// <returns><c>true</c> if <see cref="ISequentialTokenPlus.Text"/> values equal; otherwise <c>false</c>.</returns>
    private static bool TokenTextSingularizedEqual(ISequentialTokenPlus token1, ISequentialTokenPlus token2, StringComparison stringComparison)
    {
      // Unlike the normalized check, this compares the raw Text without null checks; the caller
      // has already checked the tokens for null.
      return string.Equals(NaturalWordHelper.RemovePluralAndPossessive(token1.Text), NaturalWordHelper.RemovePluralAndPossessive(token2.Text), stringComparison);
    }

    /// <summary>
    /// This list holds the underlying funcs that are used to compare texts between tokens,
    /// which will be performed in the order which they exist in the list.
    /// </summary>
    private readonly List<TokenTextComparerFunc> _tokenTextEqualsFuncs;
  }
}
