namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    /// <summary>
    /// Path between 2 reference where reference A is the start of the search for reference B.
    /// In addition, A can be the same as B since reference searchs check if the reference they
    /// are comparing is the one they are looking for.
    /// </summary>
    public class ReferenceComparisonResult
    {
        public Reference.ComparisonResult Result { get; set; }

        /// <summary>
        /// The search starting point. This may be different than <c><see cref="ReferenceToFind"/></c> since
        /// this may be reference references are being hink to find <c><see cref="ReferenceToFind"/></c>.
        /// For example look at the reference "the document called 'the Agreement'". The following searches
        /// take place;
        /// - Search started for 'the Agreement' to find 'the document'. Overall target being searched for is
        ///   'the Agreement'.
        /// <br/><br/>
        /// - <c><see cref="ReferenceSearchStartingPoint"/></c> will be the result of searching for 
        ///   'the document' starting upon finding 'the Agreement'. This found 'the document' and 
        ///   'the document' is actually compared to 'the Agreement' since the reference dictionary has two
        ///   references for 'the Agreement' and 'the document called 'the Agreement''. The comparison results
        ///   in a match. In this case the <c><see cref="ReferenceSearchStartingPoint"/></c> will be 
        ///   'the document called 'the Agreement'' which was the reference used as ther starting point
        ///   for searches to 'prove' that 'the document called 'the Agreement'' and 'the Agreement' are
        ///   the same. After this call <c><see cref="ReferenceSearchStartingPoint"/></c> will have the value
        ///   of 'the document called ''the Agreement''''.
        /// <br/><br/>
        /// - <c><see cref="ReferenceToFind"/></c> will be 'the document' because that is the reference what was
        ///   actually being compared to 'the Agreement'.
        /// <br/><br/>
        /// - <c><see cref="ReferenceTarget"/></c> will be 'the Agreement'
        /// </summary>
        public Reference ReferenceSearchStartingPoint { get; set; }

        public Reference ReferenceTarget { get; set; }

        public Reference ReferenceToFind { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result">Result of search.</param>
        /// <param name="referenceToFind">Reference to find.</param>
        /// <param name="referenceTarget">Reference that might be the reference.</param>
        public ReferenceComparisonResult(Reference.ComparisonResult result, Reference referenceToFind, Reference referenceTarget)
        {
            Result = result;
            ReferenceToFind = referenceToFind;
            ReferenceTarget = referenceTarget;
        }

        /// <summary>
        /// Test if this result matches the passed in result.
        /// </summary>
        /// <param name="resultToCompareTo">Result to test for equality.</param>
        /// <returns>True if matches.</returns>
        public bool MatchesResult(Reference.ComparisonResult resultToCompareTo)
        {
            // Result is treated as bit flags: any shared flag matches, and None never matches.
            if (resultToCompareTo != Reference.ComparisonResult.None &&
                (resultToCompareTo & Result) != Reference.ComparisonResult.None)
            {
                return true;
            }

            return false;
        }
    }
}
