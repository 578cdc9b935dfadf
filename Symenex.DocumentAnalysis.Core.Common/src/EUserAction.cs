/*
 * User actions with explicit values from 0 to 27, so each member's integer does not depend on
 * declaration order. Verbs and their past-tense outcomes, such as Fix and Fixed or Hide and
 * Hidden, share one range, and None is the zero default.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public enum EUserAction
    {
        None = 0,
        Flag = 1,
        UnFlag = 2,
        Ignore = 3,
        IgnoreAlways = 4,
        Show = 5,
        HideSource = 6,
        ShowSource = 7,
        Fix = 8,
        AddAbreviation = 9,
        EditAbbreviation = 10,
        RemoveAbbreviation = 11,
        Report = 12,
        MarkIncomplete = 13,
        InsertLoa = 14,
        InsertToa = 15,
        ShowToa = 16,
        Fixed = 17,
        Shown = 18,
        Hidden = 19,
        Forgotten = 20,
        Unhidden = 21,
        Flagged = 22,
        Unflagged = 23,
        Hide = 24,
        ChangeFlag = 25,
        Mark = 26,
        CreateAbbreviation = 27
    }
}
