using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    /// <summary>
    /// Searches for text instances of a subject on a provided list of <see cref="ISequentialTokenPlus"/>s.
    /// </summary>
    /// <typeparam name="TSubject">The <see cref="ISubject"/> implementing type being searched on.</typeparam>
    /// <typeparam name="TInstance">The <see cref="ISubjectInstance"/> implementing type being searched for.</typeparam>
    /// <typeparam name="TInstanceCollection">The <see cref="ISubjectInstanceCollection{ISubject,ISubjectInstance}"/> implementing type which will be the container for found instances.</typeparam>
    internal abstract class BaseSubjectInstanceFinder<TSubject, TInstance,TInstanceCollection> : BaseSubjectInstanceFinderCommon<TSubject,TInstance>, ISubjectInstanceFinder<TSubject, TInstance, TInstanceCollection>
        where TSubject : ISubject 
        where TInstance : ISubjectInstance
        where TInstanceCollection : ISubjectInstanceCollection<TSubject,TInstance>
    {
        /// <summary>
        /// Creates an type <see cref="TInstanceCollection"/> of <see cref="ISubjectInstanceCollection&lt;ISubject&gt;" />.
        /// </summary>
        /// <returns>A type of <see cref="TInstanceCollection"/> of <see cref="ISubjectInstanceCollection&lt;ISubject&gt;" />.</returns>
        protected abstract TInstanceCollection CreateInstanceCollection(TSubject subject);

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSubjectInstanceFinder{TSubject,TInstance,TInstanceCollection}" /> class.
        /// </summary>
        /// <param name="documentTokensByText">Maps tokens in a document by text.</param>
        /// <param name="comparer">An <see cref="ITokenEqualityComparer{ISequentialTokenPlus}" /> implementation to use a token comparer.</param>
        /// <param name="skipTokenTextForNormalization"></param>
        internal BaseSubjectInstanceFinder(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = default(ITokenEqualityComparer<ISequentialTokenPlus>),
            Predicate<IToken> skipTokenTextForNormalization = default(Predicate<IToken>))
            : base(documentTokensByText, comparer, skipTokenTextForNormalization)
        {
            // Do nothing
        }

        /// <summary>
        /// Searches a list of words for matching instances of the <paramref name="subject"/>.
        /// </summary>
        /// <param name="subject"><see cref="TSubject" /> instance containing the word list to find on.</param>
        /// <param name="foundInstanceAggregator"><see cref="ISubjectInstanceAggregator{TSubjectDefinition}" /> for aggregating instances found on a specific document section.</param>
        /// <returns>This subject's found instances for a given <paramref name="subject" /> in the document.</returns>
        public virtual TInstanceCollection FindInstances(TSubject subject, ISubjectInstanceAggregator<TSubject> foundInstanceAggregator)
        {
            // Created up front so a null subject or empty FindFormat still yields an empty,
            // non-null collection.
            var instanceCollection = CreateInstanceCollection(subject);

            // Get the starting format
            if (subject != null &&
                subject.FindFormat != null &&
                subject.FindFormat.Any())
            {
                // Wraps a copy of FindFormat in a one-element array, so the loop below runs once
                // and is not affected by later changes to the subject.
                var subjectText = new List<IToken>[]
                {
                    new List<IToken>(subject.FindFormat)
                };

                foreach (var subjectTokens in subjectText)
                {
                    // Throws InvalidOperationException if every FindFormat token is null, even
                    // though Any() passed.
                    var firstToken = subjectTokens.First(token => token != null);
                    // Non-sequential first tokens cannot be extended with Next, so such formats
                    // find nothing.
                    if (firstToken is ISequentialToken)
                    {
                        foreach (var concatenatedStart in CreateStartingConcatenatedForms(subjectTokens))
                        {
                            // The starting sequence grows from x to x y to x y z while each token
                            // may be skipped for normalization.
                            var subjectStartingSequences = concatenatedStart;

                            // Runs at least once per concatenated start, even for a single-token
                            // format.
                            do
                            {
                                // Look for this starting section dictionary entry in the document...
                                foreach (var startingStr in GetPluralPossessiveForms(subject, subjectStartingSequences))
                                {
                                    // Get candidate instances where the text matches the start of the subject.
                                    List<ISequentialTokenPlus> startingCandidates;
                                    // Only document tokens whose text equals a plural or
                                    // possessive form of the start are examined further.
                                    if (DocumentTokensByText.TryGetValue(startingStr, out startingCandidates))
                                    {
                                        if (startingCandidates != null)
                                        {
                                            // Overlapping starting forms can hand the same
                                            // candidates over more than once; duplicates are left
                                            // to the aggregator.
                                            FindSubjectInstancesFromStartingCandidates(subjectTokens, subject, startingCandidates, instanceCollection, foundInstanceAggregator);
                                        }
                                    }
                                }

                                // See if the current token should allow another token to be added to form new combinations (start is x, x y, x y z, etc.)
                                if (!SkipTokenTextForNormalization(subjectStartingSequences))
                                {
                                    // The first token that is not skippable ends the extension of
                                    // this start.
                                    break;
                                }

                                // Null at the end of the format or on a non-sequential token,
                                // which ends the loop.
                                subjectStartingSequences = subjectStartingSequences.Next as ISequentialToken;
                            }
                            while (subjectStartingSequences != null);
                        }
                    }
                }
            }

            // Empty but not null when nothing matched.
            return instanceCollection;
        }

        /// <summary>
        /// For a given subject, searches the provided <see cref="ISequentialTokenPlus"/>s for matching instances 
        /// of this subject in the <see cref="BaseSubjectInstanceFinderCommon{TSubject,TInstance}.DocumentTokensByText"/>.
        /// </summary>
        /// <param name="subjectTokens">A list of <see cref="IToken"/>s representing the subject to search for.</param>
        /// <param name="subject"><see cref="TSubject" /> instance currently being searched.</param>
        /// <param name="startingCandidates">List of possible <paramref name="subjectTokens"/> matches in the <see cref="BaseSubjectInstanceFinderCommon{TSubject,TInstance}.DocumentTokensByText"/>.</param>
        /// <param name="instances"><see cref="TInstanceCollection"/> instances that should be added to once found.</param>
        /// <param name="foundInstanceAggregator"><see cref="ISubjectInstanceAggregator{TSubjectDefinition}" /> for aggregating instances found on a specific document section.</param>
        protected virtual void FindSubjectInstancesFromStartingCandidates(List<IToken> subjectTokens, TSubject subject, List<ISequentialTokenPlus> startingCandidates, TInstanceCollection instances, ISubjectInstanceAggregator<TSubject> foundInstanceAggregator)
        {
            // Each candidate is filtered and matched on its own; a failure does not stop the loop.
            foreach (ISequentialTokenPlus documentToken in startingCandidates)
            {
                // Skip if a document token's category is explicitly specified to be ignored.
                if (documentToken.HasCategory(IgnoredTokenCategories))
                {
                    // Ignored categories are checked first, so the criteria delegate never sees
                    // these tokens.
                    continue;
                }

                // Skip if the document token does not implement a criteria for determining an instance
                if (DocumentTokenMeetsCriteria != null && !DocumentTokenMeetsCriteria(documentToken))
                {
                    // When the delegate is null, no extra criteria apply.
                    continue;
                }

                // Go until either the end of the list of document tokens, or the subject is not found
                ISequentialToken lastDocumentToken;
                // Filled by IsMatch and stored on the instance to record how the matched text
                // differs from the subject.
                InconsistencyKind inconsistencyKind;
                // lastDocumentToken marks the end of the matched span that begins at
                // documentToken.
                if (IsMatch(subjectTokens, documentToken, out lastDocumentToken, out inconsistencyKind))
                {
                    // Null when categorization rejects the match; such matches are dropped.
                    var instance = CreateAndCategorizeInstance(documentToken, lastDocumentToken, subject, inconsistencyKind);

                    // Add the instance to the collection if there is not a duplicate based upon text start and the subject has not been added to the definition document.
                    // (definition documents using regular expressions could have matches on the same instance twice!)
                    if (instance != null)
                    {
                        // Without an aggregator every instance is kept; with one, the aggregator's
                        // refusal also keeps the instance out of this collection.
                        if (foundInstanceAggregator == null ||
                            foundInstanceAggregator.AddInstance(subject, instance))
                        {
                            // Reached only after the aggregator accepts, so the two stores hold
                            // the same instances.
                            instances.Add(instance);
                        }
                    }
                }
            }
        }
    }
}
