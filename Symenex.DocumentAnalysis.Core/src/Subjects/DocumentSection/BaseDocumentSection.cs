using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References.Raw;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.DocumentAnalysis.Core.SectionHeadings;
using Symenex.DocumentAnalysis.Core.SectionHeadings.Cache;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Subjects.DocumentSection
{
    /// <summary>
    /// The base functionality for a document section containing found subject instances.
    /// </summary>
    /// <typeparam name="TSubject">The type of subject storing instances in an implementing type.</typeparam>
    internal abstract class BaseDocumentSection<TSubject>  : ISubjectInstanceAggregator<TSubject>
        where TSubject : ISubject
    {
        /// <summary>
        /// Gets the <see cref="EGroupName"/>.
        /// </summary>
        protected abstract EGroupName ResultGroupNameKind { get; }

        /// <summary>
        /// Gets or sets the container that holds the instances.
        /// </summary>
        protected IDictionary<TSubject, ISubjectInstanceCollection<TSubject>> SubjectInstancesMap { get; set; }

        #region ISubjectInstanceAggregator<TSubject>

        /// <summary>
        /// Aggregates the <paramref name="instance" /> by an implementing <see cref="ISubject" />.
        /// </summary>
        /// <typeparam name="TInstance">The type of <see cref="ISubjectInstance" /> being added.</typeparam>
        /// <param name="subject">The <see cref="TSubject" /> to associate the <paramref name="instance"/> with.</param>
        /// <param name="instance">The <see cref="ISubjectInstance" /> to add.</param>
        /// <returns>
        ///   <c>true</c> if added; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool AddInstance<TInstance>(TSubject subject, TInstance instance) where TInstance : ISubjectInstance
        {
            // Stays false for a null subject or instance, so callers do not also store the
            // instance.
            var retVal = false;

            if (subject != null && instance != null)
            {
                // Get the specific collection instance for the keyword...
                var subjectInstances = GetInstanceCollectionSet(subject);
                // GetInstanceCollectionSet always creates a collection when one is missing, so
                // this check only guards against a null result.
                if (subjectInstances != null)
                {
                    subjectInstances.AddInstance(instance);
                    // Reports success even if the collection ignores the instance.
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets an <see cref="ISubjectInstanceCollection{TSubject}" />.
        /// </summary>
        /// <param name="subject">The <see cref="ISubject" /> being used to key the <see cref="ISubjectInstanceCollection{TSubject}" />.</param>
        /// <returns></returns>
        private ISubjectInstanceCollection<TSubject> GetInstanceCollectionSet(TSubject subject)
        {
            // Both the map and the per-subject collection are created on first use; subject
            // equality comes from TSubject's Equals and GetHashCode.
            ISubjectInstanceCollection<TSubject> retVal;
            (SubjectInstancesMap ?? (SubjectInstancesMap = new Dictionary<TSubject, ISubjectInstanceCollection<TSubject>>())).TryGetValue(subject, out retVal);
            // A key stored with a null value is also replaced with a new collection.
            if (retVal == null)
            {
                retVal = new SubjectInstanceCollection<TSubject>(subject);
                SubjectInstancesMap[subject] = retVal;
            }
            // The same collection is returned for every later call with an equal subject.
            return retVal;
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="DocumentSectionKind"/>
        /// </summary>
        /// <param name="document"></param>
        /// <param name="tokens"></param>
        /// <returns></returns>
        internal static DocumentSectionKind GetTokenDocumentSectionKind(MicroEngineDocument<SequentialTokenPlus> document, IEnumerable<IToken> tokens)
        {
            // A null sequence means Body; an empty one passes a null token on to the overload
            // below.
            return tokens == null
               ? DocumentSectionKind.Body
               : GetTokenDocumentSectionKind(document, tokens.FirstOrDefault() as ISequentialToken);
        }

        /// <summary>
        /// Decides whether a heading may start a keyword-based section; a heading of level -1
        /// always qualifies.
        /// </summary>
        private static bool IsValidDocumentKeywordBasedStartingSection(SectionHeading sectionHeading, ReferencesManager referencesManager)
        {
            // Without a heading the phrase is not accepted as a section start.
            if (sectionHeading != null)
            {
                //  The section heading is indicated by the comparer as generic.
                if (sectionHeading.Level == -1)
                {
                    return true;
                }

                // Only the first token of the heading is used to find its outline reference.
                if (sectionHeading.Count > 0)
                {
                    //  Check the outline reference containing the first token of the heading.
                    ReferenceNode referenceNode =
                        referencesManager?.GetOutlineReferenceContainingToken(sectionHeading[0] as ISequentialTokenPlus)?.Node;
                    // Headings outside any outline reference cannot start a section.
                    if (referenceNode != null)
                    {
                        //  If the reference has "younger" siblings (e.g. the current reference can be skipped)...
                        if (referenceNode.HasYoungerSibling(true))
                        {
                            // A reference with a later sibling that can be skipped is rejected as
                            // a start.
                            return false;
                        }

                        //  If the reference has no children, the next sibling must have a starting value...
                        if (referenceNode.ChildCount == 0)
                        {
                            // Leaf reference: accepted only when the next sibling's reference has
                            // a type with a starting value.
                            ReferenceNode nextSibling = referenceNode.GetSibling(1);
                            return nextSibling?.Reference != null &&
                                   nextSibling.Reference.HasTypeWithStartingValue();
                        }
                    }
                }

                // A reference that has children and no later sibling, or has no reference at all,
                // is rejected.
                return false;
            }

            //  No section heading, match phrase conventionally...
            return false;
        }

        /// <summary>
        /// A section ends only at a heading whose level was set by the comparer.
        /// </summary>
        private static bool IsValidDocumentKeywordBasedEndingSection(SectionHeading sectionHeading)
        {
            return sectionHeading != null && sectionHeading.HasComparerSpecifiedLevel(true);
        }

        /// <summary>
        /// Gets the <see cref="DocumentSectionKind"/>
        /// </summary>
        /// <param name="document"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        internal static DocumentSectionKind GetTokenDocumentSectionKind(MicroEngineDocument<SequentialTokenPlus> document, ISequentialToken token)
        {
            // A null document always yields Body.
            if (document != null)
            {
                //  Apply simple matching of document section headers...
                foreach (DocumentSectionKind documentSectionKind in Enum.GetValues(typeof(DocumentSectionKind)))
                {
                    // Enum order matters: the first kind whose name matches a heading category
                    // wins.
                    if (MicroEngineReferences.GetReferenceHeadingWithCategory(document, token, documentSectionKind.ToString(),
                        SectionHeadingsComparer.ComparerStyle.Any) != null)
                    {
                        return documentSectionKind;
                    }
                }

                //  Apply matching based upon simple logic...
                MicroEngineSectionHeadings.SetNumberBasedSectionHeadingLevels(document);
                // The second pass runs only when no heading category matched in the first, and it
                // again keeps the first kind that matches in enum order.
                foreach (DocumentSectionKind documentSectionKind in Enum.GetValues(typeof(DocumentSectionKind)))
                {
                    if (MicroEngineSectionHeadings.GetContainingSectionHeading(
                        document,
                        token,
                        documentSectionKind.ToString(),
                        IsValidDocumentKeywordBasedStartingSection,
                        IsValidDocumentKeywordBasedEndingSection) != null)
                    {
                        return documentSectionKind;
                    }
                }
            }

            // Body is the fallback when no section kind matches.
            return DocumentSectionKind.Body;
        }
    }
}
