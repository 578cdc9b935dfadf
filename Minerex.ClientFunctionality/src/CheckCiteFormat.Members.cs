using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Minerex.ClientFunctionality
{
    public partial class CheckCiteFormat
    {
        private IZalsatiaAPI _zalsatiaApi;
        private WordAbstractDoc wDoc;

        /// <summary>A new cite format: the document's cites are brought up to date and the list shown again.</summary>
        private void citeFormatChanged(object sender, VBAMacros.SetCiteFormatArgs e)
        {
            if (Cites == null) return;
            new RefreshDocumentCites().Process(this, true);
        }

        /// <summary>The names of the cites the cite refers to (its parent, the parent's parent...).</summary>
        public List<string> GetParentListForCite(DocToolsCite cite, Range range)
        {
            var parents = new List<string>();
            for (DocToolsCite parent = cite == null ? null : cite.refers_to; parent != null && !parents.Contains(parent.name); parent = parent.refers_to)
            {
                parents.Add(parent.name);
            }
            return parents;
        }

        /// <summary>Applies the cite kernel's answer for the re-parented cite and links it to its new parent.</summary>
        private void ApplyReparentingChanges(DocToolsCite child, DocToolsCite newParent, string returnedXml)
        {
            if (!string.IsNullOrEmpty(returnedXml))
            {
                new WordAbstractDoc(oDoc, _zalsatiaApi).applyAbstractDoc(returnedXml);
            }
            child.refers_to = newParent;
        }
    }

    public partial class CheckCiteFormatHelpers
    {
        /// <summary>Makes the cite managed: its bookmark then holds the corrected text (or the text as it stands, with useCurrent).</summary>
        public void ManageCite(DocToolsCite cite, bool useCurrent)
        {
            if (useCurrent && oDoc.Bookmarks.Exists(cite.name))
            {
                cite.current_string = oDoc.Bookmarks[cite.name].Range.Text;
            }
            cite.isManaged = true;
            cite.changed = true;
            ReplaceBookmarkText(cite);
        }

        /// <summary>Puts the cite list in document order and tells the listeners, when asked.</summary>
        public void UpdateCiteList(CheckCiteFormat ccf, bool fireCiteUpdateEvent)
        {
            if (ccf.Cites != null)
            {
                ccf.Cites.Sort(new DocToolsCiteComparer(oDoc));
            }
            if (fireCiteUpdateEvent)
            {
                ccf.FireCiteListUpdate();
            }
        }

        /// <summary>Writes the cite's current text (without format tags) into its bookmark, which is kept over the new text.</summary>
        public void ReplaceBookmarkText(DocToolsCite cite)
        {
            if (cite.current_string == null || !oDoc.Bookmarks.Exists(cite.name)) return;
            Range r = oDoc.Bookmarks[cite.name].Range;
            string text = System.Text.RegularExpressions.Regex.Replace(cite.current_string, "<.*?>", "");
            if (r.Text != text)
                r.Text = text;
            object bookmarkRange = r;
            oDoc.Bookmarks.Add(cite.name, ref bookmarkRange);
        }

        public void UpdateMergeCites(CheckCiteFormat ccf, List<DocToolsCite> theCites, dynamic progressScreen = null)
        {
            ccf.UpdateMergeCites(theCites, progressScreen);
        }
    }

    public partial class UseSuggestionAction
    {
        /// <summary>The cite's text as it stands in the document.</summary>
        private string GetPreviousCiteForVariable(string bookmarkName)
        {
            return oDoc.Bookmarks.Exists(bookmarkName) ? oDoc.Bookmarks[bookmarkName].Range.Text : null;
        }

        private void ManageCite(DocToolsCite cite, bool useCurrent)
        {
            ccfHelperMethods.ManageCite(cite, useCurrent);
        }

        /// <summary>Keeps the text before the suggestion in UNDO_&lt;name&gt;, where undo reads it.</summary>
        private void AddOriginalTextToWordVariable(string bookmarkName, string originalText)
        {
            if (originalText == null) return;
            WordControl.SetVariable(oDoc, "UNDO_" + bookmarkName, originalText);
        }

        /// <summary>Puts the text from before the suggestion back into the cite's bookmark.</summary>
        private void SetCiteToOriginal(DocToolsCite cite, string previousCite)
        {
            cite.current_string = previousCite;
            if (oDoc.Bookmarks.Exists(cite.name))
                ReplaceBookmarkText(oDoc.Bookmarks[cite.name], previousCite);
        }

        /// <summary>Adds every cite that refers to the parent (and their own children) to the list.</summary>
        private void GetChildListForCite(DocToolsCite parentCite, List<DocToolsCite> children)
        {
            if (parentCite == null) return;
            foreach (DocToolsCite cite in _ccf.Cites)
            {
                if (cite.refers_to != null && cite.refers_to.name == parentCite.name && !children.Contains(cite))
                {
                    children.Add(cite);
                    GetChildListForCite(cite, children);
                }
            }
        }
    }
}
