/*
 * Bundles fifteen result lists: section references in several states, reference clauses,
 * hierarchy, broken and external references, and five kinds of numbering inconsistency. It only
 * holds the lists; no code here fills, reads or links them. Every property follows the same lazy
 * rule. The backing field starts null, the getter creates and stores an empty list on first read,
 * and the setter replaces the field. Callers therefore never receive null, and assigning null
 * resets the list to empty on the next read.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceTypedResults
    {
        #region Fields

        /// <summary>
        /// Backing fields stay null until their property is first read, so an instance with no
        /// results allocates no lists.
        /// </summary>
        private List<TokenResult> _sectionReferences;
        private List<TokenResult> _sectionReferencesTyped;
        private List<TokenResult> _sectionReferencesNotFound;
        private List<TokenResult> _sectionReferencesAmbiguous;
        private List<TokenResult> _sectionReferencesDefinitions;
        private List<TokenResult> _sectionReferencesDefinitionsTyped;
        private List<TokenResult> _referenceClauses;
        private List<TokenResult> _referencesHierarchy;
        private List<TokenResult> _brokenReferences;
        private List<TokenResult> _externalReferences;
        private List<TokenResult> _numberingInconsistentIncompatibleFormat;
        private List<TokenResult> _numberingInconsistentNonStartingValue;
        private List<TokenResult> _numberingInconsistentRepeated;
        private List<TokenResult> _numberingInconsistentOutOfOrder;
        private List<TokenResult> _numberingInconsistentSkippedValue;

        #endregion

        #region Public Properties

        /// <summary>
        /// Reading any property has a side effect: it allocates the list. After that, repeated
        /// reads return the same instance, and additions made through it persist.
        /// </summary>
        public List<TokenResult> SectionReferences
        {
            get { return _sectionReferences ?? (_sectionReferences = new List<TokenResult>()); }
            set { _sectionReferences = value; }
        }

        /// <summary>
        /// This list is independent of SectionReferences; nothing here copies entries from one to
        /// the other.
        /// </summary>
        public List<TokenResult> SectionReferencesTyped
        {
            get { return _sectionReferencesTyped ?? (_sectionReferencesTyped = new List<TokenResult>()); }
            set { _sectionReferencesTyped = value; }
        }

        public List<TokenResult> SectionReferencesNotFound
        {
            get { return _sectionReferencesNotFound ?? (_sectionReferencesNotFound = new List<TokenResult>()); }
            set { _sectionReferencesNotFound = value; }
        }

        public List<TokenResult> SectionReferencesAmbiguous
        {
            get { return _sectionReferencesAmbiguous ?? (_sectionReferencesAmbiguous = new List<TokenResult>()); }
            set { _sectionReferencesAmbiguous = value; }
        }

        /// <summary>
        /// The two definition lists, like the other related pairs, are separate instances.
        /// Replacing one through its setter leaves its partner untouched.
        /// </summary>
        public List<TokenResult> SectionReferencesDefinitions
        {
            get { return _sectionReferencesDefinitions ?? (_sectionReferencesDefinitions = new List<TokenResult>()); }
            set { _sectionReferencesDefinitions = value; }
        }

        public List<TokenResult> SectionReferencesDefinitionsTyped
        {
            get { return _sectionReferencesDefinitionsTyped ?? (_sectionReferencesDefinitionsTyped = new List<TokenResult>()); }
            set { _sectionReferencesDefinitionsTyped = value; }
        }

        public List<TokenResult> ReferenceClauses
        {
            get { return _referenceClauses ?? (_referenceClauses = new List<TokenResult>()); }
            set { _referenceClauses = value; }
        }

        public List<TokenResult> ReferencesHierarchy
        {
            get { return _referencesHierarchy ?? (_referencesHierarchy = new List<TokenResult>()); }
            set { _referencesHierarchy = value; }
        }

        /// <summary>
        /// Assigning one list to two properties makes them alias the same instance, since the
        /// setter stores the reference as given.
        /// </summary>
        public List<TokenResult> BrokenReferences
        {
            get { return _brokenReferences ?? (_brokenReferences = new List<TokenResult>()); }
            set { _brokenReferences = value; }
        }

        public List<TokenResult> ExternalReferences
        {
            get { return _externalReferences ?? (_externalReferences = new List<TokenResult>()); }
            set { _externalReferences = value; }
        }

        /// <summary>
        /// The five numbering lists start empty and independent, so a result that belongs in more
        /// than one must be added to each.
        /// </summary>
        public List<TokenResult> NumberingInconsistentIncompatibleFormat
        {
            get { return _numberingInconsistentIncompatibleFormat ?? (_numberingInconsistentIncompatibleFormat = new List<TokenResult>()); }
            set { _numberingInconsistentIncompatibleFormat = value; }
        }

        public List<TokenResult> NumberingInconsistentNonStartingValue
        {
            get { return _numberingInconsistentNonStartingValue ?? (_numberingInconsistentNonStartingValue = new List<TokenResult>()); }
            set { _numberingInconsistentNonStartingValue = value; }
        }

        public List<TokenResult> NumberingInconsistentRepeated
        {
            get { return _numberingInconsistentRepeated ?? (_numberingInconsistentRepeated = new List<TokenResult>()); }
            set { _numberingInconsistentRepeated = value; }
        }

        public List<TokenResult> NumberingInconsistentOutOfOrder
        {
            get { return _numberingInconsistentOutOfOrder ?? (_numberingInconsistentOutOfOrder = new List<TokenResult>()); }
            set { _numberingInconsistentOutOfOrder = value; }
        }

        public List<TokenResult> NumberingInconsistentSkippedValue
        {
            get { return _numberingInconsistentSkippedValue ?? (_numberingInconsistentSkippedValue = new List<TokenResult>()); }
            set { _numberingInconsistentSkippedValue = value; }
        }

        #endregion
    }
}
