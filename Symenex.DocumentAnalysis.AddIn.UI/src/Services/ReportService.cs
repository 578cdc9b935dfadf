/*
 * Produces, stores and opens analysis reports. GenerateReport records a telemetry event and asks
 * the API for the report bytes, passing the document name, user name, tile and related document
 * names. SaveReport takes report bytes like those and writes them into a fixed subfolder of the
 * temp path. It first deletes earlier report files there, then picks a name that is unused and
 * within the path limit. It returns that path, or null on failure. OpenReport takes such a path
 * and opens it read-only in the same Word application.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.Core.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public class ReportService : IReportService
    {
        /// <summary>
        /// Subfolder of the system temp path that holds generated reports. Files in it that match
        /// the report name pattern are deleted on each save.
        /// </summary>
        private static readonly string TmpSubdirectoryName = "MCCR";
        private static readonly string ReportNamePrefix = "Report - ";
        private static readonly string ReportExtension = ".docx";
        /// <summary>
        /// Limit on the full report path. PrepareReportName shortens the report name one character
        /// at a time until the path fits.
        /// </summary>
        private static readonly int MaxPathLength = 250;
        private readonly IAnalysisClientWordUi _api;
        private readonly Document _document;
        private readonly List<string> _relatedDocumentsNames;

        public ReportService(IAnalysisClientWordUi api, Document document, List<string> relatedDocumentsNames)
        {
            _api = api;
            _document = document;
            _relatedDocumentsNames = relatedDocumentsNames;
        }

        /// <summary>
        /// Every failure, including null bytes, an inaccessible temp folder or a write error, makes
        /// this return null instead of throwing.
        /// </summary>
        public string SaveReport(byte[] documentByteArray)
        {
            string reportName;

            try
            {
                var stringTmpPath = Path.Combine(Path.GetTempPath(), TmpSubdirectoryName);
                PrepareTempDirectory(stringTmpPath);
                reportName = PrepareReportName(stringTmpPath);

                // FileMode.Create overwrites any file with that name, although PrepareReportName
                // has already picked a name that does not exist.
                using (var sourceStream = new FileStream(reportName, FileMode.Create, FileAccess.ReadWrite))
                {
                    sourceStream.Write(documentByteArray, 0, documentByteArray.Length);
                    sourceStream.Flush();
                }
            }
            catch
            {
                reportName = null;
            }

            return reportName;
        }

        public void OpenReport(string fileName)
        {
            // A null or empty name, such as the null that SaveReport returns on failure, opens
            // nothing.
            if (!string.IsNullOrEmpty(fileName))
            {
                // The COM Open call takes every argument as a ref object. Type.Missing keeps
                // Word's default for an argument. Only ReadOnly (true) and AddToRecentFiles
                // (false) are set explicitly.
                object oFileName = fileName;
                object oConfirmConversions = Type.Missing;
                object oReadOnly = true;
                object oAddToRecentFiles = false;
                object oPasswordDocument = Type.Missing;
                object oPasswordTemplate = Type.Missing;
                object oRevert = Type.Missing;
                object oWritePasswordDocument = Type.Missing;
                object oWritePasswordTemplate = Type.Missing;
                object oFormat = Type.Missing;
                object oEncoding = Type.Missing;
                object oVisible = Type.Missing;
                object oOpenAndRepair = Type.Missing;
                object oDocumentDirection = Type.Missing;
                object oNoEncodingDialog = Type.Missing;
                object oXmlTransform = Type.Missing;

                _document.Application.Documents.Open(
                    ref oFileName, ref oConfirmConversions, ref oReadOnly, ref oAddToRecentFiles, ref oPasswordDocument,
                    ref oPasswordTemplate, ref oRevert, ref oWritePasswordDocument, ref oWritePasswordTemplate, ref oFormat,
                    ref oEncoding, ref oVisible, ref oOpenAndRepair, ref oDocumentDirection, ref oNoEncodingDialog,
                    ref oXmlTransform);
            }
        }

        private string PrepareReportName(string stringTmpPath)
        {
            // Keeps only the part of FullName before the first '?'. For example,
            // "Contract.docx?web=1" becomes the base name "Report - Contract".
            var reportName = ReportNamePrefix + Path.GetFileNameWithoutExtension(_document.FullName.Split('?')[0]);
            var reportIndex = 1;
            var reportFileName = Path.Combine(stringTmpPath, reportName + ReportExtension);

            // Strip the last character of the report name until we get it to an acceptable length
            while (reportFileName.Length > MaxPathLength)
            {
                reportName = reportName.Substring(0, reportName.Length - 1);
                reportFileName = Path.Combine(stringTmpPath, reportName + ReportExtension);
            }

            // Adds an index until the name is unused: "Report - A.docx", then "Report -
            // A(1).docx", then "Report - A(2).docx". Any trimming done for a longer index stays in
            // place for later attempts.
            while (File.Exists(reportFileName))
            {
                reportFileName = Path.Combine(stringTmpPath, reportName + $"({reportIndex})" + ReportExtension);
                // Strip the last character of the report name until we get it to an acceptable length
                while (reportFileName.Length > MaxPathLength)
                {
                    reportName = reportName.Substring(0, reportName.Length - 1);
                    reportFileName = Path.Combine(stringTmpPath, reportName + $"({reportIndex})" + ReportExtension);
                }

                reportIndex++;
            }

            return reportFileName;
        }

        private static void PrepareTempDirectory(string stringTmpPath)
        {
            if (!Directory.Exists(stringTmpPath))
            {
                Directory.CreateDirectory(stringTmpPath);
            }
            else
            {
                // The pattern also matches indexed names such as "Report - A(1).docx". A clash in
                // the loop above therefore only comes from a file that could not be deleted here.
                var legacyReports = Directory.GetFiles(stringTmpPath, ReportNamePrefix + "*" + ReportExtension);
                if (legacyReports.Length > 0)
                {
                    foreach (var report in legacyReports)
                    {
                        try
                        {
                            // A file that cannot be deleted is left in place, and the next save
                            // simply picks a different name.
                            File.Delete(report);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Telemetry records the cleaned tile title and the number of report items before the API
        /// call. A null reportSources or tile throws before any request is made.
        /// </summary>
        public async Task<byte[]> GenerateReport(List<IResultItem> reportSources, MicroEngineTile tile)
        {
            var properties = new Dictionary<string, string>
            {
                {"Tile", tile.Title.CleanForTelemetry()}
            };
            var metrics = new Dictionary<string, double>
            {
                {"Item Count", reportSources.Count}
            };
            AddinLogger.Instance.RecordEvent("Report", properties, metrics);
            return await _api.GenerateReport(reportSources, _document.FullName, _document.Application.UserName, tile, _relatedDocumentsNames);
        }
    }
}
