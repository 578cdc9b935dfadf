using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    /// <summary>
    /// Searches for text instances of parent/child subjects on a provided list of <see cref="ISequentialTokenPlus"/>s.
    /// </summary>
    /// <typeparam name="TChild">Type of child of the parent which is being search for.</typeparam>
    /// <typeparam name="TParent">Type of parent which is being search for.</typeparam>
    /// <typeparam name="TInstance">Type of instance being searched for.</typeparam>
    /// <typeparam name="TInstanceCollection">Type of <see cref="ISubjectInstanceCollection{TSubject,TInstance}"/> containing the instances being searched for.</typeparam>
    internal abstract class BaseParentChildSubjectInstanceFinder<TChild, TParent, TInstance, TInstanceCollection> : BaseSubjectInstanceFinderCommon<TParent, TInstance>, IParentChildSubjectInstanceFinder
        <TChild, TParent, TInstance, TInstanceCollection>
        where TChild : ISubject
        where TParent : ISubject
        where TInstance : ISubjectInstance
        where TInstanceCollection : ISubjectInstanceCollection<TChild, TInstance>
    {
        /// <summary>
        /// Creates an type <see cref="TInstanceCollection"/> of <see cref="ISubjectInstanceCollection&lt;ISubject&gt;" />.
        /// </summary>
        /// <returns>A type of <see cref="TInstanceCollection"/> of <see cref="ISubjectInstanceCollection&lt;ISubject&gt;" />.</returns>
        protected abstract TInstanceCollection CreateInstanceCollection(TChild child, TParent parent);

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseParentChildSubjectInstanceFinder{TChild,TParent,TInstance,TInstanceCollection}" /> class.
        /// </summary>
        /// <param name="documentTokensByText">Maps tokens in a document by text.</param>
        /// <param name="comparer">An <see cref="ITokenEqualityComparer{ISequentialTokenPlus}" /> implementation to use a token comparer.</param>
        /// <param name="skipTokenTextForNormalization"></param>
        protected BaseParentChildSubjectInstanceFinder(IReadOnlyDictionary<string, List<ISequentialTokenPlus>> documentTokensByText,
            ITokenEqualityComparer<ISequentialTokenPlus> comparer = default(ITokenEqualityComparer<ISequentialTokenPlus>),
            Predicate<IToken> skipTokenTextForNormalization = default(Predicate<IToken>))
            : base(documentTokensByText, comparer, skipTokenTextForNormalization)
        {
            // Do nothing
        }

        /// <summary>
        /// Searches a list of words for matching instances of the subject.
        /// </summary>
        /// <param name="child"><see cref="TChild" /> instance containing the word list to find on.</param>
        /// <param name="parent"><see cref="TParent" /> instance containing the word list to find on.</param>
        /// <param name="foundInstanceAggregator"><see cref="ISubjectInstanceAggregator{TSubjectDefinition}" /> for aggregating instances found on a specific document section.</param>
        /// <returns>This subject's found instances for a given <paramref name="parent" /> and <paramref name="child" /> in the document.</returns>
        public virtual TInstanceCollection FindInstances(TChild child, TParent parent, ISubjectInstanceAggregator<TParent> foundInstanceAggregator)
        {
            // The collection is created before any checks, so a null child or an empty FindFormat
            // still returns an empty collection rather than null.
            var instanceCollection = CreateInstanceCollection(child, parent);

            // Get the starting format
            if (child != null &&
                child.FindFormat != null &&
                child.FindFormat.Any())
            {
                // A one-element array of lists: the loop below runs exactly once, over a copy of
                // FindFormat, so later changes to the child's format do not affect this search.
                var subjectText = new List<IToken>[]
                {
                    new List<IToken>(child.FindFormat)
                };

                foreach (var subjectTokens in subjectText)
                {
                    // First with a predicate throws InvalidOperationException if every token in
                    // FindFormat is null; Any() above only guarantees the list is non-empty.
                    var firstToken = subjectTokens.First(token => token != null);
                    // Only sequential tokens can be walked with Next, so a format starting with
                    // any other token kind yields no instances.
                    if (firstToken is ISequentialToken)
                    {
                        foreach (var concatenatedStart in CreateStartingConcatenatedForms(subjectTokens))
                        {
                            // Each concatenated start is walked forward one token at a time; the
                            // do-while always tries the first form at least once.
                            var subjectStartingSequences = concatenatedStart;

                            // Lookups repeat for x, then x y, then x y z, but only while
                            // SkipTokenTextForNormalization keeps returning true for the current
                            // token.
                            do
                            {
                                // Look for this starting section dictionary entry in the document...
                                foreach (var startingStr in GetPluralPossessiveForms(parent, subjectStartingSequences))
                                {
                                    // Get candidate instances where the text matches the start of the subject.
                                    List<ISequentialTokenPlus> startingCandidates;
                                    // DocumentTokensByText is keyed by token text, so only
                                    // document positions whose text equals a plural or possessive
                                    // form of the start are tested further.
                                    if (DocumentTokensByText.TryGetValue(startingStr, out startingCandidates))
                                    {
                                        if (startingCandidates != null)
                                        {
                                            // The same document token can be reached from several
                                            // starting forms; the aggregator, when present, is
                                            // what decides whether a repeat is added.
                                            FindSubjectInstancesFromStartingCandidates(subjectTokens, parent, startingCandidates, instanceCollection, foundInstanceAggregator);
                                        }
                                    }
                                }

                                // See if the current token should allow another token to be added to form new combinations (start is x, x y, x y z, etc.)
                                if (!SkipTokenTextForNormalization(subjectStartingSequences))
                                {
                                    // Stops extending the start as soon as a token should not be
                                    // skipped, so at most one extra lookup follows each skippable
                                    // token.
                                    break;
                                }

                                // Becomes null at the end of the format or when Next is not
                                // sequential, which ends the do-while.
                                subjectStartingSequences = subjectStartingSequences.Next as ISequentialToken;
                            }
                            while (subjectStartingSequences != null);
                        }
                    }
                }
            }

            // May be empty, but is never null unless CreateInstanceCollection returns null.
            return instanceCollection;
        }

        /// <summary>
        /// For a given parent, searches the provided <see cref="ISequentialTokenPlus"/>s for matching instances 
        /// of this child in the <see cref="BaseSubjectInstanceFinderCommon{TParent,TInstance}.DocumentTokensByText"/>.
        /// </summary>
        /// <param name="subjectTokens">A list of <see cref="IToken"/>s representing the child to search for.</param>
        /// <param name="parent"><see cref="TParent" /> instance currently being searched.</param>
        /// <param name="startingCandidates">List of possible <paramref name="subjectTokens"/> matches in the <see cref="BaseSubjectInstanceFinderCommon{TParent,TInstance}.DocumentTokensByText"/>.</param>
        /// <param name="instances"><see cref="TInstanceCollection"/> instances that should be added to once found.</param>
        /// <param name="foundInstanceAggregator"><see cref="ISubjectInstanceAggregator{TSubjectDefinition}" /> for aggregating instances found on a specific document section.</param>
        protected virtual void FindSubjectInstancesFromStartingCandidates(List<IToken> subjectTokens, TParent parent, List<ISequentialTokenPlus> startingCandidates, TInstanceCollection instances, ISubjectInstanceAggregator<TParent> foundInstanceAggregator)
        {
            // Candidates are tested independently; one that fails a filter does not stop the
            // others.
            foreach (ISequentialTokenPlus documentToken in startingCandidates)
            {
                // Ignored categories are checked before the optional criteria delegate, so that
                // delegate never sees ignored tokens.
                if (documentToken.HasCategory(IgnoredTokenCategories))
                {
                    continue;
                }

                // A null DocumentTokenMeetsCriteria means every non-ignored candidate is tested.
                if (DocumentTokenMeetsCriteria != null && !DocumentTokenMeetsCriteria(documentToken))
                {
                    continue;
                }

                // Go until either the end of the list of document tokens, or the subject is not found
                ISequentialToken lastDocumentToken;
                // Set by IsMatch and passed on so the created instance records how its text
                // differed from the subject.
                InconsistencyKind inconsistencyKind;
                // On a match, lastDocumentToken ends the matched span that starts at
                // documentToken.
                if (IsMatch(subjectTokens, documentToken, out lastDocumentToken, out inconsistencyKind))
                {
                    // A null result means the match was rejected during categorization and nothing
                    // is recorded.
                    var instance = CreateAndCategorizeInstance(documentToken, lastDocumentToken, parent, inconsistencyKind);

                    // Add the instance to the collection if there is not a duplicate based upon text start and the subject has not been added to the definition document.
                    // (definition documents using regular expressions could have matches on the same instance twice!)
                    if (instance != null)
                    {
                        // With no aggregator the instance is always added; otherwise it is added
                        // only if the aggregator accepts it, keeping the collection and the
                        // section in step.
                        if (foundInstanceAggregator == null ||
                            foundInstanceAggregator.AddInstance(parent, instance))
                        {
                            // Added after the aggregator, so a refused instance appears in neither
                            // place.
                            instances.Add(instance);
                        }
                    }
                }
            }
        }
    }
}
