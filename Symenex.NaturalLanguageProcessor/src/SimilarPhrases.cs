/*
 * Groups tokenized phrases by a text key and finds, for rarely seen keys, other keys that differ
 * from them by a single edit. SimilarPhrases.Add merges phrases that share a key into one
 * SimilarPhrase. Find, meant to run after all additions, buckets the keys by length and compares
 * each rare key only with keys one shorter, of equal length or one longer, storing the hits in
 * that entry's Similar set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
  // A reason for having more than one phrase in the list is because some phrases may share the same key
  public class SimilarPhrase
  {
    public readonly string Key;
    public readonly List<List<IToken>> Phrases = new List<List<IToken>>();
    public HashSet<SimilarPhrase> Similar;

    /// <summary>
    /// Without an explicit key, the key is the tokens' combined text. With aggressiveMatch, one
    /// trailing period is cut, so "Done." and "Done" share the key "Done" and merge on Add.
    /// </summary>
    public SimilarPhrase(List<IToken> phrase, string key = null, bool aggressiveMatch = false)
    {
      if (phrase != null)
      {
        Phrases.Add(phrase);
        if (key == null)
          key = TokenHelper.GetCombinedText(phrase, " ", null, null, true, true, null, false);
      }
      Key = key ?? string.Empty;
      if (aggressiveMatch && Key.EndsWith('.'))
        Key = Key.SubstringSafe(0, Key.Length - 1);
    }
  }

  public class SimilarPhrases
  {
    public readonly Dictionary<string, SimilarPhrase> Phrases;
    public SimilarPhrases(IEqualityComparer<string> comparer = null) // NOT thread safe
    {
      Phrases = comparer != null ? new Dictionary<string, SimilarPhrase>(comparer) : new Dictionary<string, SimilarPhrase>();
    }

    /// <summary>
    /// If the key already exists, this phrase's token lists are appended to the existing entry and
    /// the new object is not stored. Keys compare using the comparer given to the constructor.
    /// </summary>
    public void Add(SimilarPhrase phrase)
    {
      if (phrase != null && phrase.Key != null)
      {
        SimilarPhrase value;
        if (Phrases.TryGetValue(phrase.Key, out value) && value != null)
          value.Phrases.AddRange(phrase.Phrases);
        else
          Phrases[phrase.Key] = phrase;
      }
    }

    public void Add(List<IToken> phraseTokens, bool aggressiveMatch = false)
    {
      if (phraseTokens != null && phraseTokens.Count > 0)
      {
        var similar = new SimilarPhrase(phraseTokens, aggressiveMatch: aggressiveMatch);
        Add(similar);
      }
    }

    // Intended for use after all the phrases have been inserted.
    public List<SimilarPhrase> Find(int thatAppearEqualToOrFewerThanThisManyTimes = 1, int whoseKeyLengthIsAtLeast = 1, bool ignoreCase = true, bool ignoreEndingPeriod = true)
    {
      // The size of Phrases counts how many times a key was added, so the first argument picks out
      // rare phrases. Only those get Similar filled, so the relation is one-sided. Entries with
      // any hits are returned. Similar is only ever added to, so a later Find keeps earlier hits.
      var similarityKeysByLength = new Dictionary<int, List<SimilarPhrase>>();
      foreach (var entry in Phrases.Values)
        if (entry != null && entry.Key != null)
        {
          List<SimilarPhrase> keys;
          if (!similarityKeysByLength.TryGetValue(entry.Key.Length, out keys) || keys == null)
          {
            keys = new List<SimilarPhrase>();
            similarityKeysByLength[entry.Key.Length] = keys;
          }
          keys.Add(entry);
        }
      var similarPhrases = new List<SimilarPhrase>();
      foreach (var entry in Phrases.Values)
        if (entry != null && entry.Key != null && entry.Phrases != null && entry.Phrases.Count <= thatAppearEqualToOrFewerThanThisManyTimes)
        {
          int length = entry.Key.Length;
          if (length >= whoseKeyLengthIsAtLeast)
          {
            // An edit changes length by at most one, so these three buckets hold every candidate.
            Process(similarityKeysByLength, length - 1, entry, ignoreCase, ignoreEndingPeriod);
            Process(similarityKeysByLength, length, entry, ignoreCase, ignoreEndingPeriod);
            Process(similarityKeysByLength, length + 1, entry, ignoreCase, ignoreEndingPeriod);
            if (entry.Similar != null)
              similarPhrases.Add(entry);
          }
        }
      return similarPhrases;
    }

    static void Process(Dictionary<int, List<SimilarPhrase>> phrasesByKeyLength, int length, SimilarPhrase phrase, bool ignoreCase, bool ignoreEndingPeriod)
    {
      List<SimilarPhrase> matchLengthKeys;
      if (phrasesByKeyLength != null && phrase != null && phrasesByKeyLength.TryGetValue(length, out matchLengthKeys) && matchLengthKeys != null)
      {
        string baseKey = phrase.Key;
        if (baseKey != null)
          foreach (var matchLengthKey in matchLengthKeys)
            if (matchLengthKey != null && phrase != matchLengthKey) // never compare a phrase with itself
            {
              string matchLengthPhrase = matchLengthKey.Key;
              if (matchLengthPhrase != null && NaturalWordHelper.ShouldTryTextDiffersByOne(baseKey, matchLengthPhrase, ignoreCase)
                && NaturalWordHelper.TextDiffersByOne(baseKey, matchLengthPhrase, ignoreCase))
              {
                // With ignoreEndingPeriod, keys of different lengths must agree on whether they
                // end with ".", so "Done" and "Done." are not paired. Keys of equal length skip
                // this test.
                if (!ignoreEndingPeriod || baseKey.Length == matchLengthPhrase.Length || baseKey.EndsWith('.') == matchLengthPhrase.EndsWith('.'))
                {
                  if (phrase.Similar == null)
                    phrase.Similar = new HashSet<SimilarPhrase>();
                  phrase.Similar.Add(matchLengthKey);
                }
              }
            }
      }
    }
  }
}
