/*
 * Exposes, as read-only properties, the Office control id strings for editing the header and
 * closing the header and footer view.
 */
using Microsoft.Win32;
using Microsoft.CSharp.RuntimeBinder;
using System.Windows.Forms;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities
{
    public static class MsoIdHelper
    {
        public static string HeaderFooterEditHeader => "HeaderFooterEditHeader";

        public static string HeaderFooterClose => "HeaderFooterClose";
    }
}
