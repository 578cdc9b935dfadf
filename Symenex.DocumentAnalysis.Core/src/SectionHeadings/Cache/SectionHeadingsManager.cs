/*
 * Loads section heading comparers from a tab-delimited dictionary file and holds a document's
 * section headings, answering which heading contains a given token. The constructor reads the file
 * once. On each non-comment line, the first column names a category and every column feeds a
 * Keywords or Phrase comparer, chosen by the token count of the first column. That comparer is
 * stored by category and style in ComparerCachesByCategory. SectionHeadings is filled through its
 * Add overloads and is kept sorted by each heading's first token Id, which both containment
 * lookups rely on.
 */
namespace Symenex.DocumentAnalysis.Core.SectionHeadings.Cache
{
    using Symenex.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
    using Symenex.NaturalLanguageProcessor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SectionHeadingsManager
    {
        private SectionHeadingComparersByCategoryCache _comparerCachesByCategory;

        private SectionsById _sectionHeadings;

        /// <summary>
        /// Created on first access, so it never returns null.
        /// </summary>
        public SectionHeadingComparersByCategoryCache ComparerCachesByCategory
        {
            get
            {
                return _comparerCachesByCategory ??
                    (_comparerCachesByCategory = new SectionHeadingComparersByCategoryCache());
            }
        }
        
        public SectionsById SectionHeadings
        {
            get
            {
                return _sectionHeadings ??
                    (_sectionHeadings = new SectionsById());
            }
        }

        public SectionHeadingsManager(string fileName)
        {
            LoadSectionHeadingKeywords(fileName);
        }

        /// <summary>
        /// Returns null when either the category or the style has no entry. Otherwise it returns
        /// the live list held in the cache, so changes to that list change the cache.
        /// </summary>
        public List<SectionHeadingsComparer> GetSectionHeadingsComparer(string category, SectionHeadingsComparer.ComparerStyle comparerStyle)
        {
            var comparerCache =  ComparerCachesByCategory.Get(category);
            return comparerCache?.Get(comparerStyle);            
        }

        public List<SectionHeading> GetSectionHeadings()
        {                                   
            return SectionHeadings.Values.ToList();            
        }

        /// <summary>
        /// Headings come back in the order they were added to the category, not sorted by Id. The
        /// result is null when the category has none.
        /// </summary>
        public List<SectionHeading> GetSectionHeadings(string category)
        {
            return SectionHeadings.Get(category);            
        }

        /// <summary>
        /// Scans the Id-sorted headings linearly from startingIndex. With no criteria it returns
        /// the heading at startingIndex, and it returns null once the index runs past the end.
        /// </summary>
        private SectionHeading GetNextSectionHeading(int startingIndex, SectionHeading.MeetsSectionHeadingCriteria sectionHeadingCriteriaMet = null)
        {
            for (int i = startingIndex; i < SectionHeadings.Count; i++)
            {
                if ((sectionHeadingCriteriaMet == null) || sectionHeadingCriteriaMet(SectionHeadings.Values[i]))
                {
                    return SectionHeadings.Values[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the category's headings in insertion order and returns the first one that starts
        /// at or before the token and whose range reaches it. A heading's range ends at the next
        /// heading in the full Id-sorted collection that meets the ending criteria, whatever its
        /// category. Example: headings start at Ids 10, 50 and 90, the category holds 10 and 50,
        /// the token Id is 60, and both criteria are null. Heading 10 ends at 50, so 60 fails;
        /// heading 50 ends at 90, so it is returned.
        /// </summary>
        public SectionHeading GetContainingSectionHeading(
            ISequentialToken token,
            string category,
            ReferencesManager referencesManager,
            MeetsSectionHeadingCriteria sectionHeadingStartingCriteriaMet = null,
            SectionHeading.MeetsSectionHeadingCriteria sectionHeadingEndingCriteriaMet = null)
        {
            var sectionHeadings = GetSectionHeadings(category);

            if(sectionHeadings != null)
            {                
                foreach (var sectionHeading in sectionHeadings)
                {
                    if (sectionHeading != null)
                    {
                        if ((sectionHeadingStartingCriteriaMet == null) || sectionHeadingStartingCriteriaMet(sectionHeading, referencesManager))
                        {
                            // This is the position in the full sorted collection, not in the
                            // category list, so the next heading may belong to any category.
                            var indexOfSectionHeading = SectionHeadings.IndexOfKey(sectionHeading[0].Id);

                            // Headings that start after the token cannot contain it and are
                            // skipped.
                            if (token.Id >= sectionHeading[0].Id)
                            {
                                // If the sectionHeading is the last of the sectionHeadings, then the question is can the sentence be found after the beginning of this section heading.
                                if (indexOfSectionHeading == SectionHeadings.Count - 1)
                                {
                                    // The document's last heading has an open-ended range, but the
                                    // first outline reference can cut it short. An inline first
                                    // reference is replaced by the next outline reference target
                                    // before the test.
                                    var firstOutlineReference = referencesManager.GetOldestChild(referencesManager.ReferencesHierarchy.Reference);
                                    if ((firstOutlineReference != null) && (firstOutlineReference.Inline == true))
                                    {
                                        firstOutlineReference = referencesManager.GetNextOutlineReferenceTarget(firstOutlineReference);
                                    }

                                    // The search moves on when three things hold: the heading
                                    // starts before that outline reference, the reference has a
                                    // younger sibling of the same format, and the token lies at or
                                    // after the reference. The token is then treated as belonging
                                    // to the outline rather than to this heading.
                                    if ((firstOutlineReference != null) && (firstOutlineReference.Node != null) && 
                                        firstOutlineReference.Node.HasYoungerSiblingWithSameFormat(false) && 
                                        (sectionHeading[0].Id < firstOutlineReference.Id) && (token.Id >= firstOutlineReference.Id))
                                    {
                                        continue;
                                    }

                                    return sectionHeading;
                                }
                                else
                                {
                                    // If sectionHeading is not the last of the sectionHeadings, then the question is can the sentence be found after the beginning of this section heading but before the next one.                            
                                    var nextSectionHeading = GetNextSectionHeading(indexOfSectionHeading + 1, sectionHeadingEndingCriteriaMet);
                                    // No later heading meets the ending criteria, so this
                                    // heading's range runs to the end of the document.
                                    if (nextSectionHeading == null)
                                    {
                                        return sectionHeading;
                                    }

                                    // A token whose Id equals the next heading's FirstTokenId
                                    // belongs to that next heading.
                                    if (token.Id < nextSectionHeading.FirstTokenId)
                                    {
                                        return sectionHeading;
                                    }
                                }
                            }
                        }
                    }
                }                
            }

            // Null when the category has no headings or none of them contains the token.
            return null;
        }

        /// <summary>
        /// Ignores categories and criteria and picks by Id alone from the sorted collection. An
        /// exact key match means the token is the first token of that heading.
        /// </summary>
        public SectionHeading GetContainingSectionHeading(ISequentialToken token)
        {
            var indexOrInsertionIndexOfSectionHeadingForToken = ListHelper.IndexOrInsertionIndexOfKey(SectionHeadings, token.Id);
            if(indexOrInsertionIndexOfSectionHeadingForToken >= 0)
            {
                return SectionHeadings.Values[indexOrInsertionIndexOfSectionHeadingForToken];
            }

            // The heading before the bitwise-complement insertion index contains the token; the
            // index is clamped into range so a token before the first heading maps to the first,
            // and one after the last maps to the last.
            var insertionIndex = ~indexOrInsertionIndexOfSectionHeadingForToken - 1;
            // Example with headings at Ids 10, 50 and 90: for token 60, a returned ~2 gives index
            // 1, which is heading 50. For token 5, ~0 gives -1, which is clamped to 0, heading 10.
            if((insertionIndex < 0) && (SectionHeadings.Count > 0))
            {
                insertionIndex = 0;
            }
            else if(insertionIndex >= SectionHeadings.Count)
            {
                insertionIndex = SectionHeadings.Count - 1;
            }

            // An interior token selects the heading that precedes it; with no headings the index
            // stays -1.
            if(insertionIndex >= 0)
            {
                return SectionHeadings.Values[insertionIndex];
            }

            return null;
        }

        /// <summary>
        /// Only the Keywords and Phrase styles produce a comparer. Unknown, Any, or an empty
        /// category yield null.
        /// </summary>
        private SectionHeadingsComparer CreateSectionHeadingComparer(string comparerCategory, SectionHeadingsComparer.ComparerStyle comparerStyle)
        {
            SectionHeadingsComparer sectionHeadingComparer = null;

            if(!string.IsNullOrEmpty(comparerCategory))
            {                
                switch (comparerStyle)
                {
                    case SectionHeadingsComparer.ComparerStyle.Keywords:
                        sectionHeadingComparer = new SectionHeadingsByKeywordsComparer(comparerCategory);
                        break;
                    case SectionHeadingsComparer.ComparerStyle.Phrase:
                        sectionHeadingComparer = new SectionHeadingsByPhraseComparer(comparerCategory);
                        break;
                }
            }

            return sectionHeadingComparer;
        }

        /// <summary>
        /// Chooses the style from the first column alone. One token, such as a single word, selects
        /// Keywords; any other count, including zero, selects Phrase. Every column, the first
        /// included, is then passed to the comparer.
        /// </summary>
        private void ProcessSectionHeadingColumns(string sectionCategory, SectionHeadingComparerCache comparerCache, List<string> sectionHeadingColumns)
        {
            if((comparerCache != null) && (sectionHeadingColumns != null) && (sectionHeadingColumns.Count > 0))
            {
                var tokenLinkedList = Tokenizer.StandardBaseline(sectionHeadingColumns[0]);
                if(tokenLinkedList != null)
                {
                    var countOfTokens = tokenLinkedList.Count;

                    SectionHeadingsComparer.ComparerStyle comparerStyle;
                    if (countOfTokens == 1)
                    {
                        comparerStyle = SectionHeadingsComparer.ComparerStyle.Keywords;
                    }
                    else
                    {
                        comparerStyle = SectionHeadingsComparer.ComparerStyle.Phrase;
                    }

                    var comparer = CreateSectionHeadingComparer(sectionCategory, comparerStyle);
                    // The cache rejects a null comparer and returns false, leaving the cache
                    // unchanged.
                    comparerCache.Add(comparerStyle, comparer);

                    // The comparer must be processed after it is added to the cache.  ProcessSectionHeaderColumns()
                    // is overridden by the derived class and utilizes cache information.
                    if(comparer != null)
                    {
                        comparer.ProcessSectionHeaderColumns(sectionHeadingColumns);
                    }                    
                }
            }
        }

        /// <summary>
        /// Skips skipThisManyLinesAtBeginning lines (one header line by default). Each remaining
        /// line is then treated as a category key followed by tab-separated columns. Lines with the
        /// same key share one category cache, so each such line adds another comparer to it.
        /// </summary>
        private void LoadSectionHeadingKeywords(string pathAndFileName, bool ignoreComments = true,
                int skipThisManyLinesAtBeginning = 1, bool skipEmptyKey = true, bool skipEmptyValue = true,
                bool trim = true)
        {
            // Read all text from the dictionary file.
            string text = MicroDictionaries.ReadDictionaryFile(pathAndFileName, null);

            // A missing or empty file leaves both caches empty without raising an error.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var headerReader = new StringReaderMicro(text);

            while (headerReader.IsNotAtEnd && (skipThisManyLinesAtBeginning > 0))
            {
                skipThisManyLinesAtBeginning--;
                headerReader.SkipLine();
            }

            while (headerReader.IsNotAtEnd)
            {
                // read the head of the line - delimited by a tab.
                string cleanKey =  headerReader.ReadTabDelimited();

                if (trim)
                {
                    cleanKey = cleanKey.TrimSafe();
                }

                // A comment key discards the whole line, because SkipLine below jumps past its
                // remaining columns.
                if (StringReaderMicro.IsNotComment(ignoreComments, cleanKey, trim))
                {
                    if (!(skipEmptyKey && String.IsNullOrEmpty(cleanKey)))
                    {
                        // Get comes before Add because Add returns null for a category that
                        // already exists.
                        var comparerCache = ComparerCachesByCategory.Get(cleanKey);
                        if(comparerCache == null)
                        {
                            comparerCache = ComparerCachesByCategory.Add(cleanKey);
                        }

                        var columns = new List<string>();
                        // Stops at the line break so that columns from the next line are not read
                        // into this one.
                        while (headerReader.IsNotAtEnd && (headerReader.Peek != '\r') && (headerReader.Peek != '\n'))
                        {
                            // read the next column of the line - delimited by a tab.
                            var cleanValue = headerReader.ReadTabDelimited();
                            if (trim)
                            {
                                cleanValue = cleanValue.TrimSafe();
                            }

                            // Empty columns are dropped, so a doubled tab does not produce an
                            // empty keyword.
                            if (!(skipEmptyValue && String.IsNullOrEmpty(cleanValue)))
                            {
                                columns.Add(cleanValue);
                            }
                        }

                        // Called even when the line has no columns; an empty list creates no
                        // comparer.
                        ProcessSectionHeadingColumns(cleanKey, comparerCache, columns);
                    }
                }

                // Advances past the line ending that the column loop stopped at.
                headerReader.SkipLine();
            }
        }

        /// <summary>
        /// Gives each heading the level of the outline reference that contains its first token.
        /// Headings with no such reference keep their current level.
        /// </summary>
        public void SetNumberBasedSectionHeadingLevels(ReferencesManager referencesManager)
        {
            if(referencesManager != null)
            {
                foreach (var sectionHeading in SectionHeadings.Values)
                {
                    if (sectionHeading != null)
                    {
                        var reference = referencesManager.GetOutlineReferenceContainingToken(sectionHeading[0] as ISequentialTokenPlus);
                        if(reference != null)
                        {
                            sectionHeading.Level = reference.Level;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one line per heading: the non-empty categories joined by " | ", a colon, then the
        /// heading text, or "None: text" when there are no categories. Example: categories A and B
        /// with text Scope give "A | B: Scope".
        /// </summary>
        public static void WriteSectionHeadingToFile(System.IO.FileStream fileStream, SectionHeading sectionHeading)
        {
            if(sectionHeading != null)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                var categories = sectionHeading.GetCategories();
                if((categories == null) || (categories.Count == 0))
                {
                    stringBuilder.AppendFormat("{0}: {1}",
                        "None",
                        sectionHeading.GetCombinedText());
                }
                else
                {
                    foreach (var category in categories)
                    {
                        if(!string.IsNullOrEmpty(category))
                        {
                            if (stringBuilder.Length > 0)
                            {
                                stringBuilder.Append(" | ");
                            }

                            stringBuilder.AppendFormat("{0}", category);
                        }                        
                    }

                    stringBuilder.AppendFormat(": {0}", sectionHeading.GetCombinedText());
                }
                stringBuilder.Append(System.Environment.NewLine);

                // GetBytes does not emit the encoding's preamble, so no byte order mark is written
                // despite the true argument.
                System.Text.UTF8Encoding temp = new System.Text.UTF8Encoding(true);
                byte[] bytes = temp.GetBytes(stringBuilder.ToString());
                fileStream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Writes into the directory of the executing assembly, and File.Create overwrites any
        /// existing file of that name. The heading count comes first, then the headings in
        /// ascending first-token Id order.
        /// </summary>
        public void WriteToFile(string filename)
        {
            string executingFilePathAndFileName = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var filePathAndName = $"{executingFilePathAndFileName}\\{filename}";
            using (System.IO.FileStream outputFileStream = System.IO.File.Create(filePathAndName))
            {
                ReferencesManager.WriteCountToFile(outputFileStream, SectionHeadings.Count);

                foreach (var sectionHeading in SectionHeadings.Values)
                {
                    WriteSectionHeadingToFile(outputFileStream, sectionHeading);
                }

                outputFileStream.Flush();
            }
        }

        /// <summary>
        /// Starting criteria for the category lookup; the delegate receives the references manager
        /// as well as the heading.
        /// </summary>
        public delegate bool MeetsSectionHeadingCriteria(SectionHeading sectionHeading, ReferencesManager referencesManager);
    }
}
