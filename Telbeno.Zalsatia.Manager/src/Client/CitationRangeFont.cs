/*
 * Records the underline formatting of a Word range as runs of characters and later writes it back.
 * StoreCitationOrEntityFont scans the range's characters once to see whether any is underlined. If
 * one is, it scans them again and splits them into ContentFont runs of equal underline, with
 * offsets relative to the range start. RestoreAndClearCitationEntityFont selects the stored
 * entries of one TelbenoLinkType, applies each run's underline at the same offsets, and can then
 * remove those entries. Errors in both directions are traced and not rethrown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MSword = Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Minerex.Common;
using Telbeno.Zalsatia.Logger;
using System.Windows.Forms;

namespace Telbeno.ZALSATIA.Manager.Client
{
    public class CitationRangeFont
    {
        public MSword.Range AnalyzedRange { get; set; }
        private Collection<ContentFont> m_fonts = new Collection<ContentFont>();
        public Collection<ContentFont> Fonts { get { return m_fonts; } }
        /// <summary>
        /// StoreCitationOrEntityFont never sets RangeType, so callers must assign it before restore
        /// filters on it.
        /// </summary>
        public TelbenoLinkType RangeType { get; set; }

        static public CitationRangeFont StoreCitationOrEntityFont(MSword.Range contentRange)
        {
            var retRangeFont = new CitationRangeFont();
            try
            {
                retRangeFont.AnalyzedRange = contentRange;
                var isUnderlined = false;
                if (contentRange != null)
                {
                    foreach (MSword.Range val in contentRange.Characters)
                    {
                        if (val.Underline != 0)
                        {
                            isUnderlined = true;
                            break;
                        }
                    }
                    // Runs are recorded only when at least one character is underlined; otherwise
                    // Fonts stays empty and the restore step skips this range.
                    if (isUnderlined)
                    {
                        var underLine = MSword.WdUnderline.wdUnderlineNone;
                        var count = 0;
                        var contentFont = new ContentFont();
                        contentFont.Position = count;
                        contentFont.start = count;
                        contentFont.Underline = underLine;
                        // Characters underlined none, none, single, single, none give the runs 0-2
                        // none, 2-4 single and 4-5 none. The first run is emitted only when count
                        // is non-zero, so a range that starts underlined opens with a single run
                        // at 0.
                        foreach (MSword.Range val in contentRange.Characters)
                        {
                            if (val.Underline != underLine)
                            {
                                underLine = val.Underline;
                                if (count != 0)
                                {
                                    contentFont.end = count;
                                    retRangeFont.Fonts.Add(contentFont);
                                    contentFont = new ContentFont();
                                }
                                contentFont.Position = count;
                                contentFont.start = count;
                                contentFont.Underline = val.Underline;
                            }
                            count++;
                        }
                        contentFont.end = count;
                        retRangeFont.Fonts.Add(contentFont);
                    }
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteLine(ex.Message);
            }
            return retRangeFont;
        }

        static public void RestoreCitationEntityFont(Collection<CitationRangeFont> analyzedRangeFonts, TelbenoLinkType rangeType)
        {
            RestoreAndClearCitationEntityFont(analyzedRangeFonts, rangeType, false);
        }

        static public void RestoreAndClearCitationEntityFont(Collection<CitationRangeFont> analyzedRangeFonts, TelbenoLinkType rangeType, bool removeRanges)
        {
            if (analyzedRangeFonts == null)
            {
                return;
            }
            // FindAll works on a copied list, which is what later lets entries be removed from the
            // original collection.
            var citeRanges = analyzedRangeFonts.ToList().FindAll(ranges => ranges.RangeType == rangeType);
            try
            {
                foreach (CitationRangeFont citeRange in citeRanges)
                {
                    Application.DoEvents();
                    if (citeRange.Fonts != null && citeRange.Fonts.Count > Constants.NUMERIC.ZERO)
                    {
                        // Duplicate returns a separate Range, so moving its Start and End leaves
                        // AnalyzedRange's bounds unchanged. Run offsets are relative to this
                        // start: run 2-4 in a range starting at 100 covers 102-104.
                        var start = citeRange.AnalyzedRange.Duplicate.Start;
                        foreach (ContentFont retFont in citeRange.Fonts)
                        {
                            var docRange = citeRange.AnalyzedRange.Duplicate;
                            docRange.Start = retFont.Position + start;
                            docRange.End = retFont.end + start;
                            docRange.Underline = retFont.Underline;
                        }
                    }
                }

                // Removal is a separate pass over the filtered copy. If restoring throws, the
                // catch is reached first and no entries are removed.
                if (removeRanges)
                {
                    foreach (CitationRangeFont citeRange in citeRanges)
                    {
                        analyzedRangeFonts.Remove(citeRange);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteLine(ex.Message);
            }
        }
    }
}
