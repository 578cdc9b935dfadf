using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using static Symenex.DocumentAnalysis.Core.Common.Shared;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
  /// <summary>
  /// A document subject.
  /// </summary>
  internal class Subject : ISubject, IEquatable<ISubject>
  {
    /// <summary>
    /// The default normalization predicate.
    /// </summary>
    private static readonly Predicate<IToken> SkipTokenTextForDefaultNormalization = token => (token != null) && token.Text.IsPunctuation();

    /// <summary>
    /// The predicate function which determines whether token text should be skipped over when
    /// normalizing subject comparison checks.
    /// </summary>
    private readonly Predicate<IToken> _skipTokenTextWhenNormalizing;

    /// <summary>
    /// The token equality comparer.
    /// </summary>
    private ITokenEqualityComparer<ISequentialTokenPlus> _comparer;

    /// <summary>
    /// Initializes a new instance of the <see cref="Subject"/> class.
    /// </summary>
    /// <param name="tokens">The subject token collection.</param>
    /// <param name="tokenEqualityComparer">
    /// An optional <see cref="ITokenEqualityComparer{T}"/> to compare token equality.
    /// </param>
    /// <param name="skipTokenTextWhenNormalizing">
    /// An optional predicate function to run on tokens when comparing subject equality; if the predicate
    /// is not supplied, the default will skip over any punctuation token.
    /// </param>
    public Subject(IEnumerable<IToken> tokens, ITokenEqualityComparer<ISequentialTokenPlus> tokenEqualityComparer = null, Predicate<IToken> skipTokenTextWhenNormalizing = null)
    {
      if (tokens == null)
      {
        throw new ArgumentNullException("tokens");
      }

      // Without a predicate given, punctuation tokens are ignored in both Equals and GetHashCode.
      _skipTokenTextWhenNormalizing = skipTokenTextWhenNormalizing ?? SkipTokenTextForDefaultNormalization;
      Comparer = tokenEqualityComparer;
      Tokens = tokens;
    }

    /// <summary>
    /// Gets the subject token collection.
    /// </summary>
    public IEnumerable<IToken> Tokens { get; }

    /// <summary>
    /// Gets the RTF formatted tokens that represents the found subject.
    /// </summary>
    public IEnumerable<IToken> FindFormat
    {
      get { return Tokens; }
    }

    /// <summary>
    /// Gets the first token of the subject.
    /// </summary>
    public IToken FirstToken
    {
      get { return Tokens?.FirstOrDefault(); }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is in table.
    /// </summary>
    public bool IsInTable
    {
      // Unlike the other members, this does not guard against an empty token collection before
      // calling InTable on the first token.
      get { return Table.InTable(FirstToken); }
    }

    /// <summary>
    /// Gets the lowest token id.
    /// </summary>
    public int LowestTokenId
    {
      get { return FirstToken?.Id ?? -1; }
    }

    /// <summary>
    /// Gets or sets the underlying equality comparer used for comparing the references found in documents so they can be updated if necessary, in-lieu of simple direct string comparisons.
    /// </summary>
    internal ITokenEqualityComparer<ISequentialTokenPlus> Comparer
    {
      // The default comparer is created on first use and reused, so inconsistency state builds up
      // across calls on the same subject.
      get { return _comparer ?? (_comparer = new SequentialTokenPlusEqualityComparer()); }
      private set { _comparer = value; }
    }

    /// <summary>
    /// Determines a hash code for the subject.
    /// </summary>
    /// <returns>
    /// A 32-bit signed hash code calculated from key values (as is what <see cref="GetHashCode"/>
    /// should be per the C# language API).
    /// </returns>
    public override int GetHashCode()
    {
      // Skipped tokens are left out of the hash, the same as in Equals, so subjects that differ
      // only in punctuation give the same hash.
      var hash = 17; // initialize hash value to random value
      if (Tokens != null)
      {
        // multiply by another random value then add the hash code of each token.
        if (_skipTokenTextWhenNormalizing != null)
        {
          foreach (IToken t in Tokens)
          {
            if (_skipTokenTextWhenNormalizing(t))
            {
              continue;
            }

            // The multiplication can overflow, which is fine because the hash only needs to be
            // repeatable.
            hash = (hash * 486187739) + Comparer.GetHashCode(t as ISequentialTokenPlus);
          }
        }
        else
        {
          foreach (IToken t in Tokens)
          {
            hash = (hash * 486187739) + Comparer.GetHashCode(t as ISequentialTokenPlus);
          }
        }
      }

      return hash;
    }

    /// <summary>
    /// Other subject comparison.
    /// </summary>
    /// <param name="other">The other subject to compare.</param>
    /// <returns>
    /// Whether the subject equals <paramref name="other"/>.
    /// </returns>
    public bool Equals(ISubject other)
    {
      if (other != null && other.Tokens == null && Tokens == null)
      {
        return true;
      }

      if (other != null && other.Tokens != null && Tokens != null)
      {
        // directly navigate the enumerators as we need to support equality check when tokens
        // should be skipped when normalizing the text (default is punctuation).
        using (IEnumerator<IToken> tok1Enumerator = Tokens.GetEnumerator())
        {
          using (IEnumerator<IToken> tok2Enumerator = other.Tokens.GetEnumerator())
          {
            bool moveNextTok1 = tok1Enumerator.MoveNext();
            bool moveNextTok2 = tok2Enumerator.MoveNext();

            if (!moveNextTok1 && !moveNextTok2)
            {
              return true;
            }

            if (moveNextTok1 && moveNextTok2)
            {
              bool result = false;
              while (true)
              {
                // skip tokens in this collection to the next token.
                if (_skipTokenTextWhenNormalizing(tok1Enumerator.Current))
                {
                  // continue checking from the next token if we can advance
                  if (tok1Enumerator.MoveNext())
                  {
                    continue;
                  }
                }

                // skip tokens in other collection to the next token.
                while (_skipTokenTextWhenNormalizing(tok2Enumerator.Current))
                {
                  if (!tok2Enumerator.MoveNext())
                  {
                    break;
                  }
                }

                IToken t1 = tok1Enumerator.Current;
                IToken t2 = tok2Enumerator.Current;

                // if we can't unbox, then it's not a match.
                result = Comparer.Equals(t1 as ISequentialTokenPlus, t2 as ISequentialTokenPlus);
                if (!result)
                {
                  // don't continue if tokens don't match
                  break;
                }

                // move until we're out of tokens
                moveNextTok1 = tok1Enumerator.MoveNext();
                moveNextTok2 = tok2Enumerator.MoveNext();
                if (!(moveNextTok1 && moveNextTok2))
                {
                  // don't continue if we run out of tokens in either collection; we've reached the end
                  break;
                }
              }

              // Trailing skip-tokens are passed over so that ending punctuation does not make
              // otherwise equal subjects unequal.
              while (moveNextTok1 && _skipTokenTextWhenNormalizing(tok1Enumerator.Current))
              {
                moveNextTok1 = tok1Enumerator.MoveNext();
              }

              while (moveNextTok2 && _skipTokenTextWhenNormalizing(tok2Enumerator.Current))
              {
                moveNextTok2 = tok2Enumerator.MoveNext();
              }

              // ensure both collections are exhausted, if not the result should be inequal
              // (remembering we've come all the way out of the loop effectively)
              if (result && !moveNextTok1 && !moveNextTok2)
              {
                return true;
              }
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Standard <see cref="object.Equals(object)"/> pattern-wrapper for type specific equality check.
    /// </summary>
    /// <param name="obj">Standard parameter.</param>
    /// <returns>
    /// Standard <see cref="object.Equals(object, object)"/> pattern-wrapper.
    /// </returns>
    public override bool Equals(object obj)
    {
      if (!(obj is ISubject))
      {
        return false;
      }

      return Equals((ISubject)obj);
    }

    /// <summary>
    /// Converts the value of the current object to its equivalent string representation.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
      // Throws if Tokens is null, but the constructor rejects a null collection, so this holds for
      // every instance.
      return Tokens.GetCombinedText(" ", null, null, true, true);
    }
  }
}
