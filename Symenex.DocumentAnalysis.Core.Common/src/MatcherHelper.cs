/*
 * Builds a case-insensitive word trie of phrase patterns and walks token chains against it,
 * tagging matched tokens with categories and group ids. A pattern added at the root creates its
 * first child at once, but below the root the remaining words are parked as PatternInfo records.
 * They are expanded into child nodes only when Children is read or when ten parked patterns share
 * a next word. A node where a pattern ends is marked as a leaf carrying a category bit mask from
 * CategoryBrooker. MarkMatches follows the trie token by token, decodes leaf masks through the
 * trie's topmost node, and AddSequenceGroups records token positions using shared GroupSequence
 * lists.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// One parked pattern remainder: the words still to be placed below a node, plus the category
    /// bits for its last word.
    /// </summary>
    public class PatternInfo
    {
        public string[] Pattern;
        public int Categories;
    }

    [DebuggerDisplay("Txt: {Text}")]
    public class TextTreeNode
    {
        public string Text { get; set; }
        public TextTreeNode Parent;
        /// <summary>
        /// Patterns waiting to be expanded into children; set to null once they have been expanded.
        /// </summary>
        List<PatternInfo> _childPatterns;
        /// <summary>
        /// Number of parked patterns per first word, compared case-insensitively; it drives the
        /// threshold in AddPattern and the initial capacity of Children.
        /// </summary>
        Dictionary<string, int> _childPatternCounts;

        /// <summary>
        /// The child nodes, keyed by the text of the next token of a pattern.
        /// </summary>
        Dictionary<string, TextTreeNode> _children;

        #region Properties
        public Dictionary<string, TextTreeNode> Children
        {
            // Reading Children forces every parked pattern into real child nodes.
            get 
            {
                if (_children == null)
                {

                    // preallocate with capacity
                    var capacity = _childPatternCounts?.Keys.Count ?? 1;
                    // _children is assigned before expanding because CreateChildFromPattern reads
                    // Children again and would otherwise re-enter this branch without end.
                    _children = new Dictionary<string, TextTreeNode>(capacity, System.StringComparer.OrdinalIgnoreCase);

                    PopulateChildrenFromPatterns();
                }
                return _children;
            }
        }

        /// <summary>
        /// True when at least one pattern ends at this node, so a match may stop here.
        /// </summary>
        public bool IsValidAsLeaf { get; set; }

        /// <summary>
        /// OR of the category bits of every pattern that ends at this node.
        /// </summary>
        public int LeafTokenCategories { get; set; }
        #endregion

        #region CTORs
        public TextTreeNode(string text, TextTreeNode parent)
        {
            Text = text;
            Parent = parent;
        }

        public TextTreeNode()
        {
        }
        #endregion

        /// <summary>
        /// Deep copy: MemberwiseClone copies values and references, then the children, parked
        /// patterns and counts are replaced by copies. Each cloned child's Parent points to the new
        /// node, while the clone itself keeps the original's Parent.
        /// </summary>
        public TextTreeNode Clone()
        {
            TextTreeNode newNode = (TextTreeNode)MemberwiseClone();
            if (_children != null)
            {
                newNode._children = new Dictionary<string, TextTreeNode>(System.StringComparer.OrdinalIgnoreCase);
                foreach (var kvp in _children)
                {
                    // These shouldn't be null.. however, a modified preference may add a null
                    if (kvp.Value != null)
                    {
                        var clonedChild = kvp.Value.Clone();
                        newNode._children.Add(kvp.Key, clonedChild);
                        clonedChild.Parent = newNode;
                    }
                }
            }
            if (_childPatterns != null)
            {
                newNode._childPatterns = new List<PatternInfo>(_childPatterns.Count);
                foreach (var p in _childPatterns)
                {
                    // Pattern arrays are copied so the clone's parked words do not share arrays
                    // with the original.
                    newNode._childPatterns.Add(new PatternInfo { Pattern = p.Pattern.ToArray(), Categories = p.Categories });
                }
            }
            if (_childPatternCounts != null)
            {
                newNode._childPatternCounts = new Dictionary<string, int>(_childPatternCounts, System.StringComparer.OrdinalIgnoreCase);
            }
            if (LeafTokenCategories > 0)
            {
                newNode.LeafTokenCategories = LeafTokenCategories;
            }
            return newNode;
        }

        #region AddChild
        /// <summary>
        /// Adds a non-leaf child for a single word when none exists under that word in any case;
        /// reading Children here expands any parked patterns first.
        /// </summary>
        public void AddChild(string text)
        {
            if (string.IsNullOrEmpty(text)) return;

            TextTreeNode foundTextUri;

            TextTreeNode parentTextTreeNode = this;
            if (!parentTextTreeNode.Children.TryGetValue(text, out foundTextUri))
            {
                var newTextTreeNode = new TextTreeNode(text, parentTextTreeNode);
                parentTextTreeNode.Children.Add(text, newTextTreeNode);
            }
        }
        #endregion

        // addPatternLazily : let's speed up the startup
        // don't load in all the child patterns, build child pattern tree, unless we have to
        public void AddPattern(List<string> textList, int tokenCategories)
        {
            // A node with a parent parks the pattern, while the root and any node whose children
            // already exist insert directly. Example: adding "new york city" at the root creates
            // node "new" and parks ["york","city"] on it with a count of 1 for "york". The tenth
            // parked pattern starting with "york" in any case expands all parked patterns of that
            // node at once.
            if (textList == null || textList.Count <= 0) return;

            if (_children == null && this.Parent != null)
            {
                // Lazy-load child patterns when we have enough to justify overhead of doing lazy loading
                if (_childPatterns == null)
                {
                    _childPatterns = new List<PatternInfo>();
                }
                if (_childPatternCounts == null)
                {
                    _childPatternCounts = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
                }

                // The words are copied into a new array, so later changes to the caller's list do
                // not reach the parked pattern.
                var cloneList = new List<string>(textList);
                _childPatterns.Add(new PatternInfo { Pattern = cloneList.ToArray(), Categories = tokenCategories });

                // grab count of child(ren) from that pattern
                var key = textList[0];
                int count;
                if (!_childPatternCounts.TryGetValue(key, out count))
                {
                    count = 0;
                }
                count++;
                _childPatternCounts[key] = count;
                // At the threshold _children is created first so the expansion below bypasses the
                // Children getter, and from then on this node takes the else branch for every new
                // pattern.
                if (count >= 10)
                {
                    _children = new Dictionary<string, TextTreeNode>(System.StringComparer.OrdinalIgnoreCase);
                    PopulateChildrenFromPatterns();
                }
            }
            else
            {
                CreateChildFromPattern(textList, tokenCategories);
            }
        }

        /// <summary>
        /// Replays every parked pattern through CreateChildFromPattern, which may park the rest one
        /// level lower, then drops the parked data; _children must already be non-null.
        /// </summary>
        void PopulateChildrenFromPatterns()
        {
            if (_childPatterns != null)
            {
                foreach (var childPattern in _childPatterns)
                {
                    CreateChildFromPattern(childPattern.Pattern.ToList(), childPattern.Categories);
                }
            }

            _childPatterns = null;
            _childPatternCounts = null;
        }

        /// <summary>
        /// Places the first word as a child, reusing an existing child whatever its case, then
        /// passes the remaining words to that child's AddPattern or marks the child as a leaf when
        /// none remain.
        /// </summary>
        void CreateChildFromPattern(List<string> pattern, int tokenCategories)
        {
            if (pattern == null || pattern.Count == 0)
            {
                return;
            }

            string value = pattern[0];
            TextTreeNode textTreeNode;
            if (!Children.TryGetValue(value, out textTreeNode))
            {
                textTreeNode = new TextTreeNode(value, this);
                this.Children.Add(value, textTreeNode);
            }

            var remainingText = pattern.Skip(1).ToList();
            if (remainingText.Count > 0)
            {
                textTreeNode.AddPattern(remainingText, tokenCategories);
            }
            else
            {
                // Bits are ORed, so the same phrase added with category bits 1 and then 4 ends up
                // with 5.
                textTreeNode.LeafTokenCategories = textTreeNode.LeafTokenCategories | tokenCategories;
                textTreeNode.IsValidAsLeaf = true;
            }
        }

        /// <summary>
        /// Starts at rootMatcher, the node whose Text must equal the first token, and advances
        /// while the next token names a child. Every leaf passed records a match of all tokens so
        /// far. With leaves at "new york" and "new york city", tokens New York City yield two
        /// matches with group ids g and g+1, and categoryGroupId comes back as g+2. Returns true if
        /// any leaf was reached; a mismatch on the first token returns false with no effect.
        /// </summary>
        public static bool MarkMatches(TextTreeNode rootMatcher, ISequentialToken token, bool ignorePunctuation, ref int categoryGroupId,
            List<List<ISequentialToken>> matchesList = null, int matchesListCategories = 0, bool enforceOneLine = false, HashSet<string> addGroupSequenceForTheseCategories = null, HashSet<string> excludedPunctuationFromGroupSequence = null)
        {
            bool foundMatch = false;

            List<ISequentialToken> matchedTokens = new List<ISequentialToken>();
            TextTreeNode rootOfMatchTextTreeNode = null;

            while (token != null)
            {
                if (string.Compare(rootMatcher.Text, token.Text, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    matchedTokens.Add(token);
                    if (rootMatcher.IsValidAsLeaf) // this allows breaking up multiple words into additional word-matches
                    {
                        foundMatch = true;

                        if (rootOfMatchTextTreeNode == null)
                        {
                            rootOfMatchTextTreeNode = rootMatcher;
                            // Category bits are assigned per topmost node, so decoding must use
                            // that node as the CategoryBrooker key.
                            while (rootOfMatchTextTreeNode.Parent != null)
                            {
                                rootOfMatchTextTreeNode = rootOfMatchTextTreeNode.Parent;
                            }
                        }

                        if (matchesList != null)
                        {
                            // A copy is stored because matchedTokens keeps growing as the walk
                            // continues.
                            matchesList.Add(new List<ISequentialToken>(matchedTokens));
                        }
                        if (matchesListCategories != 0)
                        {
                            matchesListCategories = matchesListCategories | rootMatcher.LeafTokenCategories;
                        }
                        // Every token of the match, not only the last one, gets the leaf's
                        // categories and the current group id.
                        foreach (var tok in matchedTokens)
                        {
                            foreach (var category in CategoryBrooker.GetCategories(rootOfMatchTextTreeNode, rootMatcher.LeafTokenCategories))
                            {
                                tok.AddCategories(category);
                            }

                            // any category passed in, let's put them in the group
                            var tokenPlus = (ISequentialTokenPlus)tok;
                            if (tokenPlus.GroupIds == null)
                            {
                                tokenPlus.GroupIds = new Dictionary<string, HashSet<int>>();
                            }
                            var dictionary = tokenPlus.GroupIds;

                            foreach (var category in CategoryBrooker.GetCategories(rootOfMatchTextTreeNode, rootMatcher.LeafTokenCategories))
                            {
                                if (!dictionary.TryGetValue(category, out HashSet<int> groups))
                                {
                                    groups = new HashSet<int>();
                                    dictionary[category] = groups; // add it in since it doesn't exist
                                }

                                groups.Add(categoryGroupId);
                            }
                        }

                        // let's figure out what tokens are a part of that group
                        AddSequenceGroups<ISequentialToken>(matchedTokens, categoryGroupId, addGroupSequenceForTheseCategories, excludedPunctuationFromGroupSequence);
                        categoryGroupId++; // internal incrementing of group ID
                    }

                    // The line is read before punctuation is skipped, so enforceOneLine compares
                    // the next word's line with the line of the last matched word.
                    var lastLine = token.LineNumber;
                    if (ignorePunctuation)
                    {
                        // Skipped single-character punctuation tokens are not added to
                        // matchedTokens, yet the match still continues across them.
                        while (token.Next != null && token.Next.Text.Length == 1 && char.IsPunctuation(token.Next.Text[0]))
                        {
                            token = token.Next;
                        }
                    }

                    TextTreeNode nextTextTreeNode;
                    // The child lookup is case-insensitive, like the comparison with the first
                    // token.
                    if (token.Next != null && rootMatcher.Children.TryGetValue(token.Next.Text, out nextTextTreeNode) == true && (!enforceOneLine || lastLine == token.Next.LineNumber))
                    {
                        rootMatcher = nextTextTreeNode;
                        token = token.Next;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            return foundMatch;
        }

        /// <summary>
        /// Gives each matched token that has one of the listed categories a GroupSequence for this
        /// group, holding its 1-based position and the match length, neither counting excluded
        /// punctuation. Example: matched [A, ",", B] with "," excluded gives length 2, with A at
        /// position 1 and B at position 2. Tokens without a listed category still take up a
        /// position. Nothing happens when the category set is null or the list is empty.
        /// </summary>
        public static void AddSequenceGroups<T>(List<T> matchList, int categoryGroupId, HashSet<string> addGroupSequenceForTheseCategories, HashSet<string> excludedPunctuationFromGroupSequence)
                  where T : IToken
        {
            // Sequence of the Category / token
            if (addGroupSequenceForTheseCategories != null && matchList != null && matchList.Count > 0)
            {
                var position = 0;
                int count = 0;
                bool removePunctuation = false;
                if (excludedPunctuationFromGroupSequence != null)
                {
                    // In here, we remove punctuation from the list of tokens being grouped
                    count = matchList.Count(t => excludedPunctuationFromGroupSequence.Contains(t.Text));
                    removePunctuation = count > 0;
                }

                // When every token is excluded the length is 0 and this returns null, but the loop
                // then skips every token, so the list is never indexed.
                var recycledList = GetGroupSequenceList(matchList.Count - count);

                foreach (var tok in matchList)
                {
                    if (!(removePunctuation && excludedPunctuationFromGroupSequence.Contains(tok.Text)))
                    {
                        // Only SequentialTokenPlus instances get a position; other token types are
                        // skipped but still advance the position.
                        var tokenPlus = tok as SequentialTokenPlus;
                        if (tokenPlus != null && tokenPlus.HasCategory(addGroupSequenceForTheseCategories))
                        {
                            if (tokenPlus.GroupPosition == null)
                            {
                                tokenPlus.GroupPosition = new Dictionary<int, GroupSequence>();
                            }
                            tokenPlus.GroupPosition[categoryGroupId] = recycledList[position];
                        }
                        position++; // update only if it isn't punctuation
                    }
                }
            }
        }

        static readonly object RecycledGroupSequenceLock = new object();
        /// <summary>
        /// GroupSequence lists, one per length, built on first request and then kept and reused.
        /// </summary>
        static readonly Dictionary<int, List<GroupSequence>> RecycledGroupSequence = new Dictionary<int, List<GroupSequence>>();

        /// <summary>
        /// Returns null for lengths of 0 or less. Every request for the same length returns the
        /// same list and the same GroupSequence objects, so a change to one entry shows in every
        /// token that refers to it.
        /// </summary>
        public static List<GroupSequence> GetGroupSequenceList(int sequenceLength)
        {
            if (sequenceLength <= 0) return null;

            List<GroupSequence> returnObject;
            lock (RecycledGroupSequenceLock)
            {
                if (!RecycledGroupSequence.TryGetValue(sequenceLength, out returnObject))
                {
                    returnObject = new List<GroupSequence>(sequenceLength);
                    for (int i = 1; i <= sequenceLength; i++)
                    {
                        returnObject.Add(new GroupSequence { Length = sequenceLength, Position = i });
                    }
                    RecycledGroupSequence.Add(sequenceLength, returnObject);
                }
            }

            return returnObject;
        }
    }
}
