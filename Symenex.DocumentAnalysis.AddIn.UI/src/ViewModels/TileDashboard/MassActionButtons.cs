/*
 * Bit flags for mass-action buttons, so several can be combined in one value.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard
{
    [Flags]
    public enum MassActionButtons
    {
        /// <summary>
        /// None is 0 and each other member takes one bit, from bit 0 to bit 12. For example, Review
        /// | Report is 1 + 4 = 5, and Fix alone is 256.
        /// </summary>
        None,
        Review = 1,
        Flag = 1 << 1,
        Report = 1 << 2,
        AddAbbreviation = 1 << 3,
        EditAbbreviation = 1 << 4,
        RemoveAbbreviation = 1 << 5,
        Mark = 1 << 6,
        InsertLoa = 1 << 7,
        Fix = 1 << 8,
        Hide = 1 << 9,
        Assign = 1 << 10,
        InsertToa = 1 << 11,
        ShowToa = 1 << 12
    }
}
