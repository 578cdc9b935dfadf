/*
 * Finds section headings in a document and stores them for later lookup. Process builds a
 * SectionHeadingsManager from a keyword configuration file and asks each category's comparers for
 * matching paragraphs through LoadSectionHeadings. Each paragraph gets an outline level from the
 * references manager when a reference contains it, and the manager is then stored on the document.
 * The remaining static predicates judge whether a token list looks like a heading. Comparers call
 * IsSectionHeading and receive MeetsHeadingCriteria as their per-token filter.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.DocumentAnalysis.Core.SectionHeadings.Cache;
using Symenex.NaturalLanguageProcessor;
using Symenex.Common;

namespace Symenex.DocumentAnalysis.Core.SectionHeadings
{
    public class SectionHeadingsMatcher
    {
        #region Source Section Heading Matcher

        public static void ProcessTokens(AEngine engine, MicroEngineDocument<SequentialTokenPlus> document, RequestSource requestSource, PreferencesPlus preferences,
                                         Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, HashSet<string> enforcedCategories)
        {
            Process(engine, document, requestSource, sortedTokensByText, sortedTokensByCategory);
        }

        /// <summary>
        /// A token is rejected only when Shared.AnyNonExcludedSentenceWordIsLowercase reports true
        /// for it, after the token is cast to ISequentialTokenPlus.
        /// </summary>
        public static bool MeetsHeadingCriteria(ISequentialToken token)
        {
            ISequentialTokenPlus sequentialTokenPlus = token as ISequentialTokenPlus;
            if (Shared.AnyNonExcludedSentenceWordIsLowercase(sequentialTokenPlus))
                return false;
            
            return true;
        }

        /// <summary>
        /// Only the first token's categories are checked, so a paragraph is rejected when it starts
        /// in a table of contents, a header or footer, or a table. Null or empty lists return
        /// false.
        /// </summary>
        public static bool IsSectionHeading(List<ISequentialToken> tokens)
        {
            if (tokens?.Count > 0)
            {
                if (tokens[0].HasCategory("Toc", "TocTyped"))
                    return false;

                if (tokens[0].HasCategory("HeaderFooter"))
                    return false;

                if (tokens[0].HasCategory("InTable"))
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// True when at least one non-null token satisfies the criterion. False for a null or empty
        /// list, or a null criterion.
        /// </summary>
        public static bool HasSectionHeadingCriteria(List<ISequentialToken> tokens, Shared.MeetsCriteria tokenCriteria)
        {
            if ((tokens?.Count > 0) && (tokenCriteria != null))
            {
                foreach (ISequentialToken token in tokens)
                {
                    if ((token != null) && tokenCriteria(token))
                        return true;
                }
            }

            return false;
        }

        public static bool HasWordCategory(ISequentialToken token)
        {
            if (token != null)
            {
                return token.HasCategory("Word");
            }

            return false;
        }

        public static bool HasCapitalizedCategory(ISequentialToken token)
        {
            if (token != null)
            {
                return token.HasCategory("Capitalized");
            }

            return false;
        }

        /// <summary>
        /// Null tokens are skipped, so an empty list or a list of only nulls returns true; only a
        /// null list returns false. Any token that is neither an Integer or MathNumber nor
        /// punctuation makes the result false, so a single word anywhere in the list gives false.
        /// </summary>
        public static bool HasNumbersOrPunctuationOnly(List<ISequentialToken> tokens)
        {
            if (tokens != null)
            {
                foreach (ISequentialToken token in tokens)
                {
                    if (token != null)
                    {
                        if (!token.HasCategory("Integer", "MathNumber") && !SemanticAides.IsPunctuationOrNull(token))
                            return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// True as soon as one token lies in a table cell whose row is not a header row. Tokens in
        /// header rows or outside tables do not count.
        /// </summary>
        public static bool IsInTableCell(List<ISequentialToken> tokens)
        {
            if (tokens != null)
            {
                foreach (ISequentialToken token in tokens)
                {
                    ISequentialTokenPlus sequentialTokenPlus = token as ISequentialTokenPlus;
                    if (sequentialTokenPlus?.TableCell != null)
                    {
                        if (!sequentialTokenPlus.TableCell.HeaderRow)
                        {
                            return true;
                        }
                    }
                }           
            }

            return false;
        }

        /// <summary>
        /// Returns true when any test fails the heading profile: no Word token, no Capitalized
        /// token, nothing but numbers and punctuation, or placement in a body table cell. An empty
        /// list is flagged at the first test, because no token can satisfy it.
        /// </summary>
        public static bool IsProbablyNotSectionHeading(List<ISequentialToken> tokens)
        {
            if (!SectionHeadingsMatcher.HasSectionHeadingCriteria(tokens, SectionHeadingsMatcher.HasWordCategory))
                return true;

            if (!SectionHeadingsMatcher.HasSectionHeadingCriteria(tokens, SectionHeadingsMatcher.HasCapitalizedCategory))
                return true;

            if (SectionHeadingsMatcher.HasNumbersOrPunctuationOnly(tokens))
                return true;

            if (SectionHeadingsMatcher.IsInTableCell(tokens))
                return true;

            return false;
        }

        private static void LoadSectionHeadings(SectionHeadingsManager sectionHeadingsManager, ReferencesManager referencesManager, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory,
                                                string sectionCategory, SectionHeadingsComparer sectionHeadingsComparer)
        {
            if ((sectionHeadingsManager != null) && (sortedTokensByText != null) && (sectionHeadingsComparer != null))
            {
                List<List<ISequentialToken>> sectionHeadings = sectionHeadingsComparer.GetSectionHeadings(sortedTokensByText, sortedTokensByCategory, MeetsHeadingCriteria);
                if (sectionHeadings != null)
                {
                    foreach (List<ISequentialToken> sectionHeading in sectionHeadings)
                    {
                        // -1 stands for no known level. It is kept when there is no references
                        // manager or no outline reference covers the heading's first token.
                        int level = -1;

                        if (sectionHeading != null)
                        {
                            // The keyword and phrase comparers return only paragraphs with at
                            // least one token, which keeps this index 0 read in range for them.
                            Reference reference = referencesManager?.GetOutlineReferenceContainingToken(sectionHeading[0] as ISequentialTokenPlus);
                            if (reference != null)
                                level = reference.Level;

                            sectionHeadingsManager.SectionHeadings.Add(sectionHeading, sectionCategory, level, sectionHeadingsComparer);
                        }
                    }
                }
            }
        }

        private static void Process(AEngine engine, MicroEngineDocument<SequentialTokenPlus> document, RequestSource requestSource, 
                                   Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory)
        {
            // A new manager is created on each call and given this configuration file name. Its
            // ComparerCachesByCategory drives the loops below.
            SectionHeadingsManager sectionHeadingsManager = new SectionHeadingsManager("Section Heading Category Keywords.tsv");
            ReferencesManager referencesManager = document.GetEngineData("MicroEngineReferences", "ReferencesManagerDataSet") as ReferencesManager;

            // Each category maps to a cache whose values are lists of comparers, and every
            // comparer contributes its own matches for that category.
            if (sectionHeadingsManager.ComparerCachesByCategory.Count > 0)
            {
                foreach (KeyValuePair<string, SectionHeadingComparerCache> c in sectionHeadingsManager.ComparerCachesByCategory)
                {
                    string sectionCategory = c.Key;
                    foreach (List<SectionHeadingsComparer> sectionHeadingsComparers in c.Value.Values)
                    {
                        foreach (SectionHeadingsComparer sectionHeadingsComparer in sectionHeadingsComparers)
                        {
                            LoadSectionHeadings(sectionHeadingsManager, referencesManager, sortedTokensByText, sortedTokensByCategory, sectionCategory, sectionHeadingsComparer);
                        }
                    }
                }
            }

            // Stored even when no categories or headings were found, so the accessors in
            // MicroEngineSectionHeadings find a manager after any run of Process.
            document.StoreEngineData(MicroEngineSectionHeadings.EngineDescriptor, MicroEngineSectionHeadings.SectionHeadingsDataSet, sectionHeadingsManager);
        }
        #endregion Source Section Heading Matcher
    }
}
