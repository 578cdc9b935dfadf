/*
 * Hands out one ReferenceNodePlus per story type, line number and sentence index, creating it on
 * first request and returning that same instance on every later request for the same position. The
 * cache is a three-level nested dictionary keyed in that order. GetReferenceNodePlus reads the
 * three keys from the token, creates any missing level, and stores a new node stamped with those
 * keys. Initiated stays false and the path fields stay null until callers fill them in.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
  public class ReferenceNodePlus
  {
    public bool Initiated { get; set; }

    public string ReferenceContainingPath { get; set; }

    public List<string> ReferenceContainingPathAsComponents { get; set; }    

    public int LineNumber { get; set; }

    public int SentenceIndex { get; set; }

    public EStoryType StoryType { get; set; }
  }

  public class ReferenceNodePlusCache
  {
    /// <summary>
    /// Story type is the outer dictionary key, then the line number, then the sentence within that line, which returns a reference node plus, which can then be initialized.
    /// </summary>
    private readonly Dictionary <EStoryType, Dictionary<int, Dictionary<int, ReferenceNodePlus>>> _referencesNodePlusCache = new Dictionary<EStoryType, Dictionary<int, Dictionary<int, ReferenceNodePlus>>>();
    
    /// <summary>
    /// Tokens in the same sentence of the same line and story type share one node, so changes a
    /// caller makes to it are seen by later callers. A null token yields null.
    /// </summary>
    public ReferenceNodePlus GetReferenceNodePlus(ISequentialTokenPlus tokenPlus)
    {
      if (tokenPlus == null)
      {
        return null;
      }

      int lineNumber = tokenPlus.LineNumber;
      int sentenceIndex = tokenPlus.LineSentenceIndex;

      EStoryType storyType = tokenPlus.StoryType;
      
      Dictionary<int, Dictionary<int, ReferenceNodePlus>> storyTypeDictionary;
      if (!_referencesNodePlusCache.TryGetValue(storyType, out storyTypeDictionary))
      {
        storyTypeDictionary = new Dictionary<int, Dictionary<int, ReferenceNodePlus>>();
        _referencesNodePlusCache[storyType] = storyTypeDictionary;
      }

      Dictionary<int, ReferenceNodePlus> lineNumberDictionary;
      if (!storyTypeDictionary.TryGetValue(lineNumber, out lineNumberDictionary))
      {
        lineNumberDictionary = new Dictionary<int, ReferenceNodePlus>();
        storyTypeDictionary[lineNumber] = lineNumberDictionary;
      }

      ReferenceNodePlus referenceNodePlus;
      if(!lineNumberDictionary.TryGetValue(sentenceIndex, out referenceNodePlus))
      {
        // Only the position is set here. Initiated keeps its default of false.
        referenceNodePlus = new ReferenceNodePlus()
        {
          LineNumber = lineNumber,
          SentenceIndex = sentenceIndex,
          StoryType = storyType
				};

        lineNumberDictionary[sentenceIndex] = referenceNodePlus;
      }

      return referenceNodePlus;
    }
  }
}
