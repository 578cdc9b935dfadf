/*
 * Exposes section-heading detection as an engine and gives other code static access to its
 * results. Think runs SectionHeadingsMatcher for the document with id 0 once both seed
 * dictionaries exist. The matcher then stores a SectionHeadingsManager on the document under
 * EngineDescriptor and SectionHeadingsDataSet. Every static accessor reads that stored manager
 * back and returns null or false when the document or manager is absent, so accessors give results
 * only after Think has run for that document. Some accessors also read the references engine's
 * stored ReferencesManager to resolve levels and section boundaries.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.DocumentAnalysis.Core.SectionHeadings.Cache;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.SectionHeadings
{
    internal class MicroEngineSectionHeadings : AEngine
    {
        /// <summary>
        /// Together with SectionHeadingsDataSet, this forms the key under which the manager is
        /// stored on and read back from the document. SectionHeadingsMatcher.Process writes with
        /// the same constants.
        /// </summary>
        public const string EngineDescriptor = "MicroEngineSectionHeadings";
        public const string SectionHeadingsDataSet = "SectionHeadingsDataSet";

        /// <summary>
        /// The flags are combined with bitwise OR, so the engine requests both token-text and
        /// token-category seed data.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType() { return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType); }

        public static List<SectionHeading> GetAllSectionHeadings(MicroEngineDocument<SequentialTokenPlus> document)
        {
            // Get all section headings from all categories for a document 
            if (document != null)
            {
                // The as cast yields null when nothing, or an object of another type, is stored
                // under this key; the method then returns null.
                SectionHeadingsManager sectionHeadingsManager = document.GetEngineData(EngineDescriptor, SectionHeadingsDataSet) as SectionHeadingsManager;
                if (sectionHeadingsManager != null)
                    return sectionHeadingsManager.GetSectionHeadings();
            }

            return null;
        }

        public static List<SectionHeading> GetSectionHeadings(MicroEngineDocument<SequentialTokenPlus> document, string category)
        {
            // Get all section headings for a category for a document 
            if (document != null)
            {
                SectionHeadingsManager sectionHeadingsManager = document.GetEngineData(EngineDescriptor, SectionHeadingsDataSet) as SectionHeadingsManager;
                if (sectionHeadingsManager != null)
                    return sectionHeadingsManager.GetSectionHeadings(category);
            }

            return null;
        }

        public static SectionHeading GetContainingSectionHeading(MicroEngineDocument<SequentialTokenPlus> document,  ISequentialToken token)
        {
            // Get containing section heading for a document, based on a token, which locates where the requested section heading should be found - but doesn't check the category
            if (document != null)
            {
                SectionHeadingsManager sectionHeadingsManager = document.GetEngineData(EngineDescriptor, SectionHeadingsDataSet) as SectionHeadingsManager;
                if (sectionHeadingsManager != null)
                    return sectionHeadingsManager.GetContainingSectionHeading(token);
            }

            return null;
        }

        /// <summary>
        /// The references manager may be null here and is passed on as is; only the section
        /// headings manager is required.
        /// </summary>
        public static SectionHeading GetContainingSectionHeading(MicroEngineDocument<SequentialTokenPlus> document, ISequentialToken token, string category,
                                                                 SectionHeadingsManager.MeetsSectionHeadingCriteria sectionHeadingStartingCriteria = null,
                                                                 SectionHeading.MeetsSectionHeadingCriteria sectionHeadingEndingCriteriaMet = null)
        {
            // Get containing section heading by category, for a document, based on a token, which locates where the requested section heading should be found
            if (document != null)
            {
                SectionHeadingsManager sectionHeadingsManager = document.GetEngineData(EngineDescriptor, SectionHeadingsDataSet) as SectionHeadingsManager;
                ReferencesManager referencesManager = document.GetEngineData("MicroEngineReferences", "ReferencesManagerDataSet") as ReferencesManager;
                if (sectionHeadingsManager != null)
                    return sectionHeadingsManager.GetContainingSectionHeading(token, category, referencesManager, sectionHeadingStartingCriteria, sectionHeadingEndingCriteriaMet);
            }

            return null;
        }

        /// <summary>
        /// Needs both managers and does nothing if either is missing. The levels are changed inside
        /// the stored manager, and the method returns null in every path, so callers see the effect
        /// through the other accessors.
        /// </summary>
        public static SectionHeading SetNumberBasedSectionHeadingLevels(MicroEngineDocument<SequentialTokenPlus> document)
        {
            // Find section headings that include number based levels, since the number based levels trump those from the references
            if (document != null)
            {
                SectionHeadingsManager sectionHeadingsManager = document.GetEngineData(EngineDescriptor, SectionHeadingsDataSet) as SectionHeadingsManager;
                ReferencesManager referencesManager = document.GetEngineData("MicroEngineReferences", "ReferencesManagerDataSet") as ReferencesManager;
                if ((sectionHeadingsManager != null) && (referencesManager != null))
                    sectionHeadingsManager.SetNumberBasedSectionHeadingLevels(referencesManager);
            }

            return null;
        }

        /// <summary>
        /// Returns true only when a containing heading for the category is found and that heading
        /// records the Phrase comparer style for the category. A heading found only by keyword
        /// comparers gives false.
        /// </summary>
        public static bool IsContainingSectionHeadingPhraseMatch(MicroEngineDocument<SequentialTokenPlus> document, ISequentialToken token, string category,
                                                                 SectionHeadingsManager.MeetsSectionHeadingCriteria sectionHeadingStartingCriteria = null,
                                                                 SectionHeading.MeetsSectionHeadingCriteria sectionHeadingEndingCriteriaMet = null)
        {
            // Check if the token is in a section where the heading is a match for the supplied category and phrase comparison
            if (document != null)
            {
                SectionHeadingsManager sectionHeadingsManager = document.GetEngineData(EngineDescriptor, SectionHeadingsDataSet) as SectionHeadingsManager;
                if (sectionHeadingsManager != null)
                {
                    ReferencesManager referencesManager = document.GetEngineData("MicroEngineReferences", "ReferencesManagerDataSet") as ReferencesManager;
                    SectionHeading sectionHeading = sectionHeadingsManager.GetContainingSectionHeading(token, category, referencesManager, sectionHeadingStartingCriteria, sectionHeadingEndingCriteriaMet);
                    if (sectionHeading != null)
                    {
                        
                        return sectionHeading.HasComparerStyle(category, SectionHeadingsComparer.ComparerStyle.Phrase);
                    }
                }
            }

            return false;
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // Only the document with id 0 is analysed; all others in the response are skipped.
                if (document.Id == 0)
                {
                    Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                    // When seed data is missing, a critical message is added and no manager is
                    // stored, so the static accessors later return null or false for this
                    // document.
                    if (sortedTokensByText == null)
                        response.Messages.Add(new MicroEngineMessage()
                        {
                            EngineName = GetMicroEngineType(),
                            Severity = Severity.Critical,
                            Message = string.Format("Document: {0} - missing seed data", document.Name)
                        });
                    else
                    {
                        Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                        if (sortedTokensByCategory == null)
                            response.Messages.Add(new MicroEngineMessage()
                            {
                                EngineName = GetMicroEngineType(),
                                Severity = Severity.Critical,
                                Message = string.Format("Document: {0} - missing seed data", document.Name)
                            });
                        else
                        {
                            // Null is passed for the enforced categories.
                            SectionHeadingsMatcher.ProcessTokens(this, document, response.RequestSource, preferences, sortedTokensByText, sortedTokensByCategory, null);
                        }
                    }
                }
            }
        }
    }
}
