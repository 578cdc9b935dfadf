/*
 * Finds, for each given phrase, runs of tokens on a single line whose combined text is one
 * character longer, shorter or different. Setup indexes every token once by the first two
 * characters of its text, taking the second from whitespace or the next token when the text is one
 * character long. Find looks up candidate start tokens by the phrase's first two characters.
 * AddSimilar walks each candidate forward to the ends that give lengths one less, equal and one
 * more, and AddMatch compares those texts and keeps the best. Tokens already used in a match for
 * the current phrase are skipped as further starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Symenex.NaturalLanguageProcessor
{
  /// <summary>
  /// Based on NaturalWordHelper.TextDiffersByOneOrFewer, also see SimilarPhrases.cs for the routines that deal in those collections
  /// </summary>
  public class SimilarSequentialPhrase
  {
    public readonly List<IToken> Phrase;
    public readonly string AsText;
    /// <summary>
    /// Each entry is a run of tokens from a candidate start token through the chosen end token.
    /// </summary>
    public readonly List<List<IToken>> SimilarSequentialPhrases = new List<List<IToken>>();

    public SimilarSequentialPhrase(List<IToken> phrase, string asText)
    {
      Phrase = phrase ?? new List<IToken>();
      AsText = asText ?? string.Empty;
    }
  }

  public class SimilarSequentialPhrases
  {
    /// <summary>
    /// Keyed by character, upper-cased when ignoring case; a token is listed under its first
    /// character and, if different, its second.
    /// </summary>
    Dictionary<char, List<ISequentialToken>> _index;
    /// <summary>
    /// Tokens inside matches already added for the phrase in progress; cleared before each phrase.
    /// </summary>
    HashSet<IToken> _alreadyFound;
    readonly TokenLinkedList _tokens;
    int _totalTokens;
    readonly bool _ignoreCase;
    readonly bool _convertTabToSpace;
    /// <summary>
    /// A single buffer reused by both GetCombinedTextFast overloads, so each result is turned into
    /// a string before the next call.
    /// </summary>
    StringBuilder _builder;

    int _initialComparisons;
    int _stringComparisons;

    public SimilarSequentialPhrases(TokenLinkedList tokens, bool ignoreCase, bool convertTabToSpace)
    {
      _tokens = tokens;
      _ignoreCase = ignoreCase;
      _convertTabToSpace = convertTabToSpace;
    }

    /// <summary>
    /// Uses the tokens of each result's first text source as a phrase; returns null when results is
    /// null.
    /// </summary>
    public List<SimilarSequentialPhrase> Find(List<TokenResult> results)
    {
      if(results != null)
      {
        var phrases = new List<List<IToken>>();
        foreach(var result in results)
          if(result != null && result.TextSources != null && result.TextSources[0] != null)
            phrases.Add(result.TextSources[0].Tokens);
        return Find(phrases);
      }
      return null;
    }

    public List<SimilarSequentialPhrase> Find(List<List<IToken>> phrases)
    {
      var watch = new Stopwatch();
      watch.Start();
      var list = new List<SimilarSequentialPhrase>();
      if(phrases != null && phrases.Count > 0)
      {
        // The index is built on the first Find only, so tokens added to the list later are never
        // candidates.
        Setup();
        foreach(var phrase in phrases)
        {
          var result = new SimilarSequentialPhrase(phrase, GetCombinedTextFast(phrase));
          list.Add(result);

          if(phrase != null && phrase.Count > 0)
          {
            var token = phrase[0];
            // Use the first two characters. If there's no second character, we have to look forward into the next token
            char mainCharacter = token.Text[0];
            // Unlike Setup, this looks only inside the phrase. A one-character last token with no
            // whitespace after it gets '\0', which GetFromIndex never matches.
            char secondaryCharacter;
            if(token.Text.Length >= 2)
              secondaryCharacter = token.Text[1];
            else if(token.HasWhiteSpaceAfter)
              secondaryCharacter = token.HasTabAfter && !_convertTabToSpace ? '\t' : ' ';
            else if(phrase.Count < 2) // No other token in the phrase to look at
              secondaryCharacter = '\0';
            else // Look at the token after the first one
            {
              var next = phrase[1];
              if(next != null && next.Text.Length > 0)
                secondaryCharacter = next.Text[0];
              else
                secondaryCharacter = '\0';
            }

            // Shared by both lookups, so a candidate found under the first character is not
            // matched again under the second.
            _alreadyFound.Clear();

            AddSimilar(result, mainCharacter, _alreadyFound);
            if(mainCharacter != secondaryCharacter)
              AddSimilar(result, secondaryCharacter, _alreadyFound);
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Candidates come from the index bucket. A candidate that is the phrase's own first token, or
    /// whose own text equals the whole phrase text, is skipped.
    /// </summary>
    void AddSimilar(SimilarSequentialPhrase result, char character, HashSet<IToken> alreadyFound = null)
    {
      if(result != null && result.Phrase != null && result.Phrase.Count > 0 && _tokens != null)
      {
        var values = GetFromIndex(character);
        if(values != null)
        {
          IToken start = result.Phrase[0];
          // Target lengths are one less than, equal to and one more than the phrase text; for
          // example, "the cat" (7) gives 6, 7 and 8.
          int minimal = result.AsText.Length - 1;
          int same = result.AsText.Length;
          int maximum = result.AsText.Length + 1;
          if(start != null)
          {
            _initialComparisons += values.Count;
            foreach(var value in values)
            {
              if(value != null && value != start && value.Text != result.AsText)
              {
                int depth = value.Text.Length;
                ISequentialToken walker = value;
                ISequentialToken minimalTokenEnd = null;
                ISequentialToken sameEndLength = null;
                ISequentialToken maximumTokenEnd = null;
                // Depth counts the text plus one character for each whitespace gap, the same way
                // GetCombinedTextFast joins tokens, and stays on one line through NextSameLine.
                // Example: for the phrase "the cat" and candidate "the" followed by " cats", depth
                // is 3 and then 8, so only the one-longer end is set, to "cats".
                while(depth <= maximum && walker != null)
                {
                  if(depth == minimal)
                  {
                    if(minimalTokenEnd == null)
                      minimalTokenEnd = walker;
                  }
                  else if(depth == same)
                  {
                    if(sameEndLength == null)
                      sameEndLength = walker;
                  }
                  else if(depth == maximum)
                    if(maximumTokenEnd == null)
                      maximumTokenEnd = walker;
                  walker = _tokens.NextSameLine(walker);
                  if(walker == null)
                    break;
                  depth += walker.Text.Length;
                  if(walker.HasWhiteSpaceBefore)
                    depth++;
                }
                if(minimalTokenEnd != null || sameEndLength != null || maximumTokenEnd != null)
                  if(alreadyFound == null || alreadyFound.Contains(value) == false)
                    AddMatch(result, value, minimalTokenEnd, sameEndLength, maximumTokenEnd, alreadyFound);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// The same-length text is compared first, and an exact match (None) abandons the candidate
    /// because it is a repeat rather than a near miss. After that the order of preference is: the
    /// one-longer run; the same-length run, unless its single difference is at the last character;
    /// the one-shorter run; and finally that same-length run. A run whose comparison reports
    /// Multiple is never chosen.
    /// </summary>
    void AddMatch(SimilarSequentialPhrase result, ISequentialToken startToken, ISequentialToken minimumLengthEndToken, ISequentialToken sameLengthEndToken, ISequentialToken maximumLengthEndToken, HashSet<IToken> alreadyFound = null)
    {
      ISequentialToken best = null;
      NaturalWordHelper.TextDifference sameLengthDifference = NaturalWordHelper.TextDifference.None;
      int differenceIndex = 0;
      if(sameLengthEndToken != null)
      {
        _stringComparisons++;
        string growingPhraseText = GetCombinedTextFast(startToken, sameLengthEndToken);
        sameLengthDifference = NaturalWordHelper.TextDiffersByOneOrFewer(result.AsText, growingPhraseText, _ignoreCase, out differenceIndex);
        if(sameLengthDifference == NaturalWordHelper.TextDifference.None)
          return;
      }

      if(maximumLengthEndToken != null)
      {
        _stringComparisons++;
        string growingPhraseText = GetCombinedTextFast(startToken, maximumLengthEndToken);
        int maximumDifferenceIndex;
        if(NaturalWordHelper.TextDiffersByOneOrFewer(result.AsText, growingPhraseText, _ignoreCase, out maximumDifferenceIndex) != NaturalWordHelper.TextDifference.Multiple)
          best = maximumLengthEndToken;
      }

      if(best == null)
      {
        // A same-length run that differs only at the last character, such as "the cats" against
        // "the cat.", gives way to the shorter run, which may match without that character.
        if(sameLengthEndToken != null && sameLengthDifference != NaturalWordHelper.TextDifference.Multiple && differenceIndex != result.AsText.Length - 1)
          best = sameLengthEndToken;
        else
        {
          if(minimumLengthEndToken != null)
          {
            _stringComparisons++;
            string growingPhraseText = GetCombinedTextFast(startToken, minimumLengthEndToken);
            int minimumDifferenceIndex;
            if(NaturalWordHelper.TextDiffersByOneOrFewer(result.AsText, growingPhraseText, _ignoreCase, out minimumDifferenceIndex) != NaturalWordHelper.TextDifference.Multiple)
              best = minimumLengthEndToken;
          }
          if(best == null && sameLengthEndToken != null && sameLengthDifference != NaturalWordHelper.TextDifference.Multiple)
            best = sameLengthEndToken;
        }
      }

      if(best != null)
      {
        // Every token of the chosen run is added to alreadyFound, so no later start inside it is
        // used for this phrase.
        var similarSequentialPhrase = TokenLinkedList.ToITokenList(startToken, best);
        result.SimilarSequentialPhrases.Add(similarSequentialPhrase);
        if(alreadyFound != null)
          foreach(var entry in similarSequentialPhrase)
            alreadyFound.Add(entry);
      }
    }

    /// <summary>
    /// A one-token phrase returns its text directly. Otherwise tokens are joined with one separator
    /// wherever either side records whitespace. The separator is a tab when tabs are kept and the
    /// gap has a tab, and a space otherwise. Null entries are skipped.
    /// </summary>
    string GetCombinedTextFast(List<IToken> phrase)
    {
      if(phrase != null)
      {
        if(phrase.Count == 1)
        {
          if(phrase[0] != null)
            return phrase[0].Text;
        }
        else if(phrase.Count > 0)
        {
          _builder.Clear();
          bool started = false;
          bool carry = false;
          bool tab = false;
          foreach(var entry in phrase)
            if(entry != null)
            {
              if(started)
              {
                if(entry.HasWhiteSpaceBefore || carry)
                {
                  if(!_convertTabToSpace && (entry.HasTabBefore || (carry && tab)))
                    _builder.Append('\t');
                  else
                    _builder.Append(' ');
                  carry = false;
                }
              }
              else
                started = true;
              _builder.Append(entry.Text);
              if(entry.HasWhiteSpaceAfter)
              {
                carry = true;
                tab = entry.HasTabAfter;
              }
            }
          return _builder.ToString();
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Joins tokens the same way as the list overload, walking Next from start until it reaches
    /// end. If end is never reached, the walk runs to the end of the list.
    /// </summary>
    string GetCombinedTextFast(ISequentialToken start, ISequentialToken end)
    {
      if(start != null)
      {
        if(start == end)
          return start.Text;
        _builder.Clear();
        _builder.Append(start.Text);
        bool carry = false;
        bool tab = false;
        var walker = start;
        while(walker != end && walker != null)
        {
          if(walker.HasWhiteSpaceAfter)
          {
            carry = true;
            tab = walker.HasTabAfter;
          }
          walker = _tokens.Next(walker);
          if(walker != null)
          {
            if(walker.HasWhiteSpaceBefore || carry)
            {
              if(!_convertTabToSpace && (walker.HasTabBefore || (carry && tab)))
                _builder.Append('\t');
              else
                _builder.Append(' ');
              carry = false;
            }
            _builder.Append(walker.Text);
          }
        }
        return _builder.ToString();
      }
      return string.Empty;
    }

    /// <summary>
    /// Creates the buffer, the found-set and the index on first use; the index covers every token
    /// with non-empty text.
    /// </summary>
    void Setup()
    {
      if(_builder == null)
        _builder = new StringBuilder();
      if(_alreadyFound == null)
        _alreadyFound = new HashSet<IToken> ();
      if(_index == null)
      {
        _index = new Dictionary<char, List<ISequentialToken>> ();
        if(_tokens != null)
          foreach(var token in _tokens)
            if(token != null && token.Text.Length > 0)
            {
              _totalTokens++;
              char mainCharacter = token.Text[0];
              char secondaryCharacter;
              if(token.Text.Length >= 2)
                secondaryCharacter = token.Text[1];
              else if(token.HasWhiteSpaceAfter)
                secondaryCharacter = token.HasTabAfter && !_convertTabToSpace ? '\t' : ' ';
              else // Look at the next token that could be part of the phrase
              {
                var next = _tokens.Next(token);
                if(next != null && next.Text.Length > 0)
                  secondaryCharacter = next.Text[0];
                else
                  secondaryCharacter = '\0';
              }
              AddToIndex(mainCharacter, token);
              if(mainCharacter != secondaryCharacter)
                AddToIndex(secondaryCharacter, token);
            }
      }
    }

    /// <summary>
    /// '\0' means there is no second character and never matches anything.
    /// </summary>
    List<ISequentialToken> GetFromIndex(char character)
    {
      if(_index != null && character != '\0')
      {
        if(_ignoreCase)
          character = char.ToUpperInvariant(character);
        List<ISequentialToken> entry;
        if(_index.TryGetValue(character, out entry))
          return entry;
      }
      return null;
    }

    void AddToIndex(char character, ISequentialToken token)
    {
      if(_index != null && token != null && character != '\0')
      {
        if(_ignoreCase)
          character = char.ToUpperInvariant(character);
        List<ISequentialToken> entry;
        if(!_index.TryGetValue(character, out entry) || entry == null)
        {
          entry = new List<ISequentialToken>();
          _index[character] = entry;
        }
        entry.Add(token);
      }
    }
  }
}
