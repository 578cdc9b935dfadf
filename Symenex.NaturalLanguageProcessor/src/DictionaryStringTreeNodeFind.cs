/*
 * Finds phrases from a DictionaryStringTreeNode tree in a TokenLinkedList by descending one tree
 * level per token and remembering the deepest node flagged IsValidAsLeaf, so the longest phrase
 * from a start token wins. A walk stays on the start token's line and stops at the first token
 * with no matching child. IsMatchNoNullCheck tests each token: it tries the exact key, then,
 * depending on the flags, '&' and 'and', punctuation levels, possessives, a caller-supplied
 * helper, a trailing s and dots. FindAll reports non-overlapping matches through CallWhenFound and
 * resumes after the token that callback returns.
 */
using Symenex.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.NaturalLanguageProcessor
{
    public class DictionaryStringTreeNodeFind
    {
        /// <summary>
        /// Tree keys a forgiving match may step over when the text lacks them: if a node has such a
        /// child with children of its own, the token is tried one level below it, so token 'Louis'
        /// after 'St' can match the stored path St→.→Louis.
        /// </summary>
        public HashSet<string> SkippableIfForgiving = new HashSet<string>() { ",", ".", "-", "/", "\\" };
        /// <summary>
        /// Remembers per node whether the punctuation scan found anything; both answers are reused
        /// and nothing in this class clears them, so tree changes after a node's first lookup are
        /// not seen.
        /// </summary>
        public Dictionary<DictionaryStringTreeNode, bool> HasSkippableChildrenCache = new Dictionary<DictionaryStringTreeNode, bool>();

        public TokenLinkedList Tokens;
        public DictionaryStringTreeNode Tree;
        public DictionaryStringTreeSequenceFound CallWhenFound;
        public DictionaryStringTreeSequenceHelpMatchChild CallForHelpMatchingChild;
        public bool IsForgiving;
        public bool CanMatchPossessive;
        public bool CanMatchClaimed;

        public DictionaryStringTreeNodeFind(TokenLinkedList tokens, DictionaryStringTreeNode tree
            , DictionaryStringTreeSequenceFound callWhenFound = null, DictionaryStringTreeSequenceHelpMatchChild callForHelpMatchingChild = null
            , bool isForgiving = false, bool canMatchPossessive = false, bool canMatchClaimed = false)
        {
            Tokens = tokens;
            Tree = tree;
            CallWhenFound = callWhenFound;
            CallForHelpMatchingChild = callForHelpMatchingChild;
            IsForgiving = isForgiving;
            CanMatchPossessive = canMatchPossessive;
            CanMatchClaimed = canMatchClaimed;
        }

        /// <summary>
        /// A null return from CallWhenFound counts as no match, and the scan then moves on by one
        /// token. Without tokens, tree or callback nothing happens.
        /// </summary>
        public void FindAll()
        {
            if (Tokens != null && Tree != null && CallWhenFound != null)
            {
                ISequentialToken currentToken = Tokens.First;
                while (currentToken != null)
                {
                    if (FindNoNullCheckOrSet(currentToken, out ISequentialToken endingToken, out DictionaryStringTreeNode endingNode))
                    {
                        currentToken = Tokens.Next(endingToken);
                    }
                    else
                    {
                        currentToken = Tokens.Next(currentToken);
                    }
                }
            }
        }

		/// <summary>
		/// On success node becomes the matched child, and token may sit further on if the help
		/// callback consumed extra tokens.
		/// </summary>
		public bool IsMatch(ref ISequentialToken token, ref DictionaryStringTreeNode node) 
            => token != null && node != null && node.Children != null 
            && IsMatchNoNullCheck(ref token, ref node, IsForgiving);

        /// <summary>
        /// Claimed tokens fail unless CanMatchClaimed. Lookups go in a fixed order, each tried only
        /// while no child has been found, and node is set to the matched node; after a punctuation
        /// skip that is the grandchild below the punctuation key.
        /// </summary>
        private bool IsMatchNoNullCheck(ref ISequentialToken token, ref DictionaryStringTreeNode node, bool canCheckForSkippableChildren)
        {
            if (CanMatchClaimed || ! token.IsClaimed)
            {
                var children = node.Children;
                string key = token.Text.Replace('’', '\'');
                if (!children.TryGetValue(key, out DictionaryStringTreeNode child) || child == null)
                {
                    if (IsForgiving)
                    {
                        // '&' is compared exactly while 'and' ignores case; the other form is then
                        // looked up as written, subject to the tree's comparer.
                        if (token.Text == "&")
                        {
                            children.TryGetValue("and", out child);
                        }
                        else if (token.Text.Equals("and", StringComparison.OrdinalIgnoreCase))
                        {
                            children.TryGetValue("&", out child);
                        }
                    }

                    #region Check for skippable children
                    if (canCheckForSkippableChildren)
                    {
                        // Only an uncached node reaches the scan; a cached true just writes itself
                        // back and a cached false skips the block.
                        if (! HasSkippableChildrenCache.TryGetValue(node, out bool hasSkippableChildren) || hasSkippableChildren)
                        {
                            if (! hasSkippableChildren) //ok to freshen from cache
                            {
                                foreach (string skippableKey in SkippableIfForgiving)
                                {
                                    if (children.TryGetValue(skippableKey, out DictionaryStringTreeNode skippableChild) 
                                        && skippableChild != null && skippableChild.Children != null)
                                    {
                                        hasSkippableChildren = true;
                                        break;
                                    }
                                }
                            }
                            HasSkippableChildrenCache[node] = hasSkippableChildren;
                        }

                        //if skippable children, then look more deeply
                        if (hasSkippableChildren && child == null && SkippableIfForgiving != null && SkippableIfForgiving.Count > 0)
                        {
                            foreach (string skippableKey in SkippableIfForgiving)
                            {
                                if (children.TryGetValue(skippableKey, out DictionaryStringTreeNode skippableChild) && skippableChild != null && skippableChild.Children != null)
                                {
                                    ISequentialToken hiddenToken = token;
                                    if (IsMatchNoNullCheck(ref hiddenToken, ref skippableChild, false) && skippableChild != null) //ignoring skippable children for 2nd iteration
                                    {
                                        child = skippableChild;
                                        token = hiddenToken;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    #endregion Check for skippable children

                    if (child == null)
                    {
                        #region Check for possessive
                        // MatchPossessive returns only a leaf, so a possessive can end a phrase
                        // but not continue one.
                        if (CanMatchPossessive)
                        {
                            child = MatchPossessive(node, key);
                        }
                        #endregion Check for possessive

                        #region Ask for help
                        if (child == null)
                        {
                            // The callback may move hiddenToken past several tokens; the move is
                            // kept only when it returns a child.
                            if (CallForHelpMatchingChild != null)
                            {
                                ISequentialToken hiddenToken = token;
                                child = CallForHelpMatchingChild(Tokens, ref hiddenToken, node, key);
                                if (child != null)
                                {
                                    token = hiddenToken;
                                }
                            }

                            // Last-resort forms for keys longer than one character: a trailing s
                            // or S is dropped, e.g. 'Smiths' finds 'Smith', and if that fails the
                            // key without dots is tried, but only when removing them changed it.
                            if (child == null && IsForgiving && key.Length > 1)
                            {
                                char last = key[key.Length - 1];
                                if (last == 's' || last == 'S')
                                {
                                    string keyWithoutS = key.Substring(0, key.Length - 1);
                                    children.TryGetValue(keyWithoutS, out child);
                                }
                                if (child == null) //for example Mr.
                                {
                                    string keyWithDotRemoved = key.RemoveCharacter('.');
                                    if (keyWithDotRemoved != key)
                                    {
                                        children.TryGetValue(keyWithDotRemoved, out child);
                                    }
                                }
                            }
                        }
                        #endregion Ask for help
                    }
                }
                if (child != null)
                {
                    node = child;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same longest-match walk as FindNoNullCheckOrSet, but moving left with
        /// PreviousRestrictive, so tree paths are read right to left: starting at 'York' in 'New
        /// York' matches the path York→New. CallWhenFound is not called, and endingToken is the
        /// leftmost token of the longest match.
        /// </summary>
        public bool FindPreviousRestrictive(ISequentialToken startingToken, 
            out ISequentialToken endingToken, out DictionaryStringTreeNode endingNode)
        {
            endingToken = null;
            endingNode = null;

            if (Tokens != null && Tree != null && startingToken != null)
            {
                ISequentialToken currentToken = startingToken;
                {
                    DictionaryStringTreeNode currentNode = Tree;
                    int hostLineNumber = currentToken.LineNumber;
                    while (currentToken != null && currentToken.LineNumber == hostLineNumber
                        && currentNode != null && currentNode.Children != null && IsMatchNoNullCheck(ref currentToken, ref currentNode, IsForgiving))
                    {
                        if (currentNode != null && currentNode.IsValidAsLeaf)
                        {
                            endingNode = currentNode;
                            endingToken = currentToken;
                        }
                        currentToken = Tokens.PreviousRestrictive(currentToken);
                    }
                }
            }

            return endingToken != null;
        }

        /// <summary>
        /// Clears both outputs on failure, including when CallWhenFound returned null after a leaf
        /// was reached and endingNode would otherwise stay set.
        /// </summary>
        public bool Find(ISequentialToken startingToken,
            out ISequentialToken endingToken, out DictionaryStringTreeNode endingNode)
        {
            bool matchFound = false;
            endingToken = null;
            endingNode = null;

            if (Tokens != null && Tree != null && startingToken != null)
            {
                matchFound = FindNoNullCheckOrSet(startingToken, out endingToken, out endingNode);
            }

            if (!matchFound)
            {
                endingToken = null;
                endingNode = null;
            }
            return matchFound;
        }

        /// <summary>
        /// Expects Tokens, Tree and startingToken to be non-null. Reaching a leaf records it, but
        /// the walk goes on so a longer phrase can replace it; e.g. with New(leaf)→York(leaf)→City,
        /// tokens 'New York Town' end at York. CallWhenFound may replace the ending token, and a
        /// null from it turns the match into a failure.
        /// </summary>
        private bool FindNoNullCheckOrSet(
            ISequentialToken startingToken,
            out ISequentialToken endingToken, out DictionaryStringTreeNode endingNode)
        {
            endingToken = null;
            endingNode = null;

            ISequentialToken currentToken = startingToken;
            {
                DictionaryStringTreeNode currentNode = Tree;
                int hostLineNumber = currentToken.LineNumber;
                while (currentToken != null && currentToken.LineNumber == hostLineNumber
                    && currentNode != null && currentNode.Children != null && IsMatchNoNullCheck(ref currentToken, ref currentNode, IsForgiving))
                {
                    if (currentNode != null && currentNode.IsValidAsLeaf)
                    {
                        endingNode = currentNode;
                        endingToken = currentToken;
                    }
                    // Steps on from currentToken, which the help callback may already have moved
                    // forward.
                    currentToken = Tokens.Next(currentToken);
                }
            }

            if (endingToken != null && CallWhenFound != null)
            {
                endingToken = CallWhenFound(Tokens, startingToken, endingToken, Tree, endingNode);
            }
            return endingToken != null;
        }

        /// <summary>
        /// A positive form from GetFormOfPossessive is stripped from text and the remainder looked
        /// up under node, which is reused as the TryGetChild output and must come back as a leaf.
        /// </summary>
        public static DictionaryStringTreeNode MatchPossessive(DictionaryStringTreeNode node, string text)
        {
            int possessive = NaturalWordHelper.GetFormOfPossessive(text);
            if (possessive > 0 && node != null)
            {
                #region Use possessive
                string removePossessive = NaturalWordHelper.RemovePossessive(text, possessive);
                if (node.TryGetChild(removePossessive, out node) && node != null && node.IsValidAsLeaf)
                {
                    return node;
                }
                #endregion Use possessive
            }
            return null;
        }
    }
}
