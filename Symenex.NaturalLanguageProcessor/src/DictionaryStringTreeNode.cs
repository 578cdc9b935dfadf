/*
 * Builds and reads a word tree in which each node keys its children by their Text. Every path from
 * the top spells a phrase, and nodes with IsValidAsLeaf set mark where a stored phrase ends.
 * Phrases can come from a list of words, a run of linked tokens, tab-delimited text read by Build
 * or ReadFromFile, or a flat sequence fed to Load, where newline entries separate phrases. Each of
 * these routes descends with GetOrAdd, which creates a missing child or bumps Count on an existing
 * one, and then marks the last node through SetNodeAsLeaf. Load's steps are virtual so subclasses
 * can change how entries are filtered, stored and delimited, while AddToCollection, Dump and
 * GetTextFromParentToHere turn stored paths back into text.
 */
using Symenex.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///  A a cool way to encapsulate the tree structure
    /// </summary>
    public class DictionaryStringTreeNode : DictionaryTreeNode<string, DictionaryStringTreeNode>
    {
        /// <summary>
        /// Key under which the parent stores this node; after ReadFromFile the top node holds the
        /// full file path here instead.
        /// </summary>
        public string Text;
        public string Message;
        public string Help;
        /// <summary>
        /// Kept null rather than empty: CopyFrom turns an empty source list into null, and both
        /// AddSuggestion overloads create the list only on first use.
        /// </summary>
        public List<string> Suggestions;

        /// <summary>
        /// Parent and Children are assigned by reference, so this node shares the source's child
        /// dictionary and a change to either node's children shows in both; Suggestions alone gets
        /// a new list.
        /// </summary>
        new public void CopyFrom(DictionaryStringTreeNode source)
        {
            if (source != null)
            {
                this.Text = source.Text;
                this.Parent = source.Parent;
                this.Children = source.Children;
                this.IsValidAsLeaf = source.IsValidAsLeaf;
                this.Id = source.Id;
                this.Count = source.Count;
                this.Message = source.Message;
                this.Help = source.Help;
                if (source.Suggestions != null && source.Suggestions.Count > 0)
                {
                    this.Suggestions = new List<string>(source.Suggestions);
                }
                else
                {
                    this.Suggestions = null;
                }
            }
        }

        public DictionaryStringTreeNode()
        { }
        /// <summary>
        /// With a comparer the child dictionary is made at once; without one it is made on the
        /// first Add and borrows the parent's comparer. Passing a parent sets Parent and stores
        /// this node in the parent's Children under text, replacing any child already there with
        /// that key; a null or empty text leaves it unregistered although Parent is set.
        /// </summary>
        public DictionaryStringTreeNode(string text, DictionaryStringTreeNode parent = null, IEqualityComparer<string> comparer = null)
        {
            Text = text;
            if (comparer != null)
            {
                AllocateChildren(comparer);
            }
            if (parent != null)
            {
                Parent = parent;
                parent.Add(this);
            }
        }

        /// <summary>
        /// Depth-first walk that joins Text values with no separator: each call appends its own
        /// Text to prefix, records the result if IsValidAsLeaf, and hands that prefix to every
        /// child by value, so siblings never see each other's text. With addMe false the node adds
        /// neither text nor an entry; e.g. node 'x' with leaf child 'ab' and leaf grandchild 'c'
        /// yields 'ab' and 'abc'.
        /// </summary>
        public void AddToCollection(ICollection<string> collection, string prefix, bool addMe = true)
        {
            if (collection != null)
            {
                if (addMe)
                {
                    prefix = (prefix ?? string.Empty) + Text;
                    if (IsValidAsLeaf)
                    {
                        collection.Add(prefix);
                    }
                }
                if (Children != null)
                {
                    foreach (var child in Children.Values)
                    {
                        if (child != null)
                        {
                            child.AddToCollection(collection, prefix);
                        }
                    }
                }
            }
        }

        public bool HasChildren 
            => Children != null && Children.Count > 0;

        #region Helper functions
        /// <summary>
        /// Runs only while Children is null. A null comparer falls back to the parent's comparer so
        /// lazily made levels keep the tree's case rule; with neither, Dictionary's default string
        /// comparer applies, which is ordinal and case-sensitive.
        /// </summary>
        private void AllocateChildren(IEqualityComparer<string> comparer)
        {
            if (Children == null)
            {
                if (comparer == null && Parent != null)
                {
                    comparer = Parent.Children.Comparer;
                }
                if (comparer == null)
                {
                    Children = new Dictionary<string, DictionaryStringTreeNode>();
                }
                else
                {
                    Children = new Dictionary<string, DictionaryStringTreeNode>(comparer);
                }
            }
        }

        /// <summary>
        /// Keys the child by its Text, overwriting any child with an equal key under the
        /// dictionary's comparer; null or empty text is ignored. It does not set child.Parent,
        /// which the constructor sets before calling here.
        /// </summary>
        public void Add(DictionaryStringTreeNode child)
        {
            if (child != null && ! string.IsNullOrEmpty(child.Text))
            {
                if (Children == null)
                {
                    AllocateChildren(null);
                }
                if (Children != null)
                {
                    Children[child.Text] = child;
                }
            }
        }

        public bool Contains(string text)
            => Children != null && Children.ContainsKey(text) && ! string.IsNullOrEmpty(text);

        /// <summary>
        /// Gives false and a null child for a missing key, an empty text or a stored null, so a
        /// true result always comes with a usable child.
        /// </summary>
        public bool TryGetChild(string text, out DictionaryStringTreeNode child)
        {
            if (Children != null && ! string.IsNullOrEmpty(text) && Children.TryGetValue(text, out child) && child != null)
            {
                return true;
            }
            else
            {
                child = null;
                return false;
            }
        }

        /// <summary>
        /// Returns null both for a missing key and for a key mapped to null.
        /// </summary>
        public DictionaryStringTreeNode GetChild(string key)
        {
            DictionaryStringTreeNode child = null;
            if (Children != null && ! string.IsNullOrEmpty(key))
            {
                Children.TryGetValue(key, out child);
            }
            return child;
        }

        /// <summary>
        /// Virtual so a subclass can create its own node type; the constructor links the new node
        /// and registers it under this one.
        /// </summary>
        public virtual DictionaryStringTreeNode CreateChild(string text) 
            => new DictionaryStringTreeNode(text, this);

        /// <summary>
        /// An existing child has Count raised by one, so Count grows with each repeated insertion
        /// through this node, while a new child keeps its initial Count. Null or empty text gives
        /// null, which the callers here treat as staying on the current node.
        /// </summary>
        public DictionaryStringTreeNode GetOrAdd(string text)
        {
            if (! string.IsNullOrEmpty(text))
            {
                var child = GetChild(text);
                if (child == null)
                {
                    child = CreateChild(text);
                }
                else
                {
                    child.Count++;
                }
                return child;
            }
            return null;
        }
        #endregion Helper functions

        #region Create this from a list

        /// <summary>
        /// Goes one level per word, skipping null or empty words, and marks the last node reached;
        /// e.g. ['New', '', 'York'] stores New→York with York a leaf. Returns that leaf, or null
        /// when no word added a level.
        /// </summary>
        public DictionaryStringTreeNode Add(List<string> texts)
        {
            if (texts != null && texts.Count > 0)
            {
                DictionaryStringTreeNode node = this;
                foreach (string text in texts)
                {
                    var child = node.GetOrAdd(text);
                    if (child != null)
                    {
                        node = child;
                    }
                }
                if (node != this)
                {
                    SetNodeAsLeaf(node);
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks tokens from start through end inclusive using tokens.Next; a null or never-reached
        /// end runs to the last token. Straightening the curly apostrophe matches the same
        /// replacement IsMatchNoNullCheck makes on lookup keys.
        /// </summary>
        public DictionaryStringTreeNode Add(TokenLinkedList tokens, ISequentialToken start, ISequentialToken end, bool replaceCurlyApostrophe = false)
        {
            if (tokens != null && start != null)
            {
                DictionaryStringTreeNode node = this;
                for (; start != null; start = tokens.Next(start))
                {
                    string text = start.Text;
                    if (replaceCurlyApostrophe) //false by default
                    {
                        text = text.Replace('’', '\'');
                    }
                    var child = node.GetOrAdd(text);
                    if (child != null)
                    {
                        node = child;
                    }
                    if (start == end)
                    {
                        break;
                    }
                }
                if (node != this)
                {
                    SetNodeAsLeaf(node);
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// The duplicate check is a List.Contains scan using case-sensitive string equality.
        /// </summary>
        public void AddSuggestion(string suggestion, bool checkIfAlreadyExists = false)
        {
            if (!string.IsNullOrEmpty(suggestion))
            {
                if (Suggestions == null)
                {
                    Suggestions = new List<string>();
                }
                if (!checkIfAlreadyExists || !Suggestions.Contains(suggestion))
                {
                    Suggestions.Add(suggestion);
                }
            }
        }
        public void AddSuggestion(List<string> suggestions)
        {
            if (suggestions != null && suggestions.Count > 0)
            {
                if (Suggestions == null)
                {
                    Suggestions = new List<string>();
                }
                Suggestions.AddAllNotNullOrWhitespace(suggestions);
            }
        }
        #endregion Create this from a list

        #region Create node from file
        /// <summary>
        /// The tree is built with the bare file name as top text and only afterwards given the full
        /// path, so a LeafMarker running during Build sees the file name through GetRootText.
        /// </summary>
        public static DictionaryStringTreeNode ReadFromFile(string pathAndFileName, bool ignoreComments, StringComparer comparer = null, LeafMarker marker = null, int skipThisManyInitialLines = 1, bool replaceSpacesWithTab = true, bool reverseLineOrder = false, bool normalizeApostrophe = false)
        {
            var source = PathAndFileHelper.ReadAllText(pathAndFileName);
            if (normalizeApostrophe)
            {
                source = source.Replace('’', '\'');
            }
            var tree = Build(source, Path.GetFileName(pathAndFileName), ignoreComments, comparer, marker, skipThisManyInitialLines, replaceSpacesWithTab, reverseLineOrder);
            tree.Text = pathAndFileName;
            return tree;
        }

        /// <summary>
        /// Receives each leaf made by Build and its line's words in file order; Build clears the
        /// list right after the call, so a marker must copy it to keep it.
        /// </summary>
        public delegate void LeafMarker(DictionaryStringTreeNode leafNode, List<string> texts);
        /// <summary>
        /// Reads one phrase per line with tab-separated words, after skipping
        /// skipThisManyInitialLines lines (one by default). Each line accepted by IsNotComment is
        /// walked from the top with GetOrAdd, and its last node is marked and passed to marker.
        /// With reverseLineOrder the words are stored last to first, e.g. 'New\tYork' becomes
        /// York→New, the order FindPreviousRestrictive reads when it walks tokens right to left.
        /// </summary>
        public static DictionaryStringTreeNode Build(string source, string rootText, bool ignoreComments, StringComparer comparer = null, LeafMarker marker = null, int skipThisManyInitialLines = 1, bool replaceSpacesWithTab = true, bool reverseLineOrder = false)
        {
            DictionaryStringTreeNode root = new DictionaryStringTreeNode(rootText, null, comparer);
            if (!string.IsNullOrEmpty(source))
            {
                if (replaceSpacesWithTab)
                {
                    source = source.Replace(' ', '\t'); //if we want to use space or tab to delimit words
                }

                #region Process file
                StringReaderMicro sourceReader = new StringReaderMicro(source);
                while (skipThisManyInitialLines > 0 && sourceReader.IsNotAtEnd)
                {
                    skipThisManyInitialLines--;
                    sourceReader.SkipLine();
                }

                var lineWords = new List<string>();
                while (sourceReader.IsNotAtEnd) //read each line
                {
                    // text holds the line's first field, and IsNotComment judges the line by it.
                    var text = sourceReader.ReadTabDelimited().TrimSafe();
                    if (StringReaderMicro.IsNotComment(ignoreComments, text, true))
                    {
                        DictionaryStringTreeNode currentNode = root;
                        // The loop ends at the first empty field.
                        while (!string.IsNullOrEmpty(text))
                        {
                            var key = text;

                            // In reverse mode nothing is inserted yet; currentNode stays at the
                            // top so the buffered words can hang below it afterwards.
                            if (reverseLineOrder)
                            {
                                lineWords.Add(key);
                            }
                            else
                            {
                                if (marker != null)
                                {
                                    lineWords.Add(key);
                                }
                                var child = currentNode.GetOrAdd(key);
                                if (child != null) //false only in the string empty case
                                {
                                    currentNode = child;
                                }
                            }
                            text = sourceReader.ReadTabDelimited().TrimSafe();
                        }

                        if (reverseLineOrder)
                        {
                            for (int texti = lineWords.Count - 1; texti >= 0; texti--)
                            {
                                var child = currentNode.GetOrAdd(lineWords[texti]); // dumps the node list into the tree
                                if (child != null) //false only in the string empty case
                                {
                                    currentNode = child;
                                }
                            }
                        }

                        // A line with no usable words leaves currentNode at the top, so it is
                        // neither marked nor reported.
                        if (currentNode != root)
                        {
                            currentNode.SetNodeAsLeaf(currentNode);
                            if (marker != null)
                            {
                                marker(currentNode, lineWords);
                                lineWords.Clear();
                            }
                        }

                        // Only reverse mode can leave words buffered when there is no marker, so
                        // only it needs this clear.
                        if (reverseLineOrder)
                        {
                            lineWords.Clear();
                        }
                    }
                    sourceReader.SkipLine();
                }
                #endregion Process file
            }
            return root;
        }
        #endregion Create node from file

        #region Create a tree from token collection using node data delimiter
        /// <summary>
        /// An entry equal to Environment.NewLine ends a phrase in Load; overrides can choose other
        /// delimiters.
        /// </summary>
        public virtual bool IsNodeDataDelimiter(string text)
        {
            if (text == Environment.NewLine)
            { 
                return true;
            }
            return false;
        }
        #endregion Create a tree from token collection using node data delimiter

        #region Get Root
        /// <summary>
        /// Climbs Parent links until a node reports IsRoot, has no parent, or is its own parent;
        /// the last test keeps a self-linked node from looping forever. Returns null only for a
        /// null argument.
        /// </summary>
        public static DictionaryStringTreeNode GetRoot(DictionaryStringTreeNode treeNode)
        {
            while (treeNode != null)
            {
                if (treeNode.IsRoot || treeNode.Parent == null || treeNode.Parent == treeNode)
                {
                    return treeNode;
                }
                else
                {
                    treeNode = treeNode.Parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives an empty string, never null, for a missing node or a top node with null Text.
        /// </summary>
        public static string GetRootText(DictionaryStringTreeNode treeNode)
        {
            var root = GetRoot(treeNode);
            if (root == null)
            {
                return String.Empty;
            }
            return root.Text ?? String.Empty;
        }
        #endregion Get Root

        #region Load
        /// <summary>
        /// Refuses a node whose IsRoot is set, so an empty path cannot turn the top into a phrase;
        /// returns whether it marked.
        /// </summary>
        protected virtual bool SetNodeAsLeaf(DictionaryStringTreeNode treeNode)
        {
            if (treeNode != null && !treeNode.IsRoot)
            {
                treeNode.IsValidAsLeaf = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends the current phrase by marking its last node, then moves back to the node Load runs
        /// on so the next entry starts a new path. Returning true consumes the delimiter; an
        /// override returning false makes ProcessNodeData store the text as an ordinary word.
        /// </summary>
        protected virtual bool ProcessDelimiterNodeData(ref DictionaryStringTreeNode previousNode, ref string text)
        {
            //this can be overriden to allow for state machine variation
            SetNodeAsLeaf(previousNode);
            previousNode = this; //reset
            return true;
        }
        /// <summary>
        /// Returning false drops the entry; the ref lets an override rewrite it first.
        /// </summary>
        protected virtual bool PreProcessNodeData(ref string nodeData)
        {
            return true;
        }

        /// <summary>
        /// Empty text leaves the position unchanged instead of moving to null.
        /// </summary>
        protected virtual DictionaryStringTreeNode StoreNodeData(DictionaryStringTreeNode previousNode, string text)
        {
            var child = previousNode.GetOrAdd(text);
            if (child != null)
            {
                return child;
            }
            return previousNode;
        }

        protected virtual DictionaryStringTreeNode ProcessNodeData(DictionaryStringTreeNode parentNode, string text)
        {
            DictionaryStringTreeNode previousNode = parentNode;
            bool handled = false;
            if (IsNodeDataDelimiter(text))
            {
                handled = ProcessDelimiterNodeData(ref previousNode, ref text);
            }
            if (! handled)
            {
                var child = StoreNodeData(previousNode, text);
                if (child != null)
                {
                    previousNode = child;
                }
            }
            return previousNode;
        }

        /// <summary>
        /// Feeds a flat sequence in as phrases, e.g. ['New', 'York', NewLine, 'Paris'] stores
        /// New→York and Paris, each marked. The final call closes a last phrase that has no
        /// trailing delimiter; if the source ended with one, previousNode is this node again and
        /// only IsRoot keeps it unmarked.
        /// </summary>
        public virtual void Load(ICollection<string> source, StringComparer comparer = null)
        {
            if (source != null)
            {
                DictionaryStringTreeNode previousNode = this;
                foreach (string entry in source)
                {
                    var text = entry;
                    if (PreProcessNodeData(ref text))
                    {
                        previousNode = ProcessNodeData(previousNode, text);
                    }
                }
                SetNodeAsLeaf(previousNode);
            }
        }
        #endregion Load

        public static DictionaryStringTreeNode Build(ICollection<string> source, StringComparer comparer = null)
        {
            DictionaryStringTreeNode root = new DictionaryStringTreeNode(String.Empty, null, comparer);
            root.Load(source, comparer);
            return root;
        }
        #region To String Functions
        /// <summary>
        /// Prepends each ancestor's Text and the separator while walking up. The node with no
        /// Parent is left out unless includeRoot, judged by the null Parent rather than IsRoot;
        /// e.g. top 'T'→'New'→'York' gives 'New York' from York, or 'T New York' with includeRoot.
        /// </summary>
        public string GetTextFromParentToHere(string separator = " ", bool includeRoot = false)
        {
            string text = this.Text;
            DictionaryStringTreeNode currentNode = this.Parent;
            while (currentNode != null)
            {
                if (currentNode.Parent != null || includeRoot)
                {
                    if (!string.IsNullOrEmpty(separator))
                    {
                        text = separator + text;
                    }
                    text = currentNode.Text + text;
                }
                currentNode = currentNode.Parent;
            }
            return text;
        }

        /// <summary>
        /// Lists each marked node at or below this one, one per line, depth-first; each line still
        /// shows the full path from the top, joined by spaces.
        /// </summary>
        public string Dump()
        {
            var builder = new StringBuilder();
            Dump(builder, this);
            return builder.ToString();
        }
        private static void Dump(StringBuilder textSoFar, DictionaryStringTreeNode node)
        {
            if (textSoFar != null && node != null)
            {
                if (node.IsValidAsLeaf)
                {
                    textSoFar.AppendLine(node.GetTextFromParentToHere());
                }
                if (node.Children != null)
                {
                    foreach (var child in node.Children.Values)
                    {
                        Dump(textSoFar, child);
                    }
                }
            }
        }
        #endregion To String Functions
    }
}
