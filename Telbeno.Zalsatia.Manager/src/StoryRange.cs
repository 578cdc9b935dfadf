/*
 * Holds one linked span of a Word story and renders its link onto a Word range. The span carries
 * start and end positions, a bookmark, and either a citation or an entity. Assigning a non-null
 * Citation or Entity sets LinkType, so the last non-null assignment decides which render path
 * runs; assigning null leaves LinkType as it was. Ordering, equality and the hash look only at
 * Start, and CompareTo is reversed, so sorting puts larger Start values first. Both citation
 * render paths switch Word's picture wrap option to inline while the link manager inserts the
 * link, and write the earlier value back when that call returns normally.
 */
using System;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Manager
{
    public class StoryRange : IComparable<StoryRange> 
    {
        public int Start { get; set; }
        public int End { get; set; }

        public int RangeStartForSorting { get; set; }
        public Microsoft.Office.Interop.Word.Bookmark bookmark { get; set;}

        public TelbenoLinkType LinkType { get; set; }

        public StoryType WordStoryType { get; set; }

        ICitation _citation;
        Entity _entity;

        public ICitation Citation
        {
            get
            {
                return _citation;
            }
            set
            {
                _citation = value;

                // A null value clears the citation but keeps the previous LinkType.
                if(_citation != null)
                    LinkType = TelbenoLinkType.Citation;
            }
        }

        public Entity Entity 
        { 
            get
            {
                return _entity;
            }
            set
            {
                _entity = value;

                if(_entity != null)
                    LinkType = TelbenoLinkType.Entity;
            }
        }



        #region IComparable<StoryRange> Members

        /// <summary>
        /// Reversed order: with this.Start 10 and other.Start 40, this returns 40.CompareTo(10) =
        /// 1, so this sorts after other. Any range counts as greater than null.
        /// </summary>
        public int CompareTo(StoryRange other)
        {
            if (other == null)
                return 1;

            return other.Start.CompareTo(this.Start);
        }

        #endregion

        #region IEquatable<StoryRange> Members

        public override bool Equals(object obj)
        {
            StoryRange other = obj as StoryRange;

            if (other == null)
                return false;

            // Two ranges with the same Start are equal even when End, bookmark or link differ.
            return this.CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            // Matches Equals, since equal ranges always share Start.
            return Start.GetHashCode();
        }

        /// <summary>
        /// Same reference, including both null, gives 0 and a null left gives -1. A null right
        /// reaches CompareTo, which gives 1.
        /// </summary>
        public static int Compare(StoryRange left, StoryRange right)
        {
            if ((object)left == (object)right)
                return 0;

            if ((object)left == null)
                return -1;

            return left.CompareTo(right);
        }

        public static bool operator ==(StoryRange left, StoryRange right)
        {
            // The casts to object keep the null tests from calling this operator again.
            return (object)left == null ? (object)right == null : left.Equals(right);
        }

        public static bool operator !=(StoryRange left, StoryRange right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Follows the reversed CompareTo, so a &lt; b holds when a.Start is larger than b.Start.
        /// </summary>
        public static bool operator <(StoryRange left, StoryRange right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(StoryRange left, StoryRange right)
        {
            return Compare(left, right) > 0;
        } 

        #endregion

        /// <summary>
        /// Returns without effect when the window or range is null. A LinkType other than Citation
        /// or Entity renders nothing.
        /// </summary>
        public void Render(IOfficeWindow officeWindow, Microsoft.Office.Interop.Word.Range range, bool onlyShowNegativeSignals, bool doNotShowSignals, bool includeHyperlinkinDoc = true)
        {
            if (officeWindow == null)
                return;

            if (range == null)
                return;

            switch(LinkType)
            {
                case TelbenoLinkType.Citation:
                    RenderCitation(officeWindow, range, onlyShowNegativeSignals, doNotShowSignals, includeHyperlinkinDoc);
                    break;
                case TelbenoLinkType.Entity:
                    RenderEntity(officeWindow, range);
                    break;
            }
        }

        private void RenderCitation(IOfficeWindow officeWindow, Microsoft.Office.Interop.Word.Range range, bool onlyShowNegativeSignals, bool doNotShowSignals, bool includeHyperlinkinDoc = true)
        {
            // The current wrap option is read first so it can be written back after the link is
            // inserted.
            Microsoft.Office.Interop.Word.WdWrapTypeMerged currentWrapType = officeWindow.Document.Application.Options.PictureWrapType;
            if (currentWrapType != Microsoft.Office.Interop.Word.WdWrapTypeMerged.wdWrapMergeInline)
                officeWindow.Document.Application.Options.PictureWrapType = Microsoft.Office.Interop.Word.WdWrapTypeMerged.wdWrapMergeInline;

            // Either permanent-link button produces a plain hyperlink of kind None, and the signal
            // options are not used.
            if (officeWindow.IsPermanentHyperlinkPressed || officeWindow.IsPermanentShepLinkPressed)
            {
                TelbenoLinkManager.ShowHyperLink(officeWindow.Document, Citation, range, PermanentHyperlink.None);
            }
            else
            {
                bool showMultipleSignal;

                // Multiple signals are shown only under the LNMicrosoftOfficeAddin adaptation, and
                // only while the cited-cases button is pressed.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LNMicrosoftOfficeAddin))
                {
                    showMultipleSignal = officeWindow.IsCitedCasesPressed;
                }
                else
                {
                    showMultipleSignal = false;
                }
                TelbenoLinkManager.ShowCitationLink(officeWindow.Document, Citation, range,
                                                    showMultipleSignal, onlyShowNegativeSignals,
                                                    doNotShowSignals, includeHyperlinkinDoc);
            }

            // Restores the wrap option even when it was already inline.
            officeWindow.Document.Application.Options.PictureWrapType = currentWrapType;
        }

        private void RenderEntity(IOfficeWindow officeWindow, Microsoft.Office.Interop.Word.Range range)
        {
            TelbenoLinkManager.ShowEntityLink(officeWindow.Document, Entity, range);
        }

        /// <summary>
        /// Document-based overload: the caller passes the permanent-link kind and the signal choice
        /// instead of having them read from a window.
        /// </summary>
        public void Render(Microsoft.Office.Interop.Word.Document currentDocument, Microsoft.Office.Interop.Word.Range range, PermanentHyperlink linkType, bool showMultipleSignal, bool onlyshowNegativeSignals, bool doNotShowSignals, bool includeHyperlinkinDoc = true)
        {
            if (currentDocument == null)
                return;

            if (range == null)
                return;

            switch (LinkType)
            {
                case TelbenoLinkType.Citation:
                    RenderCitation(currentDocument, range, linkType, showMultipleSignal, onlyshowNegativeSignals, doNotShowSignals, includeHyperlinkinDoc);
                    break;
                case TelbenoLinkType.Entity:
                    RenderEntity(currentDocument, range);
                    break;
            }
        }

        private void RenderEntity(Microsoft.Office.Interop.Word.Document currentDocument, Microsoft.Office.Interop.Word.Range range)
        {
            TelbenoLinkManager.ShowEntityLink(currentDocument, Entity, range);
        }

        private void RenderCitation(Microsoft.Office.Interop.Word.Document currentDocument, Microsoft.Office.Interop.Word.Range range, PermanentHyperlink linkType, bool showMultipleSignal, bool onlyShowNegativeSignal, bool doNotShowSignals, bool includeHyperlinkinDoc = true)
        {
            Microsoft.Office.Interop.Word.WdWrapTypeMerged currentWrapType = currentDocument.Application.Options.PictureWrapType;

            if (currentWrapType != Microsoft.Office.Interop.Word.WdWrapTypeMerged.wdWrapMergeInline)
                currentDocument.Application.Options.PictureWrapType = Microsoft.Office.Interop.Word.WdWrapTypeMerged.wdWrapMergeInline;

            // Any kind other than None produces a hyperlink of that kind; None produces the
            // citation link with its signal options.
            if (!linkType.Equals(PermanentHyperlink.None))
            {
                TelbenoLinkManager.ShowHyperLink(currentDocument, Citation, range, linkType);
            }
            else
            {
                TelbenoLinkManager.ShowCitationLink(currentDocument, Citation, range, showMultipleSignal,
                                                    onlyShowNegativeSignal, doNotShowSignals, includeHyperlinkinDoc);
            }

            currentDocument.Application.Options.PictureWrapType = currentWrapType;
        }
    }
}
