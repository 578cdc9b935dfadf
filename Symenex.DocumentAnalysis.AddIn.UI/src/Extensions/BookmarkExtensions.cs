/*
 * Classifies Word bookmarks by name prefix and links group bookmarks to group data. A name
 * starting with StartBookmarkUser or StartBookmarkAuto counts as a group bookmark, and the three
 * characters after the prefix are its group id. That id is looked up in
 * MicroEngineGroupNames.GroupsByGroupId to get a display name or a shading colour. The colour
 * methods write the shading of the bookmark's range, so they change the document itself.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.Core.Common;
using Bookmark = Microsoft.Office.Interop.Word.Bookmark;

namespace Symenex.DocumentAnalysis.AddIn.UI.Extensions
{
    public static class BookmarkExtensions
    {
        public static string StartBookmarkAuto => "MsEEA_";

        public static string StartBookmarkUser => "MsEEU_";

        public static bool GroupBookmark(this Bookmark bookmark)
        {
            if (bookmark.Name.StartsWith(StartBookmarkUser) || bookmark.Name.StartsWith(StartBookmarkAuto))
            {
                return true;
            }

            return false;
        }

        public static string GroupId(this Bookmark bookmark)
        {
            if (GroupBookmark(bookmark))
            {
                // Both prefixes are six characters, so the user prefix length works for either.
                // The id is characters 6 to 8, and a name shorter than nine characters makes
                // Substring throw.
                return bookmark.Name.Substring(StartBookmarkUser.Length, 3);
            }

            return string.Empty;
        }

        public static string GroupName(this Bookmark bookmark, Dictionary<EGroupName, string> groupNameLookup)
        {
            if (GroupBookmark(bookmark))
            {
                var groupId = GroupId(bookmark);
                // An id with no table entry gives an empty string, the same as a non-group
                // bookmark.
                if (MicroEngineGroupNames.GroupsByGroupId.TryGetValue(groupId, out MicroEngineGroupName group))
                {
                    // The caller's dictionary, keyed by the group's Group value, overrides the
                    // group's own name. A missing key falls back to GroupName.
                    if (groupNameLookup.TryGetValue(group.Group, out string groupName))
                    {
                        return groupName;
                    }
                    else
                    {
                        return group.GroupName;
                    }
                }
            }

            return string.Empty;
        }

        public static void ReApplyColor(
            this Bookmark bookmark)
        {
            if (GroupBookmark(bookmark))
            {
                var groupId = GroupId(bookmark);
                if (MicroEngineGroupNames.GroupsByGroupId.TryGetValue(groupId, out MicroEngineGroupName group))
                {
                    // The colour is stored as text and parsed case-insensitively into a WdColor
                    // member. If parsing fails, the range keeps its current shading.
                    if (!System.Enum.TryParse(group.WdColor, true, out WdColor wdColor))
                    {
                        return;// unable to parse color string
                    }

                    bookmark.Range.Font.Shading.BackgroundPatternColor = wdColor;
                }
            }
        }
        public static void ResetColorToWhite(
            this Bookmark bookmark)
        {
            if (GroupBookmark(bookmark))
            {
                // This applies to every group bookmark, including one whose id has no group entry.
                bookmark.Range.Font.Shading.BackgroundPatternColor = WdColor.wdColorWhite;
            }
        }

        public static bool User(this Bookmark bookmark)
        {
            if (bookmark.Name.StartsWith(StartBookmarkUser))
            {
                return true;
            }

            return false;
        }

        public static bool Auto(this Bookmark bookmark)
        {
            if (bookmark.Name.StartsWith(StartBookmarkAuto))
            {
                return true;
            }

            return false;
        }
    }
}
