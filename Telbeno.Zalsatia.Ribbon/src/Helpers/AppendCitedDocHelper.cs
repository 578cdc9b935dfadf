/*
 * Reports whether the document has the appendix bookmark and at least one hyperlink targeting
 * "LinktoAppendixDoc"; without the bookmark, hyperlinks are not checked.
 */
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    public class AppendCitedDocHelper
    {
        public static bool IsAppendCitedDocLinkExist(Document activedoc)
        {
            if (activedoc.Bookmarks.Exists("Appendix_ACD_Bookmark"))
            {
                foreach (Hyperlink link in activedoc.Hyperlinks)
                {
                    if (link.Target == "LinktoAppendixDoc")
                        return true;
                }
            }
            return false;

        }

    }
}
