/*
 * Generic tree node holding a parent link, children keyed by TKeyType, a leaf flag, an id and a
 * count; a node with no Parent reports itself as the root.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    public class DictionaryTreeNode<TKeyType, TNodeType>
        : IDictionaryTreeNode<TKeyType, TNodeType>
        where TKeyType : class
        where TNodeType : class, IDictionaryTreeNode<TKeyType, TNodeType>
    {
        public TNodeType Parent { get; set; }
        public Dictionary<TKeyType, TNodeType> Children { get; set; }
        public bool IsValidAsLeaf { get; set; }
        public Guid Id { get; set; }
        public int Count { get; set; }
        public bool IsRoot { get { if (Parent != null) { return false; } return true; } }

    }
}
