/*
 * Supplies reference-definition settings to ReferenceMatcherBase: a trigger tree of preceding
 * keywords, the categories it tags and groups, and a pattern-driven sequence matcher. Dictionary
 * keywords are merged into a static tree shared by every instance, while each instance may carry
 * preferences that add more preceding keywords. Reading TextTriggers returns the shared tree as is
 * when the preferences give no keywords. Otherwise it returns the result of Clone with those
 * keywords merged into it, and the shared tree itself is left unchanged.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References
{
    /// <summary>
    /// Defines methods to find tokens containing text that denote a reference definition.
    /// </summary>
    public class ReferenceDefinitionMatcher : ReferenceMatcherBase
    {
        /// <summary>
        /// The preferences to use for preceding keywords in the triggers
        /// </summary>
        private PreferencesPlus Preferences { get; set; }
        /// <summary>
        /// Only the preceding-keyword classifier is grouped; unlike the clause matcher there is no
        /// following-keyword category.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string>() { "ReferenceDefinitionPrecedingKeyword" };
        private static readonly object Lock = new object();
        private static readonly HashSet<string> MatchCategories = new HashSet<string>() { "ReferenceDefinitionSequence" };
        /// <summary>
        /// Definition sequences take both the definition and the clause category.
        /// </summary>
        private static readonly HashSet<string> DefinitionClauseCategories = new HashSet<string>() { "ReferenceDefinition", "ReferenceClause" };

        /// <summary>
        /// A null preferences value makes GetPrecedingKeywordsPreference return an empty set, so
        /// the triggers stay the shared tree.
        /// </summary>
        public ReferenceDefinitionMatcher(PreferencesPlus preferences)
        {
            this.Preferences = preferences;
        }

        protected override HashSet<string> ApplyGroupSequenceCategories
        {
            get { return GroupSequenceCategories; }
        }

        /// <summary>
        /// The matchers
        /// </summary>
        private static ReferenceDefinitionSequenceMatcher _matchers = null;
        /// <summary>
        /// The text triggers
        /// </summary>
        private static TextTreeNode _textTriggers = null;

        protected override object LockingObject
        {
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
                // Unlike the setter, the getter does not hand back the stored field. It recomputes
                // the triggers on every read and clones again each time the preferences supply
                // keywords.
                return GetTriggers();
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
            var classifier = new HashSet<string>() { "ReferenceDefinitionPrecedingKeyword" };

            foreach (var text in MicroDictionaries.Shared.ReferenceDefinitionPrecedingKeywords)
            {
                // Merges into the static field rather than through TextTriggers, because that
                // getter may return a per-instance clone, and keywords merged into it would not
                // reach the shared tree.
                MergeTriggers(_textTriggers, text, classifier, true, false, true, true, true, false);
            }
        }

        private TextTreeNode GetTriggers()
        {
            var triggers = _textTriggers;

            var precedingKeywords = GetPrecedingKeywordsPreference();
            if (precedingKeywords.Count > 0)
            {
                // Cloning before merging keeps the preference keywords out of the shared static
                // tree.
                triggers = triggers.Clone();

                var classifier = new HashSet<string>() { "ReferenceDefinitionPrecedingKeyword" };

                foreach (var text in precedingKeywords)
                {
                    MergeTriggers(triggers, text, classifier, true, false, true, true, true, false);
                }
            }

            return triggers;
        }

        private HashSet<string> GetPrecedingKeywordsPreference()
        {
            var precedingKeywords = new HashSet<string>();

            List<PreferenceData> datas;
            // Any missing link in this chain leaves the set empty: no preferences, no group map,
            // no REFERENCE_DEFINITION entry, or a null or empty list.
            if (Preferences != null &&
                Preferences.PreferencesByGroupName != null &&
                Preferences.PreferencesByGroupName.TryGetValue(EGroupName.REFERENCE_DEFINITION, out datas) &&
                datas != null &&
                datas.Count > 0)
            {
                foreach (var data in datas)
                {
                    if (data != null && data.PreferenceDataElementsByElementType != null)
                    {
                        foreach (var element in data.PreferenceDataElementsByElementType)
                        {
                            // Only elements of the preceding-keyword type with non-empty text are
                            // kept. The HashSet drops repeats, so if two preference entries both
                            // give "under", it is merged once.
                            if (element.Key == EPreferenceElementType.REFERENCE_DEFINITION_PRECEDING_KEYWORD)
                            {
                                if (!string.IsNullOrEmpty(element.Value))
                                {
                                    precedingKeywords.Add(element.Value);
                                }
                            }
                        }
                    }
                }
            }
            return precedingKeywords;
        }

        /// <summary>
        /// Gets the sequence matchers.
        /// </summary>
        /// <returns></returns>
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // Created on the first read and reused; the static field makes one sequence
                // matcher shared by every instance.
                if (_matchers == null)
                {
                    _matchers = new ReferenceDefinitionSequenceMatcher();
                }

                return _matchers;
            }
        }

        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }

        protected override HashSet<string> ClauseCategories
        {
            get { return DefinitionClauseCategories; }
        }

        #region Inner classes

        /// <summary>
        /// Pattern matches for a sequence of reference words
        /// </summary>
        private class ReferenceDefinitionSequenceMatcher : ReferenceSequenceMatcherBase
        {
            /// <summary>
            /// Gets the patterns.
            /// </summary>
            protected override IEnumerable<string> Patterns
            {
                get
                {
                    // Only Patterns is overridden, so comparer selection is left entirely to
                    // ReferenceSequenceMatcherBase.
                    return MicroDictionaries.Shared.ReferenceDefinitionPatterns;
                }
            }
        }

        #endregion
    }
}
