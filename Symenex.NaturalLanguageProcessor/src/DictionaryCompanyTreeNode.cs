/*
 * Builds a tree of company names from tab- and newline-separated text, one line per company. The
 * first column supplies the name, stored as a path of child nodes. Later columns set case
 * sensitivity, required punctuation and preferred names on the node that path reaches.
 * _parseColumn on the node doing the loading tracks the current column: a tab advances it, and a
 * newline resets it and returns to this node. Build creates an empty-text root and loads the
 * source into it.
 */
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    public class DictionaryCompanyTreeNode : DictionaryStringTreeNode
    {
        /// <summary>
        /// Enum.TryParse accepts names case-insensitively, and numbers too, so "enabled" or "1"
        /// enable a feature, while "5" parses but does not.
        /// </summary>
        private enum Feature
        {
            Disabled = 0,
            Enabled = 1
        }

        /// <summary>
        /// Column order within a line, counted from 1; the name column is where parsing starts.
        /// </summary>
        private enum ColumnValue
        {
            CorporationName = 1,
            CaseSensitive = 2,
            PunctuationRequired = 3,
            CorporationNamePreferred = 4,
        }

        public bool CaseSensitive;
        public bool PunctuationRequired;
        private List<string> _preferredName;
        public List<string> PreferredName
        {
            get {
                if (_preferredName == null) { _preferredName = new List<string>(); }
                return _preferredName;
            }
            set { _preferredName = value; }
        }
        /// <summary>
        /// Parse position within the current line; tabs move it forward and a newline resets it.
        /// </summary>
        private ColumnValue _parseColumn = ColumnValue.CorporationName;
        /// <summary>
        /// Environment.NewLine depends on the platform, so lines must end with that platform's
        /// sequence to be split.
        /// </summary>
        public readonly HashSet<string> Delimiters = new HashSet<string>{"\t", Environment.NewLine };

        public DictionaryCompanyTreeNode(string text, DictionaryStringTreeNode parent = null, IEqualityComparer<string> comparer = null)
            : base(text, parent, comparer)
        {
        }

        public override DictionaryStringTreeNode CreateChild(string text)
        {
            return new DictionaryCompanyTreeNode(text, this);
        }

        public override bool IsNodeDataDelimiter(string text)
        {
            bool result = false;
            if (Delimiters.Contains(text))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A node is marked as a leaf only while still in the name column. The first tab after
        /// "Acme" marks the "Acme" node; later tabs and the newline do not mark it again.
        /// </summary>
        protected override bool SetNodeAsLeaf(DictionaryStringTreeNode treeNode)
        {
            return (treeNode != null && _parseColumn == ColumnValue.CorporationName && base.SetNodeAsLeaf(treeNode));
        }

        private void ResetParseColumn()
        {
            _parseColumn = ColumnValue.CorporationName;
        }

        private void GoToNextParseColumn()
        {
            // Past CorporationNamePreferred the value becomes 5, which no case handles, so extra
            // columns are ignored.
            _parseColumn = (ColumnValue)(((int)_parseColumn) + 1);
        }

        protected override bool ProcessDelimiterNodeData(ref DictionaryStringTreeNode previousNode, ref string text)
        {
            bool result = false;
            if (text == "\t")
            {
                SetNodeAsLeaf(previousNode);
                GoToNextParseColumn();
                result = true;
            }
            else if (text == Environment.NewLine)
            {
                SetNodeAsLeaf(previousNode);
                ResetParseColumn();
                // Next line starts from this node, so each company name begins a fresh path.
                previousNode = this;
                result = true;
            }
            return result;
        }

        private static bool IsFeatureEnabled(string settingValue)
        {
            bool result = false;
            Feature feature;
            if (Enum.TryParse<Feature>(settingValue, true, out feature))
            {
                if (feature == Feature.Enabled)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// In the name column it descends to, or adds, the child for text and returns it, so the
        /// next piece continues the path. Setting columns are stored only on a non-root node that
        /// is valid as a leaf, and repeated preferred-name columns accumulate.
        /// </summary>
        protected override DictionaryStringTreeNode StoreNodeData(DictionaryStringTreeNode previousNode, string text)
        {
            var result = previousNode;
            var casted = previousNode as DictionaryCompanyTreeNode;
            if (casted != null)
            {
                if (_parseColumn == ColumnValue.CorporationName)
                {
                    var treeNode = casted.GetOrAdd(text);
                    if (treeNode != null)
                    {
                        result = treeNode;
                    }
                }
                else if (!previousNode.IsRoot && previousNode.IsValidAsLeaf)
                {
                    switch (_parseColumn)
                    {
                        case ColumnValue.CaseSensitive:
                            casted.CaseSensitive = IsFeatureEnabled(text);
                            break;
                        case ColumnValue.PunctuationRequired:
                            casted.PunctuationRequired = IsFeatureEnabled(text);
                            break;
                        case ColumnValue.CorporationNamePreferred:
                            casted.PreferredName.Add(text);
                            break;
                    }
                }
            }
            return result;
        }

        public static DictionaryCompanyTreeNode Build(ICollection<string> source, StringComparer comparer = null)
        {
            var treeNode = new DictionaryCompanyTreeNode(string.Empty, null, comparer);
            treeNode.Load(source, comparer);
            return treeNode;
        }
    }
}
