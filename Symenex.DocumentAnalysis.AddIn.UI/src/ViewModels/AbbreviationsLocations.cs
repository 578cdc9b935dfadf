/*
 * Positions an abbreviations entry can take: first, last, or between notes and source in either
 * order. There are also three unknown variants, including unknown at the start or at the end.
 */
using log4net;
using Microsoft.Office.Interop.Word;
using System;
using Microsoft.Office.Core;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.Licensing;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum AbbreviationsLocations
    {
        /// <summary>
        /// Value 0, so a default-initialised field of this type reads as Unknown.
        /// </summary>
        Unknown,
        UnknownFirst,
        UnknownLast,
        First,
        AfterNotesBeforeSource,
        AfterSourceBeforeNotes,
        Last
    }
}
