/*
 * Takes the analysis results carried in the event args and marks them in the current Word
 * document. Each Execute method copies citations, entities and their offset binders into this
 * object's Context, then PrepareZalsatiaLinks turns every offset into a StoryRange through
 * TelbenoRange and GetRangePoint and sorts them. RenderCitationsAndEntities then draws each range
 * with screen updating turned off, and afterwards the undo history is cleared and the document is
 * marked saved. The case-link ranges of the last run are kept so that SortAllCitations can later
 * reorder the citation collection by position in the document.
 */
namespace Telbeno.Zalsatia.Ribbon
{
    using System.Security.Cryptography;

    #region Namespace References

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.Common;
    using DTCitations = BRALATRA.ZALSATIA.Shared.Contracts.Data.DTCitations;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Manager;
    using Microsoft.Office.Interop.Word;
    using Application = System.Windows.Forms.Application;
    using DataFormats = System.Windows.DataFormats;
    using Document = Microsoft.Office.Interop.Word.Document;
    using Citation = Telbeno.Zalsatia.Common.ICitation;
    using AnalyzedRangeFont = Telbeno.ZALSATIA.Manager.Client.CitationRangeFont;
    using CitationEventArgs = Telbeno.Zalsatia.Common.AnalyzeEventArgs;

    #endregion

    /// <summary>
    ///   The BackgroundFunction class.
    /// </summary>
    public partial class BackgroundFunction
    {
        #region Private Fields

        /// <summary>
        /// Taken from the window at construction; the CurrentDocument setter can replace it, and
        /// every Execute method returns early while it is null.
        /// </summary>
        private Document m_CurrentDocument;

        /// <summary>
        /// Keyed by the int value of a TelbenoAnalyzeCodes member and mapped to an image file name;
        /// FillImageLookupValues writes it.
        /// </summary>
        private Dictionary<int, string> m_ShepardsSignalImages;

        /// <summary>The underline runs of the ranges rendered in the last pass, handed to the window for undo.</summary>
        public Collection<AnalyzedRangeFont> m_analyzedRangeFonts;

        /// <summary>
        /// The CaseLink ranges produced by the most recent Execute call. SortAllCitations reads
        /// them, so it needs one of those calls to have run first.
        /// </summary>
        private List<StoryRange> _citedCasesRanges;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///  Intializes a new instance of BackgroundFunction class.
        /// </summary>
        /// <param name="docWindow">livecycle document window</param>
        public BackgroundFunction(DocumentWindow docWindow)
        {
            // Both collections are created here, so callers and the public getters never see them
            // as null.
            m_analyzedRangeFonts = new Collection<AnalyzedRangeFont>();
            m_ShepardsSignalImages = new Dictionary<int, string>();
            m_CurrentDocument = docWindow.CurrentDocument;
        }
        #endregion

        #region Public Properties

        /// <summary>
        ///   Gets or sets Document attached to BackgroundFunction
        /// </summary>
        public Document CurrentDocument
        {
            get { return m_CurrentDocument; }
            set { m_CurrentDocument = value; }
        }

        /// <summary>
        ///   Gets or sets EntitiesCount that includes the Entities count.
        /// </summary>
        public int EntitiesCount { get; set; }

        /// <summary>
        ///   Gets or sets CitationsCount
        /// </summary>
        public int CitationsCount { get; set; }

        /// <summary>
        ///   Gets the signal image lookup.
        /// </summary>
        public Dictionary<int, string> ShepardsSignalImages
        {
            get { return m_ShepardsSignalImages; }
        }

        /// <summary>
        /// The working copy of the analysis results. SetWindowCitations and SetWindowEntities
        /// create it on first use and refill it; PrepareZalsatiaLinks, GetRangePoint and the
        /// sorting code read it.
        /// </summary>
        public Context Context
        {
            get;
            set;
        }

        #endregion

     
        #region Public Members
        /// <summary>
        /// Applies link offsets to citations and renders signals, including citation deactivation, if present in citation.
        /// </summary>
        /// <param name="zalsatiaLinks">ZALSATIA Link information.</param>
        /// <param name="progressScreen">Progress Screen</param>
        /// <param name="linkType">Type of link.
        /// </param>
        /// <param name="showMultipleSignal">Flag to determine if multiple signal is displayed.
        /// </param>
        /// <param name="onlyShowNegativeSignals">Flag to determine if only negative signals are displayed.
        /// </param>
        /// <param name="doNotShowSignals">Flag to determine if not signals are displayed</param>
        /// <param name="includeHyperlinkinDoc">Flag to determine if hyperlink is embedded in document</param>
        private void RenderCitationsAndEntities(List<StoryRange> zalsatiaLinks, dynamic progressScreen, PermanentHyperlink linkType, bool showMultipleSignal, bool onlyShowNegativeSignals = false, bool doNotShowSignals = false, bool includeHyperlinkinDoc = true)
        {
            // Only the runs of the latest pass are kept; the list is emptied even when the early
            // return below follows.
            m_analyzedRangeFonts.Clear();

            int count = 1;
            ProgressUserState state = new ProgressUserState();
            state.DisableCancel = true;
            double progressBarVal = 1;
            double incVal = 0;
            if (zalsatiaLinks != null && zalsatiaLinks.Count() > 0)
            {
                // Each link advances the bar by an equal share of 100; with 4 links the step is
                // 25, so from a start of 1 the values passed are 26, 51, 76 and 101.
                incVal = zalsatiaLinks.Count() == 1 ? 100 : (100d / zalsatiaLinks.Count());
            }
            else
            {
                return;
            }

            // Turned off for the whole loop and turned back on in the finally block, even if a
            // render call throws.
            CurrentDocument.Application.ScreenUpdating = false;

            try
            {
                string totalCount = zalsatiaLinks.Count.ToString();
                // A static property, so the count is shared by every instance and holds the size
                // of the most recent list.
                ZalsatiaLinkCount = zalsatiaLinks.Count();

                foreach (StoryRange zalsatiaLink in zalsatiaLinks)
                {
                    if (progressScreen != null)
                    {
                        progressBarVal += incVal;

                        // The marking text is shown whenever anything is written into the
                        // document; "PreparingResults" is shown only when hyperlinks and signals
                        // are both off. With count 3 of 10 the text reads "MarkingDoc (3 of 10)".
                        if (includeHyperlinkinDoc || !doNotShowSignals)
                        {
                            state.UserState = string.Format("{0} ({1} {3} {2})", "MarkingDoc", count, totalCount, "of");
                        }
                        else
                        {
                            state.UserState = string.Format("{0} ({1} {3} {2})", "PreparingResults", count, totalCount, "of");
                        }

                        progressScreen.UpdateProgress(Convert.ToInt32(progressBarVal), state.UserState);
                        // Lets the progress window repaint between links, because the loop runs on
                        // the UI thread.
                        Application.DoEvents();
                    }
                    // Picks the story (main text, footnotes and so on) that the offset belongs to,
                    // and then narrows that story range to the link's start and end.
                    Range storageRange = CurrentDocument.StoryRanges[zalsatiaLink.WordStoryType.WordStoryType];
                    storageRange.SetRange(zalsatiaLink.Start, zalsatiaLink.End);
                    // In the main text the range is moved right by one position for each comment
                    // anchored in its paragraph before it, and then widened by one for each
                    // comment inside it. For example, 50–60 with two earlier comments becomes
                    // 52–62, and one comment inside then makes it 52–63.
                    if (zalsatiaLink.WordStoryType.WordStoryType == WdStoryType.wdMainTextStory)
                    {
                        var commentsOffset = GetCommentsOffset(storageRange);
                        storageRange.Start = storageRange.Start + commentsOffset;
                        storageRange.End = storageRange.End + commentsOffset;
                        storageRange.End = storageRange.End + storageRange.Comments.Count;
                    }
                    // The font is stored from a duplicate so that later changes to storageRange
                    // during Render do not move the stored copy. A null result means nothing is
                    // kept for undo, but the range is still rendered.
                    var analyzedRangeFont = AnalyzedRangeFont.StoreCitationOrEntityFont(storageRange.Duplicate); 
                    if (analyzedRangeFont != null)
                    {
                        analyzedRangeFont.RangeType = zalsatiaLink.LinkType;
                        m_analyzedRangeFonts.Add(analyzedRangeFont);
                    }
                    zalsatiaLink.Render(CurrentDocument, storageRange, linkType, showMultipleSignal, onlyShowNegativeSignals, doNotShowSignals, includeHyperlinkinDoc);
                    count = count + 1;
                }
            }
            finally
            {
                CurrentDocument.Application.ScreenUpdating = true;
            }
        }

           /// <summary>
           /// Counts the comments between the start of the range's first paragraph and the range
           /// start. Any error is logged and gives 0, which leaves the range unshifted.
           /// </summary>
           private int GetCommentsOffset(Range range)
        {
            try
            {
                Range prvRange = range.Duplicate;
                Paragraph paragraph = prvRange.Paragraphs.First;
                prvRange.SetRange(paragraph.Range.Start, range.Start);
                return prvRange.Comments.Count;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteInfo(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Replaces the citation collection, its offset binders and its cite contexts with those of
        /// the incoming context. Entities are left as they were, and a null context changes
        /// nothing.
        /// </summary>
        private void SetWindowCitations(Context context)
        {
            try
            {
                if (context != null)
                {
                    if (Context == null)
                    {
                        Context = new Context();
                    }
                    Context.SetCitationCollection(context.Citations);
                    Context.InitCitationRangeOffsets(context.CitationRangeOffsets);
                    Context.InitCiteContexts(context.CiteContexts);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The entity counterpart of SetWindowCitations. Only ExecuteAnalyze calls it, so the other
        /// Execute methods keep whatever entities an earlier analysis left.
        /// </summary>
        private void SetWindowEntities(Context context)
        {
            try
            {
                if (context != null)
                {
                    if (Context == null)
                    {
                        Context = new Context();
                    }
                    Context.SetEntityCollection(context.Entities);
                    Context.InitEntitiesRangeOffsets(context.EntitiesRangeOffsets);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Query stirng for Dt Citations
        /// </summary>
        /// <param name="dtCitesList">All citations in document</param>
        /// <returns>Xml string for DT Citations</returns>
        public static string GetCitationQueryString(List<DTCitations> dtCitesList)
        {
            // Returns null for a null or empty list and also when serialization fails; otherwise
            // it returns the XmlSerializer output for the list's runtime type.
            try
            {
                string xmlCitesList = null;
                if (dtCitesList != null && dtCitesList.Count > 0)
                {

                    //We can convert to well formed xml document using xdocuments,but we need to convert it back to well formed xml string, which in turn takes more time
                    StringBuilder sb = new StringBuilder();
                    using (XmlWriter writer = XmlWriter.Create(sb))
                    {
                        //Let us convert the List object to XML string by using the XmlSerializer
                        XmlSerializer xsSubmit = new XmlSerializer(dtCitesList.GetType());
                        xsSubmit.Serialize(writer, dtCitesList);
                        xmlCitesList = sb.ToString();
                    }
                }
                return xmlCitesList;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Runs the full pass: it loads both citations and entities, maps all of their offsets, and
        /// renders them with the enum's zero link type.
        /// </summary>
        public void ExecuteAnalyze(CitationEventArgs args, dynamic progressScreen, bool showMultipleSignal = false)
        {
            if (CurrentDocument == null)
            {
                return;
            }

            // A read-only protected document is unprotected so that the rendering can edit it.
            // Other protection types are left as they are.
            if (CurrentDocument.ProtectionType == WdProtectionType.wdAllowOnlyReading)
            {
                CurrentDocument.Unprotect();
            }

            if (args != null)
            {
                this.SetWindowCitations(args.Context);
                this.SetWindowEntities(args.Context);                
            }
            else
            {
                return;
            }

            // PrepareZalsatiaLinks returns an empty list rather than null when there is no Context, so
            // the Where call below is always safe to run.
            List<StoryRange> zalsatiaLinks = this.PrepareZalsatiaLinks(args.IsDTCitation);
            // Only case links are kept for SortAllCitations; entity ranges and other link types
            // are left out.
            this._citedCasesRanges = zalsatiaLinks.Where(link => link.LinkType == TelbenoLinkType.CaseLink).ToList();

            this.RenderCitationsAndEntities(zalsatiaLinks, progressScreen, (PermanentHyperlink)0, showMultipleSignal);

            // Clearing the undo stack and setting Saved keeps the rendering edits from being
            // undone one step at a time and keeps Word from reporting the document as changed.
            this.CurrentDocument.UndoClear();
            this.CurrentDocument.Saved = true;
        }

        /// <summary>
        /// Like ExecuteAnalyze, but it loads only citations and passes the signal and hyperlink
        /// flags through. When it is told to show no signals and embed no hyperlinks, it still
        /// builds the ranges for SortAllCitations but writes nothing into the document.
        /// </summary>
        public void ExecuteShepardize(CitationEventArgs args, dynamic progressScreen, bool showMultipleSignal, bool onlyShowNegativeSignals = false, bool doNotShowSignals = false, bool includeHyperlinkinDoc = true)
        {
            if (CurrentDocument == null)
            {
                return;
            }

            if (CurrentDocument.ProtectionType == WdProtectionType.wdAllowOnlyReading)
            {
                CurrentDocument.Unprotect();
            }

            if (args != null)
            {
                this.SetWindowCitations(args.Context);                
            }
            else
            {
                return;
            }

            Application.DoEvents();
            // prepareEntities is false, so entities are not mapped or counted even if Context
            // still holds some.
            List<StoryRange> zalsatiaLinks = this.PrepareZalsatiaLinks(args.IsDTCitation, false);
            this._citedCasesRanges = zalsatiaLinks.Where(link => link.LinkType == TelbenoLinkType.CaseLink).ToList();

            if (includeHyperlinkinDoc || !doNotShowSignals)
            {
                this.RenderCitationsAndEntities(zalsatiaLinks, progressScreen, (PermanentHyperlink)0, showMultipleSignal, onlyShowNegativeSignals, doNotShowSignals, includeHyperlinkinDoc);
            }
            else
            {
                if (progressScreen != null)
                {
                    progressScreen.UpdateProgress("PreparingResults");
                }
                Application.DoEvents();
            }

            this.CurrentDocument.UndoClear();
            this.CurrentDocument.Saved = true;
        }

        /// <summary>
        /// Renders the citations with the link type the caller chooses, without multiple signals
        /// and with the default signal flags. Unlike the other two it does not check the document
        /// for null or protection first.
        /// </summary>
        public void ExecutePermanentHyperlink(CitationEventArgs args, dynamic progressScreen, PermanentHyperlink linkType)
        {
            if (args != null)
            {
                this.SetWindowCitations(args.Context);
            }
            else
            {
                return;
            }
            List<StoryRange> zalsatiaLinks = this.PrepareZalsatiaLinks(args.IsDTCitation, false);
            this._citedCasesRanges = zalsatiaLinks.Where(link => link.LinkType == TelbenoLinkType.CaseLink).ToList();

            this.RenderCitationsAndEntities(zalsatiaLinks, progressScreen, linkType, false);

            this.CurrentDocument.UndoClear();
            this.CurrentDocument.Saved = true;
        }
        
        #endregion

        #region Public Static Properties
        public static int ZalsatiaLinkCount { get; set; }
        #endregion

        #region Private Members

        /// <summary>
        /// This method construct StoryRanges for LinkOffsets
        /// </summary>
        /// <returns>List of links</returns>
        private List<StoryRange> PrepareZalsatiaLinks(bool isDTCitation, bool prepareEntities = true)
        {
            // When there is no Context the list comes back empty, never null, so callers can
            // filter it straight away.
            List<StoryRange> citeLinks = new List<StoryRange>();
            if (this.Context != null)
            {
                if (this.Context.Citations != null)
                {
                    // Following logic is used to create the StoryRange for rendering citation signal and decorations
                    CitationsCount = this.Context.Citations.Count;
                    foreach (Telbeno.Zalsatia.Common.ICitation cite in this.Context.Citations)
                    {
                        foreach (Offset cites in cite.Offsets)
                        {
                            // The per-offset IsDTEntity flag, not the isDTCitation argument,
                            // decides whether positions are taken as they are or mapped through
                            // the binders. Offsets that cannot be mapped give null and are
                            // skipped.
                            var telbenoRange = TelbenoRange(cites, cites.WordStoryType.IsDTEntity, true);
                            if (telbenoRange == null)
                            {
                                continue;
                            }
                            telbenoRange.Citation = cite;
                            citeLinks.Add(telbenoRange);
                        }

                        //Do Events to avoid the UI blocking till all citation are not processed.
                        Application.DoEvents();
                    }
                }
                if (prepareEntities)
                {
                    if (this.Context.Entities != null)
                    {
                        this.EntitiesCount = this.Context.Entities.Count;
                        foreach (Telbeno.Zalsatia.Common.Entity entity in this.Context.Entities)
                        {
                            foreach (Offset entityOffset in entity.Offsets)
                            {
                                var telbenoRange = TelbenoRange(entityOffset, entityOffset.WordStoryType.IsDTEntity, true);
                                if (telbenoRange == null)
                                {
                                    continue;
                                }
                                telbenoRange.Entity = entity;
                                citeLinks.Add(telbenoRange);
                            }

                            //Do Events to avoid the UI blocking till all citation are not processed.
                            Application.DoEvents();
                        }
                    }
                }
                // Uses StoryRange's own ordering, so the rendering order follows that comparison
                // rather than the order of the collections.
                citeLinks.Sort();
            }
            return citeLinks;
        }

        /// <summary>
        /// Builds one StoryRange from an offset. DT offsets keep their raw position and position
        /// plus length. Other offsets have both ends mapped through GetRangePoint, and the method
        /// returns null when either end has no covering binder.
        /// </summary>
        private StoryRange TelbenoRange(Offset offset, bool isDTCitation, bool isCitation = true)
        {
            int start;
            int end;
            bool selectedText = false;
            try
            {
                if (isDTCitation)
                {
                    start = offset.Position;
                    end = offset.Position + offset.Length;
                }
                else
                {
                    start = this.GetRangePoint(offset.Position, isCitation, selectedText);
                    end = this.GetRangePoint(offset.Position + offset.Length, isCitation, selectedText);

                    if (start.Equals(-1) || end.Equals(-1))
                    {
                        return null;
                    }
                }
                // Snapping in GetRangePoint can map both ends to the same point. For example,
                // offsets 105–110 in a binder of 100–120 against 200–205 both map to 200. The ends
                // are then remapped linearly to 205–210, so the range is not empty.
                if (start == end)
                {
                    selectedText = true;
                    start = this.GetRangePoint(offset.Position, isCitation, selectedText);
                    end = this.GetRangePoint(offset.Position + offset.Length, isCitation, selectedText);
                }
                // Usually the range's own start, but see below.
                int rangeStartForSorting = start;
                Footnotes footnotesRef = CurrentDocument.Footnotes;
                // A footnote range is sorted by the position of its reference mark in the main
                // text, so a citation in a footnote falls where the footnote is cited. The first
                // footnote that wholly contains the range wins.
                if (WdStoryType.wdFootnotesStory == offset.WordStoryType.WordStoryType)
                {
                    foreach (Footnote footnote in footnotesRef)
                    {
                        if (start >= footnote.Range.Start && end <= footnote.Range.End)
                        {
                            rangeStartForSorting = footnote.Reference.Start;
                            break;
                        }
                    }
                }
                StoryRange storyRange = new StoryRange();
                storyRange.Start = start;
                storyRange.End = end;
                storyRange.WordStoryType = offset.WordStoryType;
                storyRange.RangeStartForSorting = rangeStartForSorting;
                return storyRange;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Maps an analysis offset to a Word character position using the first binder whose offset
        /// span contains it. When two binders share a boundary, the earlier one in the collection
        /// is used.
        /// </summary>
        private int GetRangePoint(int offsetPosition, bool IsCitation = true, bool selectedText = true)
        {
            try
            {
                RangeOffsetBinder offsetBinder = null;
                if (IsCitation)
                {
                    offsetBinder = this.Context.CitationRangeOffsets.Where(p => p.OffsetStart <= offsetPosition && p.OffsetEnd >= offsetPosition).FirstOrDefault();
                }
                else
                {
                    offsetBinder = this.Context.EntitiesRangeOffsets.Where(p => p.OffsetStart <= offsetPosition && p.OffsetEnd >= offsetPosition).FirstOrDefault();
                }
                // -1 tells TelbenoRange that no binder covers this offset, and that offset is
                // then skipped.
                if (offsetBinder == null)
                {
                    return -1;
                }

                int startOffset = offsetBinder.OffsetStart;
                int startRange = offsetBinder.RangeStart;
                int end = 0;
                // Linear mapping is used when the offset span is no longer than the range span, or
                // exactly two longer. For example, binder 100–110 against 200–212 maps 105 to 205,
                // and 100–114 against 200–212 also maps linearly.
                if (offsetBinder.OffsetEnd - offsetBinder.OffsetStart <= offsetBinder.RangeEnd - offsetBinder.RangeStart || ((offsetBinder.OffsetEnd - offsetBinder.OffsetStart) == (offsetBinder.RangeEnd - offsetBinder.RangeStart + 2)))
                {
                    end = offsetPosition - startOffset + startRange;
                }
                else
                {
                    // Otherwise the point snaps to an end of the range. For binder 100–120 against
                    // 200–205, position 120 gives 205 and any other position gives 200.
                    end = offsetBinder.OffsetEnd == offsetPosition ? offsetBinder.RangeEnd : offsetBinder.RangeStart;
                }

                // When selectedText is set, the linear mapping is used whatever the span sizes
                // are. TelbenoRange relies on this to reopen a range that snapping collapsed.
                if (selectedText)
                {
                    end = offsetPosition - startOffset + startRange;
                }

                return end;

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // An exception gives 0, not -1, so TelbenoRange does not skip that offset.
                return 0;
            }
        }

        /// <summary>
        /// Sets each citation's PageNumber to the page of its first case hyperlink, scanning every
        /// story. The hyperlink Id is a 1-based index into Citations.
        /// </summary>
        private void CalculateAndApplyPageNumbers()
        {
            try
            {
                foreach (Citation citaions in Context.Citations)
                {
                    // Every page number is reset first, so 0 marks a citation that has not been
                    // seen yet.
                    citaions.PageNumber = 0;
                }

                foreach (dynamic storyRanges in CurrentDocument.StoryRanges)
                {
                    WdStoryType storyType = (WdStoryType)storyRanges.StoryType;
                    foreach (Hyperlink hyperlink in CurrentDocument.StoryRanges[storyType].Hyperlinks)
                    {
                        TelbenoLinkInfo linkInfo = TelbenoLinkInfo.GetLinkInfo(hyperlink.Target);
                        if (linkInfo.LinkType == TelbenoLinkType.CaseLink)
                        {
                            int pageNum = (int)hyperlink.Range.Information[WdInformation.wdActiveEndPageNumber];
                            int linkId = int.Parse(linkInfo.Id, CultureInfo.CurrentCulture);
                            int lastSetPageNumber = Context.Citations[linkId - 1].PageNumber;
                            // The smallest page number wins. For links on pages 5, 3 and 7 in that
                            // order, the values go 5, then 3, and then page 7 is skipped because 3
                            // is already lower.
                            if (lastSetPageNumber > 0 && lastSetPageNumber < pageNum)
                            {
                                continue;
                            }
                            this.Context.Citations[linkId - 1].PageNumber = pageNum;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);

            }
        }

        /// <summary>
        /// Rebuilds the citation collection in document order from the last run's case ranges.
        /// Ranges are ordered by RangeStartForSorting and then by Start; endnote citations are held
        /// back and appended at the end in their original order. Each range adds its citation, so a
        /// citation with several case offsets appears several times.
        /// </summary>
        public void SortAllCitations()
        {   
            try
            {
                //End notes and footnotes could be adjacent text and need sorting
                IEnumerable<StoryRange> endnote = this._citedCasesRanges.Where(endStory => endStory.WordStoryType.WordStoryType == WdStoryType.wdEndnotesStory);

                // With this ordering, a footnote citation whose reference mark is at 5 comes
                // before a main-text citation at 10, even though the footnote text lies later in
                // its own story.
                var casesToSort = from citeStory in this._citedCasesRanges
                                  orderby citeStory.RangeStartForSorting, citeStory.Start
                                  select citeStory;

                Collection<ICitation> caseResources = new Collection<ICitation>();
                foreach (var cases in casesToSort)
                {
                    // Add to Case Collection
                    if (cases.WordStoryType.WordStoryType == WdStoryType.wdEndnotesStory)
                    {
                        continue;
                    }
                    if (cases.Citation != null)
                    {
                        caseResources.Add(cases.Citation);
                    }
                }
                // The endnote query is lazy and is evaluated here over the same list. Unlike the
                // loop above, it adds citations without a null check.
                foreach (var cases in endnote)
                {
                    caseResources.Add(cases.Citation);
                }
                // Replaces the collection that Context had, so FirstCitation and any index-based
                // lookups now follow this order. If no Execute call has run yet, the null list
                // throws here and the error is only logged.
                this.Context.SetCitationCollection(caseResources);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Null when there is no Context or no citations; otherwise the first citation in the
        /// current collection order.
        /// </summary>
        public ICitation FirstCitation
        {
            get
            {
                if (Context != null && Context.Citations != null)
                {
                    return this.Context.Citations.FirstOrDefault();
                }
                return null;
            }
        }

        /// <summary>
        /// Assigns by indexer, so running it again overwrites the same keys instead of throwing on
        /// duplicates.
        /// </summary>
        private void FillImageLookupValues()
        {
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.Others] = "FormatShepardize15x15.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsHidden] = "IconSignalHidden.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsNegative] = "IconSignalNegative.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsAlert] = "IconSignalAlert.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsQuestionedAnalysis] = "IconSignalQuestionedAnalysis.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsCaution] = "IconCaution.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsPositive] = "IconSignalPositive.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsAnalysisAvailable] = "IconSignalAnalysisAvailable.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.SignalsCitationInformation] = "IconSignalCiteInfoAvailable.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.CitationCountInformation] = "IconCitation.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.StatusColorPositive] = "IconPositive.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.StatusColorCaution] = "IconCautionary.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.StatusColorNegative] = "IconNegative.gif";
            m_ShepardsSignalImages[(int)TelbenoAnalyzeCodes.StatusColorNeutral] = "IconNeutral.gif";
        }
        #endregion
    }
}
