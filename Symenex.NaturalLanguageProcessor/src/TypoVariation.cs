/*
 * Holds the working state for one candidate typo text: the tokens where it occurs, rejected tokens
 * with reasons, tokens tied to each occurrence, and suggested and rejected replacement strings
 * with their sources. Replacement lists keep insertion order, while case-insensitive sets stop the
 * same text being added twice. ReplacementSources maps each replacement text, compared
 * case-insensitively, to records of the tokens that produced it. Initialize resets all of this and
 * derives ExamplePrimaryToken and Text from the first primary token. RejectPrimaryToken keeps the
 * example pointing at a remaining token.
 */
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
  public class TypoVariation
  {
    public readonly List<ISequentialToken> PrimaryTokens = new List<ISequentialToken>();
    public ISequentialToken ExamplePrimaryToken;
    /// <summary>
    /// Filled only when RejectPrimaryToken is called with storeRejections set; a second rejection
    /// of the same token overwrites the earlier reason.
    /// </summary>
    public readonly Dictionary<ISequentialToken, string> RejectedPrimaryTokens = new Dictionary<ISequentialToken, string>();
    /// <summary>
    /// Sets are created lazily through GetAssociatedTokens, keyed by primary token.
    /// </summary>
    public readonly Dictionary<ISequentialToken, HashSet<ISequentialToken>> AssociatedTokens = new Dictionary<ISequentialToken, HashSet<ISequentialToken>>();
    
    public string Text;
    public bool TextIsWrong;
    
    public readonly List<string> SuggestedReplacements = new List<string>();

    public readonly List<string> RejectedReplacements = new List<string>();

    /// <summary>
    /// Because the comparer ignores case, "Teh" and "teh" count as one suggestion.
    /// </summary>
    public HashSet<string> SuggestedReplacementsAlreadyAdded = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
    
    public HashSet<string> RejectedReplacementsAlreadyAdded = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
    
    public readonly Dictionary<string, List<TypoVariationReplacementSource>> ReplacementSources = new Dictionary<string, List<TypoVariationReplacementSource>>(System.StringComparer.OrdinalIgnoreCase);

    public string DiagnosticMessageWhenNotAValidResult;

    public TypoVariation()
    {
      this.Initialize();
    }

    public TypoVariation(IEnumerable<ISequentialToken> primaryTokens)
    {
      this.Initialize(primaryTokens);
    }

    public void Initialize(IEnumerable<ISequentialToken> primaryTokens = null)
    {
      this.PrimaryTokens.Clear();

      if (primaryTokens != null)
      {
        this.PrimaryTokens.AddRange(primaryTokens);
      }

      // Text is derived only here, so a later RejectPrimaryToken that changes the example token
      // leaves Text unchanged. With no primary tokens the example is null and Text is empty.
      this.ExamplePrimaryToken = (this.PrimaryTokens.Count > 0 ? this.PrimaryTokens[0] : null);

      this.Text = (this.ExamplePrimaryToken != null ? this.ExamplePrimaryToken.Text : string.Empty);

      this.RejectedPrimaryTokens.Clear();
      this.AssociatedTokens.Clear();
      this.SuggestedReplacements.Clear();
      this.RejectedReplacements.Clear();
      this.SuggestedReplacementsAlreadyAdded.Clear();
      this.RejectedReplacementsAlreadyAdded.Clear();
      this.ReplacementSources.Clear();
      this.DiagnosticMessageWhenNotAValidResult = string.Empty;
    }

    public void RejectPrimaryToken(ISequentialToken primaryToken, string reason, bool storeRejections)
    {
      // List.Remove drops only the first occurrence, so a token added twice stays listed once
      // more.
      this.PrimaryTokens.Remove(primaryToken);

      if (storeRejections)
      {
        this.RejectedPrimaryTokens[primaryToken] = reason;
      }

      if (this.ExamplePrimaryToken == primaryToken)
      {
        this.ExamplePrimaryToken = (this.PrimaryTokens.Count > 0 ? this.PrimaryTokens[0] : null);
      }
    }

    public void AssociateWithPrimaryToken(ISequentialToken primaryToken, ISequentialToken associatedToken)
    {
      if (associatedToken != null)
      {
        // A null primaryToken makes GetAssociatedTokens return null, so nothing is stored.
        HashSet<ISequentialToken> set = this.GetAssociatedTokens(primaryToken, true);

        if (set != null)
        {
          set.Add(associatedToken);
        }
      }
    }

    public void AssociateWithPrimaryToken(ISequentialToken primaryToken, IEnumerable<ISequentialToken> associatedTokens)
    {
      if (associatedTokens != null)
      {
        HashSet<ISequentialToken> set = this.GetAssociatedTokens(primaryToken, true);

        if (set != null)
        {
          set.UnionWith(associatedTokens);
        }
      }
    }

    public HashSet<ISequentialToken> GetAssociatedTokens(ISequentialToken primaryToken, bool createIfItDoesNotExist = false)
    {
      HashSet<ISequentialToken> set = null;

      if (primaryToken != null)
      {
        // An entry that exists but holds null is treated as missing and replaced when creation is
        // requested.
        if (!this.AssociatedTokens.TryGetValue(primaryToken, out set) || set == null)
        {
          if (createIfItDoesNotExist)
          {
            set = new HashSet<ISequentialToken>();
            this.AssociatedTokens[primaryToken] = set;
          }
        }
      }

      return set;
    }

    /// <summary>
    /// Tokens tied to several primary tokens appear once in the union.
    /// </summary>
    public HashSet<ISequentialToken> GetAllAssociatedTokens()
    {
      var result = new HashSet<ISequentialToken>();

      foreach (var set in this.AssociatedTokens.Values)
      {
        result.UnionWith(set);
      }

      return result;
    }

    /// <summary>
    /// The suggestion text is deduplicated, but a source record is added on every call, so one text
    /// can collect several sources. tokenSources must be non-null because it is copied into a new
    /// List.
    /// </summary>
    public void AddSuggestedReplacement(string text, IEnumerable<ISequentialToken> tokenSources, ISequentialToken primaryToken = null)
    {
      if (!string.IsNullOrEmpty(text))
      {
        this.AddSuggestedReplacement(text);

        var newSource = new TypoVariationReplacementSource()
        {
          Text = text,
          TextTokens = new List<ISequentialToken>(tokenSources), 
          Token = primaryToken ?? this.ExamplePrimaryToken
        };

        this.AddSuggestedReplacementSource(text, newSource);
      }
    }

    public void AddSuggestedReplacement(string text, bool allowDuplicates = false)
    {
      if (!string.IsNullOrEmpty(text))
      {
        // With allowDuplicates set, the text is appended again even if present; HashSet.Add then
        // just returns false.
        if (allowDuplicates || !this.SuggestedReplacementsAlreadyAdded.Contains(text))
        {
          this.SuggestedReplacementsAlreadyAdded.Add(text);
          this.SuggestedReplacements.Add(text);
        }
      }
    }

    public void AddRejectedReplacement(string text, bool allowDuplicates = false)
    {
      if (!string.IsNullOrEmpty(text))
      {
        if (allowDuplicates || !this.RejectedReplacementsAlreadyAdded.Contains(text))
        {
          this.RejectedReplacementsAlreadyAdded.Add(text);
          this.RejectedReplacements.Add(text);
        }
      }
    }

    public void RemoveSuggestedReplacement(string text)
    {
      if (!string.IsNullOrEmpty(text))
      {
        // Only one list occurrence is removed, so copies added with allowDuplicates remain in
        // SuggestedReplacements.
        if (this.SuggestedReplacementsAlreadyAdded.Contains(text))
        {
          this.SuggestedReplacementsAlreadyAdded.Remove(text);
          this.SuggestedReplacements.Remove(text);
        }
      }
    }
    
    public void AddSuggestedReplacementSource(string text, TypoVariationReplacementSource source)
    {
      if (source != null)
      {
        var list = this.GetReplacementSources(text);

        if (list == null)
        {
          list = new List<TypoVariationReplacementSource>();
          this.ReplacementSources.Add(text, list);
        }

        list.Add(source);
      }
    }

    public int RemoveReplacementSource(string text, TypoVariationReplacementSource source, bool removeListIfEmpty = true)
    {
      var list = this.GetReplacementSources(text);

      if (source != null && list != null)
      {
        // List.Remove returns true while a match is found, so the empty loop strips every
        // occurrence of source.
        do
        {
        } while (list.Remove(source));

        if (list.Count == 0 && removeListIfEmpty)
        {
          this.ReplacementSources.Remove(text);
        }
      }

      // Returns the count left for text. Example: [a, b, a] with source a leaves [b] and returns
      // 1. An emptied list returns 0 whether or not its entry was removed.
      if (list != null)
        return list.Count;

      return 0;
    }

    /// <summary>
    /// Null or empty text returns null without a lookup; other text is looked up
    /// case-insensitively.
    /// </summary>
    public List<TypoVariationReplacementSource> GetReplacementSources(string text)
    {
      List<TypoVariationReplacementSource> list = null;

      if (!string.IsNullOrEmpty(text))
      {
        this.ReplacementSources.TryGetValue(text, out list);
      }

      return list;
    }
  }

  /// <summary>
  /// One origin of a suggested replacement: the replacement text, the tokens it was built from, and
  /// the primary token it applies to, which defaults to ExamplePrimaryToken when added via
  /// AddSuggestedReplacement.
  /// </summary>
  public class TypoVariationReplacementSource
  {
    public string Text;

    public List<ISequentialToken> TextTokens;

    public ISequentialToken Token;
  }
}
