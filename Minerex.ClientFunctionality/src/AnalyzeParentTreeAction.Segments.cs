using System.Collections.Generic;
using System.Threading;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;

namespace Minerex.ClientFunctionality
{
    public partial class AnalyzeParentTreeAction
    {
        /// <summary>The abstract document holds one text segment for each cite of the tree that still has its mark.</summary>
        private void AddTextSegments(List<DocToolsCite> parentTree, WordAbstractDoc wordAbstractDoc, CancellationToken cancelToken, string operation, OfficeAppType appType)
        {
            wordAbstractDoc.ADoc.segments = new List<TextSegment>();
            foreach (DocToolsCite cite in parentTree)
            {
                if (cancelToken.IsCancellationRequested) return;
                if (cite == null || !oDoc.Bookmarks.Exists(cite.name)) continue;
                wordAbstractDoc.ADoc.segments.Add(wordAbstractDoc.AddSegment(oDoc, oDoc.Bookmarks[cite.name].Range, cancelToken, operation, appType));
            }
        }
    }

    public partial class SetOrRevertToCiteActions
    {
        /// <summary>The cite takes the place its mark now covers.</summary>
        private void UpdateCiteRange(DocToolsCite cite)
        {
            var document = _ccf.ODoc;
            if (!document.Bookmarks.Exists(cite.name)) return;
            var bm = document.Bookmarks[cite.name];
            cite.start = bm.Start;
            cite.end = bm.End;
            cite.readOrderIndex = WordHelpers.getReadOrderIndex(bm);
        }

        /// <summary>
        /// A statute child takes the parent's text with its own section (and parenthetical) in place
        /// of the parent's, as UpdateCaseCiteProperty does for cases.
        /// </summary>
        private void UpdateStatuteCiteProperty(DocToolsCite childCite, string parentName, string citationString, CiteProperties citeProp)
        {
            string updated = citationString ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(citeProp.Section) && !string.IsNullOrWhiteSpace(citeProp.DtcSection))
            {
                updated = updated.Replace(citeProp.Section.Trim(), citeProp.DtcSection.Trim());
            }
            if (!string.IsNullOrWhiteSpace(citeProp.Parenthetical))
            {
                updated = updated.Replace(citeProp.Parenthetical.Trim(), string.Empty);
            }
            if (!string.IsNullOrWhiteSpace(citeProp.DtcParenthetical))
            {
                updated = updated + " " + citeProp.DtcParenthetical;
            }
            childCite.current_string = System.Text.RegularExpressions.Regex.Replace(updated, @"\s+", " ").Trim();
        }
    }
}
