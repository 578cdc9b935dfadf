/*
 * For the main document, walks the public properties of its match set through reflection and reads
 * each one that holds a non-empty List<TokenResult>. For each such list, it asks the document's
 * references manager to set the reference containing paths of those results. Properties named in
 * ReferencePathResultExclusions are skipped entirely, and those named in
 * ReferencePathResultCacheExclusions are processed with caching turned off. The manager is read
 * from engine data stored under "MicroEngineReferences" and "ReferencesManagerDataSet". When that
 * data is absent nothing is changed, so results only get paths if it was stored before this engine
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.PostProcessing
{
    internal class MicroEnginePostProcessing : AEngine
    {
        /// <summmary>
        /// Result group names that we do not process for references.
        /// </summary>
        public static readonly HashSet<string> ReferencePathResultExclusions = new HashSet<string> { "ListTyped", "TermInstances", "TocTyped" };

        /// <summmary>
        /// Result group names that are not included for storage in the reference path cache database.
        /// </summary>
        public static readonly HashSet<string> ReferencePathResultCacheExclusions = new HashSet<string> { "NumberingInstances", "NumberingInconsistentIncompatibleFormat", "NumberingInconsistentNonStartingValue", "NumberingInconsistentOutOfOrder", "NumberingInconsistentRepeated", "NumberingInconsistentSkippedValue" };

        /// <summmary>
        /// Get the token collection for the supplied matchSet and propertyInfo.
        /// </summary>
        protected List<TokenResult> GetTokenResults(DocumentMatchSet matchSet, PropertyInfo propertyInfo)
        {
            // Stays null when either argument is null, the property cannot be read or is indexed,
            // its value is not a List<TokenResult>, or the getter throws.
            List<TokenResult> tokenResults = null;

            if (matchSet != null && propertyInfo != null)
            {
                try
                {
                    // An indexed property needs index arguments, so calling GetValue with null
                    // would fail; such properties are skipped.
                    if (propertyInfo.CanRead && propertyInfo.GetIndexParameters().Length == 0)
                    {
                        // The as cast yields null for a value of any other type, such as a string
                        // property, so only result lists come through.
                        tokenResults = propertyInfo.GetValue(matchSet, null) as List<TokenResult>;
                    }
                }
                catch (Exception)
                {
                    // problem accessing raw result group, this should never happen
                }
            }
            return tokenResults;
        }

        /// <summmary>
        /// Set the ReferenceContainingPaths collection for each item in the tokenResults collection.
        /// </summmary>
        protected void SetReferenceContainingPaths(MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults, string resultSetName)
        {
            if (document != null && tokenResults != null)
            {
                // The as cast gives null when nothing is stored or the stored object is another
                // type, and in both cases the results are left unchanged.
                var refManager = document.GetEngineData("MicroEngineReferences", "ReferencesManagerDataSet") as ReferencesManager;
                if (refManager != null)
                {
                    // A null name is treated as empty, which is not in the exclusion set, so
                    // caching stays on.
                    bool cacheResults = !ReferencePathResultCacheExclusions.Contains(resultSetName ?? String.Empty);
                    refManager.SetReferenceContainingPaths(tokenResults, Int32.MaxValue, resultSetName, cacheResults);
                }
            }
        }

        /// <summmary>
        /// Iterate on all document matchSet result collections to find reference containers.
        /// </summary>
        protected void ProcessDocumentResults(MicroEngineDocument<SequentialTokenPlus> document, SoftResponse response)
        {
            if (document != null && response != null && document.Matches != null)
            {
                // GetProperties with no arguments returns the public properties of the runtime
                // type of Matches.
                var properties = document.Matches.GetType().GetProperties();
                foreach (var propertyInfo in properties)
                {
                    if (propertyInfo != null && propertyInfo.MemberType == MemberTypes.Property && !String.IsNullOrEmpty(propertyInfo.Name) && !ReferencePathResultExclusions.Contains(propertyInfo.Name))
                    {
                        var tokenResults = GetTokenResults(document.Matches, propertyInfo);

                        // Null or empty lists are not passed on, so the manager is only called
                        // when there is work to do.
                        if (tokenResults != null && tokenResults.Count > 0)
                        {
                            SetReferenceContainingPaths(document, tokenResults, propertyInfo.Name);
                        }
                    }
                }
            }
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var currentdocument in response.Documents)
            {
                // Only the document with Id 0 is processed; the response argument is passed along
                // but only checked for null.
                if (currentdocument.Id == 0)
                {
                    ProcessDocumentResults(currentdocument, response);
                }
            }
        }
    }
}
