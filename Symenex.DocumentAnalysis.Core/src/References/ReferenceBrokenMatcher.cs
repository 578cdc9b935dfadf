using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References
{
    /// <summary>
    /// Defines methods to find tokens containing text that denote a broken definition/declaration.
    /// </summary>
    public class ReferenceBrokenMatcher : MatcherBase
    {
        #region Fields

        /// <summary>
        /// Locking object for the reference broken
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// The match categories
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string>();

        /// <summary>
        /// The text triggers
        /// </summary>
        private static TextTreeNode _textTriggers = null;
        #endregion

        #region Internal

        /// <summary>
        /// Gets the locking object.
        /// </summary>
        protected override object LockingObject
        {
            // The lock is static, so every instance of this matcher shares it with the static
            // triggers it guards.
            get
            {
                return Lock;
            }
        }

        /// <summary>
        /// Gets or sets the text triggers.
        /// </summary>
        protected override TextTreeNode TextTriggers
        {
            get
            {
                // Static: all instances share the triggers built once from the shared dictionary.
                return _textTriggers;
            }
            set
            {
                _textTriggers = value;
            }
        }

        /// <summary>
        /// Builds the triggers for matching.
        /// </summary>
        protected override void BuildTriggers()
        {
            // Every broken-reference phrase is tagged with the single "ReferenceBroken" category.
            var classifier = new HashSet<string> { "ReferenceBroken" };

            foreach (var text in MicroDictionaries.Shared.ReferenceBroken)
            {
                // Merges into the shared tree, so this is expected to run under LockingObject.
                MergeTriggers(TextTriggers, text, classifier, true, false, true, true, true, false);
            }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Gets the group category.
        /// </summary>
        protected override string GroupCategory
        {
            // Matches the classifier name used in BuildTriggers.
            get { return "ReferenceBroken"; }
        }

        /// <summary>
        /// Gets the matcher categories.
        /// </summary>
        protected override HashSet<string> MatcherCategories
        {
            // Static and empty, shared across all instances.
            get { return MatchCategories; }
        } 

        #endregion
    }
}
