/*
 * Finds where a reference source points by gathering candidate target references and narrowing
 * them down. The public FindReferenceFromDirections gets candidates from GetReferenceTargets,
 * drops those on the wrong side and may thin them by paragraph distance. It then hands them to a
 * loop that widens a distance limit from Sentence while asking FindReferenceTarget for a match.
 * Term definitions, matching children and section headings act as fallbacks, and helpers judge
 * invalid sources and text. All of it reads the shared ReferencesHierarchy, ReferencesInDocument,
 * ReferencesByStoryLineNumber, ReferencesInDocumentRejected and Shared ignore lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    public partial class ReferencesManager
    {
        #region ReferenceTargetsInSameParagraph

        //Location based
        public References GetReferenceTargetsInParagraph(Int32 storyLineNumber, EStoryType storyTypeFilter = EStoryType.AllStoryTypes)
        {
            // Collects the references on the given story line that are also in ReferencesHierarchy
            // and pass the story type filter, in the order ReferencesByStoryLineNumber keeps them.
            // The result is an empty list, never null, when the line has none.
            References referencesInSequence = new References();

            References referenceList = ReferencesByStoryLineNumber.Get(storyLineNumber);
            if (referenceList != null)
            {
                foreach (Reference referenceInList in referenceList)
                {
                    // Only references already placed in ReferencesHierarchy count as targets;
                    // others on the same story line are skipped.
                    if (ReferencesHierarchy.HasReference(referenceInList))
                    {
                        // AllStoryTypes turns the filter off; any other value keeps only
                        // references of exactly that story type.
                        if (storyTypeFilter == EStoryType.AllStoryTypes || storyTypeFilter == referenceInList.StoryType)
                        {
                            referencesInSequence.Add(referenceInList);
                        }
                    }
                }
            }
            return referencesInSequence;
        }

        //Location based
        public References GetReferenceTargetsInParagraph(ISequentialTokenPlus referenceAnchor, ReferenceNavigation.Direction direction = ReferenceNavigation.Direction.None, Int32 maximumNumberToGet = Int16.MaxValue)
        {
            // Works like the overload above but is keyed by the anchor token's story line. It has
            // no story type filter, an optional side of the anchor and a cap on the count. The
            // result is empty, never null, when nothing qualifies.
            References referencesInSequence = new References();

            References referenceList = ReferencesByStoryLineNumber.Get(referenceAnchor.StoryLineNumber);
            if (referenceList != null)
            {
                foreach (Reference referenceInList in referenceList)
                {
                    if (ReferencesHierarchy.HasReference(referenceInList))
                    {
                        // Sides are decided by Id: Above keeps Ids lower than the anchor's and
                        // Below keeps higher ones. Every other direction, None included, keeps
                        // all, so an item with the anchor's own Id survives only in the default
                        // case.
                        switch (direction)
                        {
                            case ReferenceNavigation.Direction.Above:
                                {
                                    if (referenceInList.Id < referenceAnchor.Id)
                                    {
                                        referencesInSequence.Add(referenceInList);
                                    }
                                }
                                break;
                            case ReferenceNavigation.Direction.Below:
                                {
                                    if (referenceInList.Id > referenceAnchor.Id)
                                    {
                                        referencesInSequence.Add(referenceInList);
                                    }
                                }
                                break;
                            default:
                                referencesInSequence.Add(referenceInList);
                                break;
                        }
                        // The cap is tested only after a hierarchy member is examined. With
                        // maximumNumberToGet 1 the scan stops after the first added item; with 0
                        // it stops after the first hierarchy member even if that one was not
                        // added. The default Int16.MaxValue is 32767.
                        if (referencesInSequence.Count >= maximumNumberToGet)
                        {
                            break;
                        }
                    }
                }
            }
            return referencesInSequence;
        }

        //Location based
        public References GetReferenceTargetsInParagraph(Reference referenceAnchor, ReferenceNavigation.Direction direction = ReferenceNavigation.Direction.None, Int32 maximumNumberToGet = Int16.MaxValue)
        {
            // Locates by the reference's first token. Unlike the other overloads, this one returns
            // null rather than an empty list when the anchor is null.
            if (referenceAnchor != null)
            {
                return GetReferenceTargetsInParagraph(referenceAnchor.FirstToken, direction, maximumNumberToGet);
            }
            return null;
        }

        //Location based
        protected Reference GetFirstReferenceTargetInParagraph(ISequentialTokenPlus tokenPlus)
        {
            if (tokenPlus != null)
            {
                // Direction None with the 32767 cap returns the whole paragraph list, so index 0
                // is the first hierarchy reference on that story line.
                References referencesInSequence = GetReferenceTargetsInParagraph(tokenPlus, ReferenceNavigation.Direction.None, Int16.MaxValue);
                if (referencesInSequence != null && referencesInSequence.Count > 0)
                {
                    return referencesInSequence[0];
                }
            }
            return null;
        }

        //Location based
        protected Reference GetLastReferenceTargetInParagraph(Reference reference)
        {
            // Starts from the given reference, so the reference itself is returned when its
            // paragraph holds no hierarchy references; null comes back only for a null input.
            Reference lastReference = reference;
            if (reference != null)
            {
                // Takes the last item of the full, uncapped paragraph list, which follows the
                // story line's stored order.
                References referencesInSequence = GetReferenceTargetsInParagraph(reference, ReferenceNavigation.Direction.None, Int16.MaxValue);
                if (referencesInSequence != null && referencesInSequence.Count > 0)
                {
                    lastReference = referencesInSequence[referencesInSequence.Count - 1];
                }
            }
            return lastReference;
        }

        #endregion

        #region References and their targets search refinements

        protected ReferenceNavigation.Distance GetDistanceToUse(ReferenceSearchRequest searchRequest, ReferenceNavigation.Distance overrideDistance, out bool wasOverridden)
        {
            // An override wins whenever it is not None, and also when there is no request. With no
            // request and a None override the result is None, still flagged as overridden.
            wasOverridden = false;
            if (searchRequest == null || overrideDistance != ReferenceNavigation.Distance.None)
            {
                wasOverridden = true;
                return overrideDistance;
            }
            return searchRequest.Directions.ReferenceDistance;
        }

        protected ReferenceNavigation.Direction GetDirectionToUse(ReferenceSearchRequest searchRequest, ReferenceNavigation.Direction overrideDirection, out bool wasOverridden)
        {
            wasOverridden = false;
            // A request with Directions.IgnoreDirection set also yields the override value, so a
            // None override then means no direction at all. FindReferenceFromDirections sets that
            // flag when inherited directions filter out every target.
            if (searchRequest == null || searchRequest.Directions.IgnoreDirection || overrideDirection != ReferenceNavigation.Direction.None)
            {
                wasOverridden = true;
                return overrideDirection;
            }
            return searchRequest.Directions.ReferenceDirection;
        }

        protected ReferenceNavigation.Distance GetDistanceThreshold(ReferenceNavigation.Distance currentDistance, bool hasTargetKeyword)
        {
            // Maps the current distance to a ceiling. Sentence stays Sentence. Paragraph stays
            // Paragraph without a target keyword and becomes Page with one. Any other distance
            // gives Sentence without a keyword and Page with one, so Page with no keyword yields
            // Sentence.
            ReferenceNavigation.Distance distanceLimit = ReferenceNavigation.Distance.Sentence;

            switch (currentDistance)
            {
                case ReferenceNavigation.Distance.Sentence:
                    distanceLimit = ReferenceNavigation.Distance.Sentence;
                    break;
                case ReferenceNavigation.Distance.Paragraph:
                    distanceLimit = hasTargetKeyword == false ? ReferenceNavigation.Distance.Paragraph : ReferenceNavigation.Distance.Page;
                    break;
                default:
                    if (hasTargetKeyword)
                    {
                        distanceLimit = ReferenceNavigation.Distance.Page;
                    }
                    break;
            }
            return distanceLimit;
        }

        protected References GetReferenceTargets(Reference referenceToFind, ReferenceSearchRequest searchRequest, bool useKeyword)
        {
            // Tries three sources in order and keeps the first that leaves at least one candidate:
            // the keyword carried by the reference, then the request's keyword, then references
            // whose undecorated number matches. Null is returned for null arguments or when every
            // stage fails and the number lookup returns null.
            References referenceSearchTargets = null;
            if (referenceToFind != null && searchRequest != null)
            {
                // With useKeyword false both keyword stages are skipped and only the number lookup
                // runs.
                if (useKeyword)
                {
                    //Try keyword on reference 
                    if (referenceToFind.HasKeyword())
                    {
                        referenceSearchTargets = GetReferenceTargetsWithKeyword(referenceToFind);
                        // Candidates whose numbers are too far off are pruned first. The
                        // ContainsNumberMatch and RetrievedUsingKeyword flags are set only when
                        // something survives, so an emptied list falls through to the next stage.
                        bool containsNumberMatch = RemoveNonMatchingReferences(referenceSearchTargets, referenceToFind);
                        if (referenceSearchTargets != null && referenceSearchTargets.Count > 0)
                        {
                            referenceSearchTargets.ContainsNumberMatch = containsNumberMatch;
                            referenceSearchTargets.RetrievedUsingKeyword = true;
                        }
                    }

                    if (referenceSearchTargets == null || referenceSearchTargets.Count == 0)
                    {
                        if (!String.IsNullOrEmpty(searchRequest.Keyword))
                        {
                            ReferencesById referenceTargetsFound = GetReferenceTargetsWithKeyword(searchRequest.Keyword);
                            if (referenceTargetsFound != null && referenceTargetsFound.Values.Count > 0)
                            {
                                // The ReferencesById values are wrapped in a References list so
                                // they can be pruned and flagged the same way as in the first
                                // stage.
                                referenceSearchTargets = new References(referenceTargetsFound.Values);
                                bool containsNumberMatch = RemoveNonMatchingReferences(referenceSearchTargets, referenceToFind);
                                if (referenceSearchTargets.Count > 0)
                                {
                                    referenceSearchTargets.ContainsNumberMatch = containsNumberMatch;
                                    referenceSearchTargets.RetrievedUsingKeyword = true;
                                }
                            }
                        }
                    }
                }

                if (referenceSearchTargets == null || referenceSearchTargets.Count == 0)
                {
                    // Reached when keywords were not used or left nothing. These number-based
                    // candidates are marked as a number match without pruning, and that mark is
                    // what lets the range search run for them.
                    referenceSearchTargets = GetReferenceTargetsMatchingUndecoratedNumber(referenceToFind);
                    if (referenceSearchTargets != null)
                    {
                        referenceSearchTargets.ContainsNumberMatch = true;
                    }
                }
            }
            return referenceSearchTargets;
        }

        protected bool RemoveNonMatchingReferences(References references, Reference referenceToFind)
        {
            // Walks from the end so that RemoveAt does not shift items not yet visited. The return
            // value reports whether any candidate compared with the full Number flag, and it is
            // checked for every candidate, including ones removed here.
            Boolean isNumberMatch = false;
            if (references != null && referenceToFind != null)
            {
                for (Int32 referenceIndex = references.Count - 1; referenceIndex >= 0; referenceIndex--)
                {
                    Reference referenceInList = references[referenceIndex];
                    if (referenceInList != null)
                    {
                        Reference.ComparisonResult comparisonResult = referenceInList.CompareTo(referenceToFind, true, true);
                        // A candidate is removed when its number differs from the sought one by 1
                        // or more in absolute value, or when the comparison has neither Number nor
                        // NumberPartial set. GetSmallestDifferenceForInconclusiveFormat supplies
                        // the difference when the sought format is inconclusive. A difference of
                        // 0.5 with NumberPartial set keeps the candidate.
                        if (Math.Abs(referenceToFind.Number.FormatInconclusive == false ? referenceToFind.Number.GetDifference(referenceInList.Number, true, false) : referenceToFind.Number.GetSmallestDifferenceForInconclusiveFormat(referenceInList.Number)) >= 1M ||
                            (comparisonResult & (Reference.ComparisonResult.NumberPartial | Reference.ComparisonResult.Number)) == 0)
                        {
                            references.RemoveAt(referenceIndex);
                        }

                        if ((comparisonResult & Reference.ComparisonResult.Number) > 0)
                        {
                            isNumberMatch = true;
                        }
                    }
                }
            }
            return isNumberMatch;
        }

        protected Int32 FilterReferencesBasedOnDirection(References references, Reference referenceToFind, ReferenceNavigation.Direction direction)
        {
            // Removes candidates on the wrong side of the sought reference by Id and returns how
            // many went. Above removes Ids at or after the sought one, Below removes Ids at or
            // before it, and other directions remove nothing. The backward walk keeps removals
            // from skipping items.
            Int32 removeCount = 0;
            if (references != null && referenceToFind != null && direction != ReferenceNavigation.Direction.None)
            {
                for (Int32 referenceIndex = references.Count - 1; referenceIndex >= 0; referenceIndex--)
                {
                    Reference referenceInList = references[referenceIndex];
                    if (referenceInList != null)
                    {
                        switch (direction)
                        {
                            case ReferenceNavigation.Direction.Above:
                                {
                                    if (referenceInList.Id >= referenceToFind.Id)
                                    {
                                        references.RemoveAt(referenceIndex);
                                        removeCount++;
                                    }
                                }
                                break;
                            case ReferenceNavigation.Direction.Below:
                                {
                                    if (referenceInList.Id <= referenceToFind.Id)
                                    {
                                        references.RemoveAt(referenceIndex);
                                        removeCount++;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            return removeCount;
        }

        protected References GetMatchingChildren(Reference parentReference, Reference referenceToFind, Boolean requireFormatMatch)
        {
            // Asks the parent's node for matches of the sought reference, using format plus number
            // or number alone, and keeps only results without a keyword. Returns null when the
            // parent has no node or nothing is found.
            References matchingChildren = null;
            if (parentReference != null && parentReference.Node != null && referenceToFind != null)
            {
                // The criteria is passed by ref, so FindReference may change it.
                // MeetsKeywordCriteria is set before every call so each search uses
                // MeetsKeywordOrSubstitutionCriteria.
                ReferenceSearchCriteria matchCriteria = MatchingChildFormatAndNumber;
                if (!requireFormatMatch)
                {
                    matchCriteria = MatchingChildNumber;
                }

                matchCriteria.MeetsKeywordCriteria = MeetsKeywordOrSubstitutionCriteria;
                ReferenceSearchResult searchResult = parentReference.Node.FindReference(referenceToFind, ref matchCriteria);
                if (searchResult != null && searchResult.TargetFound)
                {
                    matchingChildren = searchResult.GetReferences(Reference.HasNoKeyword);
                }
            }

            return matchingChildren;
        }

        protected Int32 UpdateWithMatchingChildren(References references, Reference referenceToMatch)
        {
            // Splices each candidate's matching children directly after it and returns the total
            // added. The backward walk keeps this working because inserting after index i only
            // moves items already visited. For example, with B having b1 and b2 and A having a1,
            // [A, B] becomes [A, B, b1, b2], then [A, a1, B, b1, b2], returning 3.
            Int32 newCount = 0;
            if (references != null)
            {
                // Computed once, so every candidate is matched with the same choice of
                // format-and-number or number-only criteria.
                Boolean doFormatMatch = TargetFormatExists(referenceToMatch);
                for (Int32 referenceIndex = references.Count - 1; referenceIndex >= 0; referenceIndex--)
                {
                    Reference referenceInList = references[referenceIndex];
                    if (referenceInList != null && referenceInList.Node != null)
                    {
                        References matchingChildren = GetMatchingChildren(referenceInList, referenceToMatch, doFormatMatch);
                        if (matchingChildren != null && matchingChildren.Count > 0)
                        {
                            if (referenceIndex == references.Count - 1)
                            {
                                //Reference is last in list, add to end (else it screws up the loop)
                                references.AddRange(matchingChildren);
                            }
                            else
                            {
                                //Insert child following parent
                                references.InsertRange(referenceIndex + 1, matchingChildren);
                            }

                            // The count grows only when children were found. A return of 0 tells
                            // FindReferenceFromDirections not to repeat its search.
                            newCount += matchingChildren.Count;

                            //
                            //Conform result to results not gotten through keywords
                            //    This is necessary because at this point the references are completely indifferent based on how
                            //    the reference targets were retrived. This is not the ideal place to do the conformance, but
                            //    this functionality was added late in the development process, thus a lack of a sufficient place,
                            //    but seeing as where the code resides currently seems to be an integral location in the
                            //    reference resolution algorithm, we will make it work.
                            //
                            references.RetrievedUsingKeyword = false;
                            references.RetrievedUsingKeywordSpecified = false;
                        }
                    }
                }
            }
            return newCount;
        }

        protected Tuple<Reference, Reference> GetEnclosingReferenceTargets(Reference referenceAnchor)
        {
            // Returns, as Item1 and Item2, the nearest hierarchy references before and after the
            // anchor in document order. Either item is null when none lies on the anchor's story
            // line, and the tuple itself is null only for a null anchor.
            Tuple<Reference, Reference> enclosingReferences = null;
            if (referenceAnchor is Reference)
            {
                Reference referenceAbove = null;
                Reference referenceBelow = null;
                Int32 currentIndex = ReferencesInDocument.GetIndex(referenceAnchor);
                if (currentIndex != -1)
                {
                    // Stops at the first reference on another story line, so the search never
                    // leaves the anchor's paragraph. References not in the hierarchy are stepped
                    // over.
                    for (Int32 referenceIndex = currentIndex - 1; referenceIndex >= 0; referenceIndex--)
                    {
                        Reference reference = ReferencesInDocument.GetAt(referenceIndex);
                        if (reference.StoryLineNumber != referenceAnchor.StoryLineNumber)
                        {
                            break;
                        }
                        if (ReferencesHierarchy.HasReference(reference))
                        {
                            referenceAbove = reference;
                            break;
                        }
                    }
                }

                // When the anchor is not in ReferencesInDocument (index -1), the upward scan is
                // skipped and this scan starts at index 0.
                for (Int32 referenceIndex = currentIndex + 1; referenceIndex < ReferencesInDocument.Count; referenceIndex++)
                {
                    Reference reference = ReferencesInDocument.GetAt(referenceIndex);
                    if (reference.StoryLineNumber != referenceAnchor.StoryLineNumber)
                    {
                        break;
                    }
                    if (ReferencesHierarchy.HasReference(reference))
                    {
                        referenceBelow = reference;
                        break;
                    }
                }
                enclosingReferences = new Tuple<Reference, Reference>(referenceAbove, referenceBelow);
            }
            return enclosingReferences;
        }

        protected Boolean IsBetweenReferenceTargets(Tuple<Reference, Reference> enclosingReferences, TokenGroup<ISequentialTokenPlus> tokenGroup)
        {
            // Uses strict Id comparisons, with a null bound meaning that side is open. With bounds
            // 10 and 20, a group Id of 15 lies between them while 10 or 20 does not. Null
            // arguments give false.
            if (enclosingReferences != null && tokenGroup != null)
            {
                if (enclosingReferences.Item1 == null || enclosingReferences.Item1.Id < tokenGroup.Id)
                {
                    if (enclosingReferences.Item2 == null || tokenGroup.Id < enclosingReferences.Item2.Id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
        #region Specialized Finding Methods

        public ReferenceSearchResult FindTermDefinitionReference(Reference referenceToFind, Boolean requireFormatMatch)
        {
            // Gathers term definition targets, first with the flag true and, if that yields none,
            // with false. It then collects each target node's matches into one result. The result
            // is null when no target list comes back, and empty when targets exist but none match.
            ReferenceSearchResult searchResult = null;
            if (referenceToFind != null)
            {
                List<Reference> termDefinitionTargets = GetTermDefinitionTargets(referenceToFind, true);
                if (termDefinitionTargets == null || termDefinitionTargets.Count == 0)
                {
                    termDefinitionTargets = GetTermDefinitionTargets(referenceToFind, false);
                }

                if (termDefinitionTargets != null)
                {
                    searchResult = new ReferenceSearchResult(referenceToFind);
                    foreach (Reference referenceInList in termDefinitionTargets)
                    {
                        // Uses format-and-number criteria when a format match is required and
                        // number-only otherwise. The keyword check is set on each pass because the
                        // criteria is passed by ref.
                        ReferenceSearchCriteria matchCriteria = MatchingFormatAndNumber;
                        if (!requireFormatMatch)
                        {
                            matchCriteria = MatchingNumber;
                        }

                        matchCriteria.MeetsKeywordCriteria = MeetsKeywordOrSubstitutionCriteria;
                        ReferenceSearchResult termsSearchResult = referenceInList.Node.FindReference(referenceToFind, ref matchCriteria);
                        if (termsSearchResult != null && termsSearchResult.Count > 0)
                        {
                            searchResult.Add(termsSearchResult);
                        }
                    }
                }
            }
            return searchResult;
        }

        public ReferenceSearchResult FindTermDefinitionReference(Reference referenceToFind)
        {
            // Requires a format match only when TargetFormatExists returns true for the sought
            // reference.
            return FindTermDefinitionReference(referenceToFind, TargetFormatExists(referenceToFind));
        }

        private Boolean PreFilterReferenceTargetsBasedOnDistance(Reference referenceToFind, ReferenceSearchRequest searchRequest, ReferenceNavigation.Direction directionOverride, References referenceSearchTargets)
        {
            // Runs only for a CurrentLocation direction taken from the request itself, not from an
            // override or an IgnoreDirection request. Otherwise it returns false and leaves the
            // list alone.
            Boolean wasUpdated = false;
            bool wasDirectionOverridden;
            ReferenceNavigation.Direction direction = GetDirectionToUse(searchRequest, directionOverride, out wasDirectionOverridden);

            if (!wasDirectionOverridden && direction == ReferenceNavigation.Direction.CurrentLocation)
            {
                //
                //    Determine the new minimum distance to sift for a match using 
                //    the returned reference targets. The point of this is that if
                //    there are several reference targets close to each other and
                //    a match is not found in the closest,
                //
                //    This is used to mitigate ambigouity created by multiple targets
                //    by limiting the range of target references that are searched
                //    based on how close they are to the reference targets.
                //
                Reference referenceAnchor = null;
                Int32 minimumTokenOffset = Int32.MaxValue;
                // The range search runs on a copy whose keyword flag is cleared, so the original
                // keeps its own flag. The anchor and offset it fills in are not used afterward.
                References keywordlessSearchTargets = referenceSearchTargets.GetCopy();
                keywordlessSearchTargets.RetrievedUsingKeyword = false; //Make sure
                References updatedReferenceSearchTargets = FindReferenceTargetsWithinRange(keywordlessSearchTargets, referenceToFind, ReferenceNavigation.Distance.Paragraph, ReferenceNavigation.Direction.None, ref referenceAnchor, ref minimumTokenOffset);
                // The list is replaced in place only when the paragraph search kept some, but
                // fewer, targets, e.g. 5 narrowed to 2. A result of 0 or all 5 leaves the original
                // untouched, so an ambiguous list is never turned into an empty one.
                if (updatedReferenceSearchTargets != null && updatedReferenceSearchTargets.Count > 0 && updatedReferenceSearchTargets.Count < referenceSearchTargets.Count)
                {
                    referenceSearchTargets.Clear();
                    referenceSearchTargets.AddRange(updatedReferenceSearchTargets);
                    wasUpdated = true;
                }
            }
            return wasUpdated;
        }

        public ReferenceSearchResult FindReferenceFromDirections(Reference referenceToFind, ReferenceSearchRequest searchRequest, ReferenceNavigation.Distance distanceOverride = ReferenceNavigation.Distance.None, ReferenceNavigation.Direction directionOverride = ReferenceNavigation.Direction.None, Boolean useKeyword = true)
        {
            // Stays null when the arguments are null or no search step below runs.
            ReferenceSearchResult searchResult = null;
            if (referenceToFind != null && searchRequest != null)
            {
                References referenceSearchTargets = GetReferenceTargets(referenceToFind, searchRequest, useKeyword);
                // Recorded before direction filtering, so the retry below can tell that targets
                // existed and the direction removed all of them.
                Int32 inititialReferenceSearchTargetCount = 0;
                if (referenceSearchTargets != null)
                {
                    inititialReferenceSearchTargetCount = referenceSearchTargets.Count;
                }
                // Uses the request's own direction and ignores both the override and
                // IgnoreDirection.
                FilterReferencesBasedOnDirection(referenceSearchTargets, referenceToFind, searchRequest.Directions.ReferenceDirection);

                //
                //Ajust reference search targets if keyword was used and there are multiple targets
                //     This will mitigate/resolve the ambiguity by reducing the set of targets
                //     to be closser to the current reference source location.
                //
                if (referenceSearchTargets != null && referenceSearchTargets.RetrievedUsingKeyword && referenceSearchTargets.Count > 1)
                {
                    // Only keyword-retrieved lists with more than one candidate are thinned; a
                    // single target is kept as is.
                    PreFilterReferenceTargetsBasedOnDistance(referenceToFind, searchRequest, directionOverride, referenceSearchTargets);
                }

                // When directions were inherited and filtering left nothing, candidates are
                // rebuilt without direction filtering. IgnoreDirection is also set on the request
                // itself, so later direction lookups for this request return the override instead.
                if (searchRequest.DirectionsInherited && inititialReferenceSearchTargetCount > 0 && referenceSearchTargets != null && referenceSearchTargets.Count == 0)
                {
                    referenceSearchTargets = GetReferenceTargets(referenceToFind, searchRequest, useKeyword);
                    searchRequest.Directions.IgnoreDirection = true;
                }

                if (referenceSearchTargets != null && referenceSearchTargets.Count > 0)
                {
                    if (referenceSearchTargets.ContainsNumberMatch) //Don't even try if there isnt a number match
                    {
                        searchResult = FindReferenceFromDirections(referenceSearchTargets, referenceToFind, searchRequest, distanceOverride: distanceOverride, directionOverride: directionOverride);
                    }

                    //
                    //Resolve potential sub-reference
                    //    Targets were retrieved using keywords but no target was found
                    //      - Look for matching children in the references that matched for keyword
                    //
                    if (referenceSearchTargets.RetrievedUsingKeywords && !ReferenceTargetWasFound(searchResult, searchRequest, considerAmbiguousAsFound: true))
                    {
                        // Children are spliced into a separate References built from the
                        // candidates. The repeat search passes direction None, so the request's
                        // own direction applies unless IgnoreDirection is set.
                        References updatedReferenceSearchTargets = new References(referenceSearchTargets);
                        if (UpdateWithMatchingChildren(updatedReferenceSearchTargets, referenceToFind) > 0)
                        {
                            searchResult = FindReferenceFromDirections(updatedReferenceSearchTargets, referenceToFind, searchRequest, distanceOverride: distanceOverride, directionOverride: ReferenceNavigation.Direction.None);
                        }
                    }
                }
            }
            return searchResult;
        }

        public ReferenceSearchResult FindReferenceInParagraph(Reference referenceToFind)
        {
            //Create request to find reference as a child
            ReferenceSearchRequest searchRequest = new ReferenceSearchRequest(referenceToFind)
            {
                Directions =
                {
                    ReferenceDistance = ReferenceNavigation.Distance.Paragraph
                }
            };
            // Passing a non-None distance marks the distance as overridden, which limits the range
            // loop to one pass. No direction override is given, so the request's direction
            // applies.
            return FindReferenceFromDirections(referenceToFind, searchRequest, ReferenceNavigation.Distance.Paragraph, ReferenceNavigation.Direction.None);
        }

        #endregion
        #region Reference Targets Search

        protected Boolean HasFormatOrCommonFormatBeenEncountered(Reference referenceToFind, Reference referenceLimit)
        {
            // Asks the limiting reference's node whether it has children in the sought format, or
            // in a common format when the sought number's format is inconclusive. Returns false
            // for null arguments; a non-null referenceLimit is read through its Node.
            Boolean hasFormatOrCommonFormatBeenEncountered = false;
            if (referenceToFind != null && referenceLimit != null)
            {
                if (referenceToFind.Number.FormatInconclusive == false)
                {
                    hasFormatOrCommonFormatBeenEncountered = referenceLimit.Node.HasChildrenWithFormat(referenceToFind);
                }
                else
                {
                    hasFormatOrCommonFormatBeenEncountered = referenceLimit.Node.HasChildrenWithCommonFormat(referenceToFind);
                }
            }
            return hasFormatOrCommonFormatBeenEncountered;
        }

        protected Boolean SearchLimitExceeded(References referenceSearchTargets, Reference referenceToFind, Reference referenceLimit, Boolean referenceCascadingFormat)
        {
            // The limit is never exceeded for a single candidate or null arguments. With a
            // cascading numbering format and a limit node that has cascading child formats, the
            // limit is ignored and false is returned. Otherwise it is exceeded only when the limit
            // has a keyword and a format different from the sought one, compared ignoring case.
            if (referenceSearchTargets != null && referenceToFind != null && referenceLimit != null && referenceSearchTargets.Count != 1)
            {
                Boolean limitExceeded = false;
                if (referenceCascadingFormat)
                {
                    limitExceeded = referenceLimit.Node.HasCascadingChildFormats; //Cascading child formats, so limit doesn't matter
                }

                if (!limitExceeded)
                {
                    if (referenceLimit.HasKeyword())
                    {
                        if (!referenceLimit.HasSameFormat(referenceToFind, true, false, StringComparison.OrdinalIgnoreCase))
                        {
                            //Keyword limit doesn't match
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        protected ReferenceSearchResult FindReferenceFromDirections(References referenceSearchTargets, Reference referenceToFind, ReferenceSearchRequest searchRequest, ReferenceNavigation.Distance distanceOverride = ReferenceNavigation.Distance.None, ReferenceNavigation.Direction directionOverride = ReferenceNavigation.Direction.None)
        {
            // Runs the widening range search over candidates already gathered. Returns the last
            // result from FindReferenceTarget, or null when no pass found candidates in range.
            ReferenceSearchResult searchResult = null;

            if (referenceToFind != null && searchRequest != null)
            {
                Boolean wasDistanceOverridden;
                ReferenceNavigation.Distance distance = GetDistanceToUse(searchRequest, distanceOverride, out wasDistanceOverridden);

                Boolean wasDirectionOverridden;
                ReferenceNavigation.Direction direction = GetDirectionToUse(searchRequest, directionOverride, out wasDirectionOverridden);

                if (referenceSearchTargets != null && referenceSearchTargets.Count > 0)
                {
                    // Every search starts at Sentence range and may normally widen up to Page. The
                    // loop condition relies on the declared order of ReferenceNavigation.Distance.
                    ReferenceNavigation.Distance distanceLimit = ReferenceNavigation.Distance.Sentence;
                    ReferenceNavigation.Distance distanceMaximum = ReferenceNavigation.Distance.Page;
                    if (wasDistanceOverridden)
                    {
                        // With an overridden distance, the loop always stops after its first pass,
                        // at the Sentence limit, because of the Specified check below.
                        distanceMaximum = ReferenceNavigation.Distance.Specified;
                    }

                    Reference referenceAnchor = null;
                    Boolean hasFormatOrCommonFormatBeenEncountered = false;
                    // A cascading numbering format lets SearchLimitExceeded ignore a limiting
                    // reference whose node has cascading child formats.
                    Boolean isCascadingNumberingFormat = ReferencesHierarchy.CascadingNumberingFormats.Contains(referenceToFind.Number.FormatPrimitive);
                    // The anchor and offset are passed by ref on every pass. Whatever
                    // FindReferenceTargetsWithinRange stores in them carries into the next pass
                    // and into the limit checks below.
                    Int32 minimumTokenOffset = Int32.MaxValue;
                    Int32 tryCount = 0;

                    do
                    {
                        // Each pass asks for candidates within the current limit and direction; an
                        // empty answer goes straight to the stop checks.
                        References directionFilteredReferences = FindReferenceTargetsWithinRange(referenceSearchTargets, referenceToFind, distanceLimit, direction, ref referenceAnchor, ref minimumTokenOffset);
                        if (directionFilteredReferences != null && directionFilteredReferences.Count > 0)
                        {
                            searchResult = FindReferenceTarget(directionFilteredReferences, referenceToFind, searchRequest.Keyword);
                            // An ambiguous result also ends the search, as does a pass that
                            // reports its full range used.
                            if (ReferenceTargetWasFound(searchResult, searchRequest, considerAmbiguousAsFound: true) || directionFilteredReferences.FullRangeUsed)
                            {
                                break;
                            }
                        }

                        //Stop if distance limit was only 1 unit (ex: sentence)
                        if (distanceMaximum == ReferenceNavigation.Distance.Specified)
                        {
                            break;
                        }

                        //Determine the reference format or its common format has been encountered
                        if (!hasFormatOrCommonFormatBeenEncountered)
                        {
                            // Latched: once the sought format has been seen under the anchor, it
                            // is not checked again on later passes.
                            hasFormatOrCommonFormatBeenEncountered = HasFormatOrCommonFormatBeenEncountered(referenceToFind, referenceAnchor);
                        }

                        //See if we've gone too far away from the limiting reference
                        if (hasFormatOrCommonFormatBeenEncountered && SearchLimitExceeded(referenceSearchTargets, referenceToFind, referenceAnchor, isCascadingNumberingFormat))
                        {
                            // SearchLimitExceeded is consulted only after the sought format has
                            // been seen under the anchor.
                            break;
                        }

                        //
                        //Expand distance limit
                        //
                        if (distanceLimit < ReferenceNavigation.Distance.Paragraph || (distanceLimit >= ReferenceNavigation.Distance.Paragraph && referenceAnchor == null))
                        {
                            // The limit widens freely up to Paragraph. From Paragraph on it widens
                            // only while no anchor has been found, so once an anchor exists the
                            // same limit is tried again.
                            distanceLimit = ReferenceNavigation.IncrementSearchDistance(distanceLimit);
                        }

                        // With counting from 0 and the check made before the increment, the loop
                        // stops at its 502nd pass at most.
                        if (tryCount > 500) break; //Should be enough to cover down from page level to the document level.
                        tryCount++;
                    }
                    while (distanceLimit <= distanceMaximum && distanceLimit != ReferenceNavigation.Distance.Document);
                }
            }
            return searchResult;
        }

        protected Boolean IsInvalidResultOrPreviousResult(ReferenceSearchResult searchResult, ReferenceSearchResult previousSearchResult)
        {
            // Returns true when the source is already rejected, when a PreviousAsParent request
            // follows a result judged Invalid, or when any reference on a ContextPath request's
            // path is rejected. previousSearchResult only matters for PreviousAsParent.
            if (searchResult != null && ReferencesInDocumentRejected.Get(searchResult.ReferenceToFind) != null)
            {
                return true;
            }

            if (searchResult != null && searchResult.SearchRequest != null)
            {
                switch (searchResult.SearchRequest.Type)
                {
                    case ReferenceSearchRequest.SearchType.PreviousAsParent:
                        {
                            if (previousSearchResult != null && previousSearchResult.OverallResult == ReferenceSearchResult.Result.Invalid)
                            {
                                return true;
                            }
                        }
                        break;
                    case ReferenceSearchRequest.SearchType.ContextPath:
                        {
                            if (searchResult.SearchRequest.ContextPath != null)
                            {
                                foreach (Reference contextReference in searchResult.SearchRequest.ContextPath)
                                {
                                    if (ReferencesInDocumentRejected.Get(contextReference) != null)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        break;
                }

            }

            return false;
        }

        protected Boolean DoesTextContainIgnoredText(String sequenceText)
        {
            // String.Contains here is an ordinal, case-sensitive substring test. Empty entries are
            // skipped because every string contains the empty string, which would mark all text as
            // ignored.
            if (String.IsNullOrEmpty(sequenceText) == false && Shared.ReferenceNotFoundIgnoredTextContains.Count > 0)
            {
                foreach (String contains in Shared.ReferenceNotFoundIgnoredTextContains)
                {
                    if (!String.IsNullOrEmpty(contains) && sequenceText.Contains(contains))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected Boolean IsTextInvalid(String text)
        {
            // Text is invalid when it contains any ignored substring or equals an entry in the
            // exact ignored list. Null or empty text is never invalid.
            Boolean isInvalid = false;
            if (!String.IsNullOrEmpty(text))
            {
                if (Shared.ReferenceNotFoundIgnoredTextContains.Count > 0 || Shared.ReferenceNotFoundIgnoredText.Count > 0)
                {
                    isInvalid = DoesTextContainIgnoredText(text);
                    if (!isInvalid && Shared.ReferenceNotFoundIgnoredText.Count > 0)
                    {
                        isInvalid = Shared.ReferenceNotFoundIgnoredText.Contains(text);
                    }
                }
            }
            return isInvalid;
        }

        protected Boolean IsReferenceTextInvalidIfFormatNonexistent(Reference reference)
        {
            // Applies only when no target with the reference's format exists. In that case, a
            // Description found in the no-matching-format list marks the reference invalid.
            Boolean isInvalid = false;
            if (reference != null && !String.IsNullOrEmpty(reference.Description))
            {
                if (Shared.ReferenceNotFoundWithNoMatchingFormatIgnoredText.Count > 0 || Shared.ReferenceNotFoundWithNoMatchingFormatIgnoredText.Count > 0)
                {
                    if (TargetFormatExists(reference) == false && Shared.ReferenceNotFoundWithNoMatchingFormatIgnoredText.Count > 0)
                    {
                        isInvalid = Shared.ReferenceNotFoundWithNoMatchingFormatIgnoredText.Contains(reference.Description);
                    }
                }
            }
            return isInvalid;
        }

        protected Boolean DoesSequenceHaveInvalidText(ReferenceSearchResult searchResult, ReferenceSearchResult previousSearchResult)
        {
            Boolean isInvalid = false;
            // Only the end of a PreviousAsParent sequence is checked. Its tokens are joined with
            // spaces and tested against the ignored text lists.
            if (searchResult != null && searchResult.SearchRequest != null && searchResult.SearchRequest.IsSequenceEnd && searchResult.SearchRequest.Type == ReferenceSearchRequest.SearchType.PreviousAsParent)
            {
                IList<ISequentialTokenPlus> tokenList = GetReferenceSequenceTokens(searchResult.SearchRequest, false);
                if (tokenList != null)
                {
                    String tokenText = TokenHelper.GetCombinedText(tokenList, " ", null, null, true, true, null, false);
                    isInvalid = IsTextInvalid(tokenText);
                }
            }
            return isInvalid;
        }

        protected Boolean DoesReferenceHaveInvalidText(ReferenceSearchResult searchResult, ReferenceSearchResult previousSearchResult)
        {
            Boolean isInvalid = false;
            // Tests the sought reference's Description against the ignored substring and exact
            // lists; an empty Description is never invalid.
            if (searchResult != null && searchResult.SearchRequest != null && searchResult.ReferenceToFind.Description != null)
            {
                if (Shared.ReferenceNotFoundIgnoredTextContains.Count > 0 || Shared.ReferenceNotFoundIgnoredText.Count > 0)
                {
                    if (String.IsNullOrEmpty(searchResult.ReferenceToFind.Description) == false)
                    {
                        isInvalid = IsTextInvalid(searchResult.ReferenceToFind.Description);
                    }
                }
            }
            return isInvalid;
        }

        private ReferenceSearchResult SearchTermDefinitions(Reference referenceToFind, ReferenceSearchRequest searchRequest, ReferenceSearchResult searchResult, Boolean addToExistingResults, Boolean alwaysSearch, Boolean searchIfNotFound, Boolean searchIfAmbiguous)
        {
            // Runs a term-definition search, without requiring a format match, when told to
            // always, when the current result is not found, or when it is ambiguous. A term hit
            // replaces the current result unless adding was requested and a current result exists.
            // When the term search finds nothing, the current result comes back unchanged.
            if (referenceToFind != null)
            {
                // Holds the negation of ReferenceTargetWasFound, so it is true when the result
                // does not count as found, with ambiguous counting as found.
                Boolean targetWasFound = !ReferenceTargetWasFound(searchResult, searchRequest, true);
                Boolean resultsAreAmbiguous = SearchResultsAreAmbiguous(searchResult);

                // && binds tighter than ||, so this reads: always, or (searchIfNotFound and not
                // found), or (ambiguous and searchIfAmbiguous).
                if (alwaysSearch || searchIfNotFound && targetWasFound || resultsAreAmbiguous && searchIfAmbiguous)
                {
                    ReferenceSearchResult termSearchResult = FindTermDefinitionReference(referenceToFind, requireFormatMatch: false);
                    if (ReferenceTargetWasFound(termSearchResult, searchRequest, true))
                    {
                        if (!addToExistingResults || searchResult == null)
                        {
                            return termSearchResult;
                        }
                        searchResult.Add(termSearchResult);
                    }
                }
            }
            return searchResult;
        }

        protected ReferenceSearchResult FindReferenceFromDirections(Reference referenceToFind, ReferenceSearchRequest searchRequest, Boolean searchTermDefinitionsIfAmbiguous, Boolean searchTermDefinitionsIfNotFound)
        {
            // Searches with keywords first, then without them unless the reference needs a
            // keyword. Term definitions are the final fallback when the result is missing or
            // ambiguous. Both overrides are None, so the request's distance and direction apply.
            ReferenceSearchResult searchResult = null;
            if (referenceToFind != null && searchRequest != null)
            {
                searchResult = FindReferenceFromDirections(referenceToFind, searchRequest, ReferenceNavigation.Distance.None, ReferenceNavigation.Direction.None, useKeyword: true);
                if (!ReferenceTargetWasFound(searchResult, searchRequest, considerAmbiguousAsFound: true) && !IsReferenceWithRequiredKeyword(referenceToFind, searchRequest))
                {
                    searchResult = FindReferenceFromDirections(referenceToFind, searchRequest, ReferenceNavigation.Distance.None, ReferenceNavigation.Direction.None, useKeyword: false);
                }

                searchResult = SearchTermDefinitions(referenceToFind, searchRequest, searchResult, addToExistingResults: false, alwaysSearch: false, searchIfNotFound: true, searchIfAmbiguous: true);
            }
            return searchResult;
        }

        protected ReferenceSearchResult FindReferenceFromInsufficientDirections(Reference referenceToFind, ReferenceSearchRequest searchRequest)
        {
            ReferenceSearchResult searchResult = null;
            if (referenceToFind != null && searchRequest != null)
            {
                // Reference indicator keywords in the cluster allow a keyword search under a
                // Sentence distance override, which makes a single range pass.
                if (referenceToFind.Cluster != null && referenceToFind.Cluster.ReferenceIndicatorKeywordsFound == true)
                {
                    searchResult = FindReferenceFromDirections(referenceToFind, searchRequest, ReferenceNavigation.Distance.Sentence, ReferenceNavigation.Direction.None, useKeyword: true);
                }

                // For a lone reference, or one with no cluster, term definitions are always
                // searched, and a term hit replaces the result from above.
                if (referenceToFind.Cluster == null || referenceToFind.Cluster.IsSingleReference())
                {
                    searchResult = SearchTermDefinitions(referenceToFind, searchRequest, searchResult, addToExistingResults: false, alwaysSearch: true, searchIfNotFound: false, searchIfAmbiguous: false);
                }
            }
            return searchResult;
        }

        #endregion

        #region Miscellaneous (Section Headings)

        protected Boolean MeetsCriteriaForSectionHeadingBasedMatch(Reference referenceTarget, Reference referenceSource)
        {
            // Returns false only when the source and the target both require a keyword and the
            // target has one; any other combination allows a section heading match.
            if (referenceTarget != null && referenceSource != null)
            {
                //
                //Section Headings - match with terms where there is no keyword and it is not a term definition

                if ((referenceSource.KeywordIsRequired == false || referenceTarget.KeywordIsRequired == false || referenceTarget.HasKeyword() == false))
                {
                    return true;
                }
            }
            return false;
        }

        protected ReferenceSearchResult FindReferenceUsingSectionHeading(Reference referenceToFind, ReferenceSearchRequest searchRequest, ReferenceSearchResult referenceSearchResult)
        {
            // Adds matching following section headings as results flagged Number and
            // SectionHeading, merged into the given result. Inner parts of a sequence are skipped.
            // Once headings are looked up, a new empty result is created even if none qualify.
            ReferenceSearchResult searchResult = referenceSearchResult;
            if (referenceToFind != null && searchRequest != null)
            {
                if (!searchRequest.IsSequence || searchRequest.IsSequenceEnd)
                {
                    // The lookup and pruning use the request's reference, while the keyword test
                    // below uses the referenceToFind argument.
                    References sectionHeadingReferences = GetMatchingFollowingSectionHeadingReference(searchRequest.ReferenceToFind, false, true);
                    if (sectionHeadingReferences != null)
                    {
                        RemoveNonMatchingReferences(sectionHeadingReferences, searchRequest.ReferenceToFind);
                        if (searchResult == null)
                        {
                            searchResult = new ReferenceSearchResult(searchRequest);
                        }

                        foreach (Reference sectionHeading in sectionHeadingReferences)
                        {
                            if (MeetsCriteriaForSectionHeadingBasedMatch(sectionHeading, referenceToFind))
                            {
                                searchResult.Add(new ReferenceComparisonResult(Reference.ComparisonResult.Number | Reference.ComparisonResult.SectionHeading, searchResult.ReferenceToFind, sectionHeading));
                            }
                        }
                    }
                }
            }
            return searchResult;
        }

        #endregion

        #region Miscellaneous Help Methods

        private Boolean IsInvalidReferenceSource(Reference referenceToFind)
        {
            // A source counts as invalid when it is already placed in ReferencesHierarchy or was
            // removed for inconsistency.
            if (referenceToFind != null)
            {
                if (ReferencesHierarchy.HasReference(referenceToFind) || referenceToFind.RemovedForInconsistency == true)
                {
                    return true;
                }
            }
            return false;
        }

        protected static ReferenceNode ReferenceTargetFound(ReferenceSearchResult searchResult)
        {
            // Returns the target's node only for an unambiguous find; otherwise returns null.
            if (searchResult != null && searchResult.TargetFound == true && searchResult.ResultAmbiguous == false)
            {
                return searchResult.ReferenceTarget.Node;
            }
            return null;
        }

        protected static ReferenceSearchResult ResolveAmbiguityUsingRange(ReferenceSearchRequests searchRequests, Int32 searchIndex, ReferenceSearchResult searchResult)
        {
            // For an ambiguous result of a range request, keeps only candidates whose node has the
            // other end of the range as a sibling: the next request's reference for a range start,
            // or the previous one's for an end. The filtered result is adopted only if it is found
            // and no longer ambiguous. For example, if three candidates match and one has that
            // sibling, that one is kept.
            ReferenceSearchResult updatedSearchResult = searchResult;
            if (searchRequests != null && searchResult != null && searchResult.ResultAmbiguous == true && searchIndex >= 0 && searchIndex < searchRequests.Count)
            {
                ReferenceSearchRequest currentSearchRequest = searchRequests[searchIndex];
                if (currentSearchRequest != null && currentSearchRequest.IsRange)
                {
                    Reference referenceOnOtherSide = null;
                    if (currentSearchRequest.IsRangeStart)
                    {
                        if (searchIndex + 1 < searchRequests.Count)
                        {
                            referenceOnOtherSide = searchRequests[searchIndex + 1].ReferenceToFind;
                        }
                    }
                    else
                    {
                        if (searchIndex - 1 >= 0)
                        {
                            referenceOnOtherSide = searchRequests[searchIndex - 1].ReferenceToFind;
                        }
                    }

                    if (referenceOnOtherSide != null)
                    {
                        ReferenceSearchResult filteredSearchResult = new ReferenceSearchResult(currentSearchRequest);
                        foreach (ReferenceComparisonResult compareResult in searchResult)
                        {
                            if (compareResult != null && compareResult.ReferenceTarget != null && compareResult.ReferenceTarget.Node.HasSibling(referenceOnOtherSide))
                            {
                                filteredSearchResult.Add(compareResult);
                            }
                        }

                        if (filteredSearchResult.TargetFound == true && filteredSearchResult.ResultAmbiguous == false)
                        {
                            updatedSearchResult = filteredSearchResult;
                        }
                    }
                }
            }
            return updatedSearchResult;
        }

        protected static ReferenceSearchResult ResolveAmbiguityIfNeededOrPossible(ReferenceSearchRequests searchRequests, Int32 searchIndex, ReferenceSearchResult searchResult)
        {
            // Range requests are the only case handled; any other result is returned as is.
            ReferenceSearchResult updatedSearchResult = searchResult;
            if (searchRequests != null && searchResult != null && searchResult.ResultAmbiguous == true && searchIndex >= 0 && searchIndex < searchRequests.Count)
            {
                ReferenceSearchRequest currentSearchRequest = searchRequests[searchIndex];
                if (currentSearchRequest != null && currentSearchRequest.IsRange)
                {
                    updatedSearchResult = ResolveAmbiguityUsingRange(searchRequests, searchIndex, searchResult);
                }
            }
            return updatedSearchResult;
        }

        protected static Boolean ReferenceFormatAmbiguityResolved(ReferenceSearchResult searchResult)
        {
            // For an unambiguous find where the sought number's format is inconclusive and the
            // target's is not, offers the target's format to SelectAsFormat and reports whether it
            // was accepted.
            Boolean ambiuguityResolved = false;
            if (searchResult != null && searchResult.TargetFound == true && searchResult.ResultAmbiguous == false)
            {
                Reference referenceToFind = searchResult.ReferenceToFind;
                if (referenceToFind != null && referenceToFind.Number.FormatInconclusive == true)
                {
                    if (searchResult.ReferenceTarget != null && searchResult.ReferenceTarget.Number.FormatInconclusive == false)
                    {
                        if (referenceToFind.Number.SelectAsFormat(searchResult.ReferenceTarget.Number.Format) == true)
                        {
                            ambiuguityResolved = true;
                        }
                    }
                }
            }
            return ambiuguityResolved;
        }

        #endregion

        #region public validity Methods - Valid and Invalid

        protected Boolean IsInvalidReferenceQuery(ReferenceCluster referenceCluster, Reference referenceToFind, ReferenceSearchRequest searchRequest, ReferenceSearchResults referenceSearchResults)
        {
            // Term definitions, and references with never-reference categories or field codes, are
            // recorded as Invalid in the results and reported as true. referenceToFind must be
            // non-null.
            if (referenceToFind.Type == Reference.ReferenceType.TermDefinition || referenceToFind.HasCategory(CategoriesThatAreNeverReferences) || referenceToFind.HasFieldCode(FieldCodesThatAreNeverReferenceSources))
            {
                referenceSearchResults.Add(referenceCluster, searchRequest, ReferenceSearchResult.Result.Invalid);
                return true;
            }

            return false;
        }

        protected Boolean IsInvalidReferenceSource(ReferenceCluster referenceCluster, Reference referenceToFind, ReferenceSearchRequest searchRequest, ReferenceSearchResults referenceSearchResults)
        {
            // A probable fraction is recorded as Invalid; the other two rejections return true
            // without recording anything.
            if (ReferenceIsProbablyAFraction(referenceToFind))
            {
                referenceSearchResults.Add(referenceCluster, searchRequest, ReferenceSearchResult.Result.Invalid);
                return true;
            }

            if (ReferenceIsProbablyMultiplicativeNumber(referenceToFind))
            {
                return true;
            }

            // Only references already in ReferencesHierarchy reach the sibling check, so
            // referenceToFind.Node is read only for them.
            if (ReferencesHierarchy.HasReference(referenceToFind) && (referenceToFind.Node.HasAdjacentSiblingWithSameFormat(true) == true))
            {
                //Catches multicolumnar cases
                return true;
            }

            return false;
        }

        #endregion

    }
}
