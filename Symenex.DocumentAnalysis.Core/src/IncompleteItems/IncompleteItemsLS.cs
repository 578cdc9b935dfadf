/*
 * Narrows IncompleteItems by adding the extra ignore color "0000FF" and leaving out the
 * field-spaces, bullet and strikethrough groups.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.IncompleteItems
{
    internal class IncompleteItemsLS : IncompleteItems
    {
        public IncompleteItemsLS()
        {
            AdditionalIgnoreColor = "0000FF";
        }
        
        protected override bool IncludeResult(string group, ISequentialTokenPlus token)
        {
            return !(
                IncompleteFieldSpacesGroup == group
                || (IncompleteBracketGroup == group && (null == token || (token.Text != "<" && token.Text != "«")))
                || IncompleteBulletGroup == group
                || IncompleteStrikethoughGroup == group);
        }
    }
}
