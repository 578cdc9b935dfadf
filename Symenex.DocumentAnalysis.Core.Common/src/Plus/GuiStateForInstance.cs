/*
 * Records a GUI state tied to a bookmark group and a group; values are set only by the
 * constructor, and the hash is computed once from the bookmark group id and the state.
 */
using System.Text;

namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    public class GuiStateForInstance
    {
        private int _hashcode;

        public GuiStateForInstance(string bookmarkGroupId, EGuiState guiState, string guiStateAbbr, string groupId)
        {
            BookmarkGroupId = bookmarkGroupId;
            GuiState = guiState;
            GuiStateAbbr = guiStateAbbr;
            GroupId = groupId;
        }

        public EGuiState GuiState { get; private set; }
        public string BookmarkGroupId { get; private set; }
        public string GuiStateAbbr { get; private set; }
        public string GroupId { get; private set; }

        public override int GetHashCode()
        {
            // Zero means the hash has not been computed yet; only BookmarkGroupId and GuiState
            // feed the hash, so instances that differ only in GuiStateAbbr or GroupId hash alike.
            if (_hashcode == 0)
            {
                var sb = new StringBuilder();
                sb.Append(BookmarkGroupId ?? string.Empty);
                sb.Append("|");
                sb.Append(GuiState.ToString());
                _hashcode = sb.ToString().GetHashCode();
            }
            return _hashcode;
        }

    }
}
