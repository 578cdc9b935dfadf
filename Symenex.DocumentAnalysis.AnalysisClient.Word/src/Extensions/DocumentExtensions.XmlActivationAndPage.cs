using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Exceptions;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions
{
    public static partial class DocumentExtensions
    {
        /// <summary>
        /// The Flat OPC XML to analyse: the range alone for a partial scan, otherwise the whole
        /// document with all its stories. Failures of Word while exporting are reported as a
        /// corrupt document, corrupt graphics or lack of memory.
        /// </summary>
        public static string TryGetRangeXml(this Document document, Range range, bool partialScan)
        {
            try
            {
                return partialScan ? range.WordOpenXML : document.WordOpenXML;
            }
            catch (COMException ex) when (ex.ErrorCode == ShapeMemoryError || ex.ErrorCode == ShapeMemoryError1)
            {
                throw new CorruptGraphicsException(ex);
            }
            catch (OutOfMemoryException ex)
            {
                throw new GetXmlOutOfMemoryException(ex);
            }
            catch (COMException ex)
            {
                throw new CorruptDocumentException(ex);
            }
        }

        /// <summary>
        /// Runs the action now when the document is the active one; otherwise once its window is
        /// next activated.
        /// </summary>
        public static void RunWhenDocumentIsActive(this Document document, Action action)
        {
            var application = document.Application;
            if (application.ActiveDocument == document)
            {
                action();
                return;
            }

            ApplicationEvents4_WindowActivateEventHandler handler = null;
            handler = (activatedDocument, window) =>
            {
                if (activatedDocument != document) return;
                application.WindowActivate -= handler;
                action();
            };
            application.WindowActivate += handler;
        }

        /// <summary>
        /// The page that holds the selection, through Word's predefined "\Page" bookmark; null
        /// when Word cannot give it.
        /// </summary>
        public static Range GetCurrentPageRange(this Document document)
        {
            try
            {
                return document.ActiveWindow.Selection.Bookmarks[@"\Page"].Range;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
