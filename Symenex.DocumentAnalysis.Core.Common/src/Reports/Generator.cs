/*
 * Produces report output from micro-engine results. GetReportDataFromResultsData turns a response
 * into a ReportData: rows come from GetReportDataRows, report groups from the response's report
 * tiles, and document names from its document list. GenerateOpcFromReportData then fills each
 * row's referencing text, finds an XSLT stylesheet, and transforms the serialized report XML into
 * flat OPC. That output is converted into package bytes. A stylesheet is taken either directly
 * from ReportTransformOrPrefix or from a reports folder, chosen by file-name prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common.Docx;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Common.Properties;
using Symenex.NaturalLanguageProcessor;
using System.Configuration;

namespace Symenex.DocumentAnalysis.Core.Common.Reports
{
    public class Generator
    {
        /// <summary>
        /// Uses microEngineResponse.Lists when no explicit result list is given, then serializes
        /// the resulting ReportData to an XML string.
        /// </summary>
        public static string GetReportDataFromResultsDataXml(SoftResponse microEngineResponse,
            List<MicroEngineResult> microEngineResults = null)
        {
            var reportData = GetReportDataFromResultsData(microEngineResponse, microEngineResults ?? microEngineResponse.Lists);
            return SerializationHelper.Serialize(reportData, false, false);
        }

        /// <summary>
        /// Builds the report for a whole response. Only tiles of type Report feed the group map,
        /// and every document in the response is listed in the header.
        /// </summary>
        public static ReportData GetReportDataFromResultsData(SoftResponse microEngineResponse, List<MicroEngineResult> microEngineResults)
        {
            // Map each engine name plus group name to the report group it should appear in
            var reportGroupMap = new Dictionary<string, string>();
            foreach (var microEngineTile in microEngineResponse.Tiles)
            {
                if (microEngineTile.Type == ETitleType.Report)
                {
                    foreach (var microEngineGroup in microEngineTile.Groups)
                    {
                        // The key is engine name and group name joined with no separator, for
                        // example "A" + "B" → "AB". GetReportDataRows builds its lookup keys the
                        // same way. If two groups produce the same key, the later one overwrites
                        // the earlier.
                        var key = microEngineGroup.EngineName + microEngineGroup.GroupName;
                        reportGroupMap[key] = microEngineGroup.ReportGroup;
                    }
                }
            }

            var mainDocumentId = 0;
            var reportDataRows = GetReportDataRows(microEngineResults, mainDocumentId, reportGroupMap);
            var reportData = new ReportData
            {
                ReportRows = reportDataRows,
            };
            var header = new ReportDataHeader();
            reportData.Header = header;
            var reportDocuments = new List<ReportDocument>();
            foreach (var microEngineDocument in microEngineResponse.Documents)
            {
                reportDocuments.Add(new ReportDocument
                {
                    DocumentId = microEngineDocument.Id,
                    DocumentName = microEngineDocument.Name,
                });
            }
            header.ReportDocuments = reportDocuments;
            return reportData;
        }

        public delegate int DelegateGetPageNumber(MicroEnginePhrase microEnginePhrase);


        /// <summary>
        /// Makes one row per MicroEngineResultPlus and skips other result types. Each row takes its
        /// title, group, severity, GUI state and reference path, plus per-document source counts, a
        /// report group and the message as a description. Page stays 0 in this method.
        /// </summary>
        public static List<ReportDataRow> GetReportDataRows(List<MicroEngineResult> microEngineResults,
            int mainDocumentId, Dictionary<string, string> reportGroupMap, DelegateGetPageNumber delegatePageNumber = null)
        {
            var reportDataRows = new List<ReportDataRow>();
            foreach (var microEngineResult in microEngineResults)
            {
                var microEngineResultPlus = microEngineResult as MicroEngineResultPlus;
                if (microEngineResultPlus == null) continue;
                var reportDataRow = new ReportDataRow
                {
                    Text = microEngineResultPlus.Title,
                    Category = microEngineResultPlus.GroupName,
                    Severity = microEngineResultPlus.Severity,
                    GuiState = microEngineResultPlus.GuiState,
                    ReferenceContainingPath = microEngineResultPlus.ReferenceContainingPath,
                    ReferenceContainingPathAsComponents = microEngineResultPlus.ReferenceContainingPathAsComponents
                };
                var page = 0;
                List<CountByDocument> counts = null;

                var tokenIdsIndex = 0;
                if (microEngineResultPlus.Sources != null && microEngineResultPlus.Sources.Count > 0)
                {
                    // By convention: if the first Source is an Anchor:
                    // - If it has tokens, then it gives the location where the user should fix the problem.
                    // - If it has no tokens, then it gives the main document as the location where the user should fix the problem.
                    // Otherwise it is ok to fix the problem anywhere.
                    if (microEngineResultPlus.Sources[0].Anchor)
                    {
                        if (microEngineResultPlus.Sources[0].TokenIds != null && microEngineResultPlus.Sources[0].TokenIds.Count > 0)
                        {
                            reportDataRow.Anchor = true;
                            reportDataRow.DocumentId = microEngineResultPlus.Sources[0].TokenIds[0].DocumentId;
                        }
                        // An anchor source is skipped when counting, whether or not it has tokens,
                        // so only the sources after it are counted.
                        tokenIdsIndex = 1;
                    }
                    else if (microEngineResultPlus.Sources[0].TokenIds != null && microEngineResultPlus.Sources[0].TokenIds.Count > 0)
                    {
                        reportDataRow.DocumentId = microEngineResultPlus.Sources[0].TokenIds[0].DocumentId;
                    }

                    // Scan all sources to get count of tokens by document id
                    Dictionary<Int32, Int32> countsIdIndex = null;
                    // Each source counts once, under the document of its first token. For example,
                    // an anchor followed by sources in documents 0, 0 and 2 gives counts {0: 2, 2:
                    // 1}. Counts stays null when no counted source has tokens.
                    for (int sourceIndex = tokenIdsIndex; sourceIndex < microEngineResultPlus.Sources.Count; sourceIndex++)
                    {
                        if (microEngineResultPlus.Sources[sourceIndex].TokenIds == null || microEngineResultPlus.Sources[sourceIndex].TokenIds.Count == 0) continue;
                        if (countsIdIndex == null) countsIdIndex = new Dictionary<int, int>();
                        var documentId = microEngineResultPlus.Sources[sourceIndex].TokenIds[0].DocumentId;
                        if (countsIdIndex.ContainsKey(documentId))
                        {
                            countsIdIndex[documentId]++;
                        }
                        else
                        {
                            countsIdIndex[documentId] = 1;
                        }
                    }
                    
                    if (countsIdIndex != null)
                    {
                        // Convert to list
                        counts = new List<CountByDocument>();
                        foreach (var documentIdCount in countsIdIndex)
                        {
                            counts.Add(new CountByDocument
                            {
                                Count = documentIdCount.Value,
                                DocumentId = documentIdCount.Key
                            });
                        }
                    }
                }

                reportDataRow.Page = page;
                reportDataRow.Counts = counts;

                // Look up for engine name in report grouping map using engine name and group name
                var key = microEngineResultPlus.EngineName + microEngineResult.GroupName;
                string reportGroup;

                if (reportGroupMap.TryGetValue(key, out reportGroup))
                {
                    reportDataRow.ReportGroup = reportGroup;
                }
                else
                {
                    // If not found, look up for engine name in report grouping map using base engine name and group name
                    key = microEngineResultPlus.BaseEngineName + microEngineResult.GroupName;
                    if (reportGroupMap.TryGetValue(key, out reportGroup))
                    {
                        reportDataRow.ReportGroup = reportGroup;
                    }
                }

                // Whenever the first source has tokens, the row's document id is set to that
                // token's document, whatever the anchor branch chose above. A row without such a
                // token keeps document id 0.
                if (microEngineResult.Sources != null && microEngineResult.Sources.Count > 0 && microEngineResult.Sources[0].TokenIds != null && microEngineResult.Sources[0].TokenIds.Count > 0)
                {
                    reportDataRow.DocumentId = microEngineResult.Sources[0].TokenIds[0].DocumentId;
                }

                // A new row has no descriptions yet, so a non-empty message always becomes the
                // single description in a fresh list.
                if (!String.IsNullOrEmpty(microEngineResult.Message))
                {
                    var reportDataRowDescription = new ReportDataRowDescription
                    {
                        Text = microEngineResult.Message,
                    };
                    if (reportDataRow.Descriptions == null)
                    {
                        reportDataRow.Descriptions = new List<ReportDataRowDescription> { reportDataRowDescription };
                    }
                    else
                    {
                        reportDataRow.Descriptions.Add(reportDataRowDescription);
                    }
                }

                reportDataRows.Add(reportDataRow);
            }

            return reportDataRows;
        }


        /// <summary>
        /// Returns null when reportData is null or no stylesheet text is found. reportData.Header
        /// must be set, because the version is written into it before serialization.
        /// </summary>
        public static byte[] GenerateOpcFromReportData(ReportData reportData, string reportsPath = null)
        {
            if (reportData == null) return null;

            // Runs before serialization so that the ReferencingPath values become part of the XML
            // the stylesheet reads.
            CreateReferencingPath(reportData);

            reportData.Header.ServerVersion = AssemblyHelper.Version(reportData.GetType());
            // With an explicit reportsPath, ReportTransformOrPrefix is used only as a file-name
            // prefix in that folder. Without one, the single-argument overload decides between
            // inline stylesheet text and a configured folder.
            var reportTransform = reportsPath != null ?
                GetReportsTransform(reportsPath, reportData.ReportTransformOrPrefix)
                : GetReportsTransform(reportData.ReportTransformOrPrefix);
            if (string.IsNullOrEmpty(reportTransform)) return null;

            // Scripts are only allowed in stylesheets read from the reports folder
            var transformIsInline = reportsPath == null
                && !String.IsNullOrEmpty(reportData.ReportTransformOrPrefix)
                && reportData.ReportTransformOrPrefix.Length >= 100;

            // Scripts are turned off exactly when the stylesheet is the inline text from
            // ReportTransformOrPrefix, meaning no reportsPath and at least 100 characters.
            return XmlToOpc.ConvertXmlToOpc(TransformReportDataToFlatOpc(SerializationHelper.Serialize(reportData, false, false), reportTransform, !transformIsInline));
        }

        /// <summary>
        /// Sets ReferencingPath on every row. Anchor rows get a parent line from
        /// ReferenceContainingPath and a child line from ReferenceContainingPathFirstChild, joined
        /// by a newline. Other rows get a single line built with the child suffix and default.
        /// </summary>
        private static void CreateReferencingPath(ReportData reportData)
        {
            var strParent = Resources.REFERENCING_CONTEXT_DEFAULT_PARENT;
            var strChild = Resources.REFERENCING_CONTEXT_DEFAULT_CHILD;
            var strEmpty = Resources.REFERENCING_CONTEXT_EMPTY;
            var strPrefix = Resources.REFERENCING_CONTEXT_PREFIX;
            var strParentSuffix = Resources.REFERENCING_CONTEXT_PARENT_SUFFIX;
            var strChildSuffix = Resources.REFERENCING_CONTEXT_CHILD_SUFFIX;
            
            foreach (var reportRow in reportData.ReportRows)
            {
                var categoryId = reportRow.CategoryId;


                // Construct the referencing location
                var referencingLine = String.Empty;
                var referencingLineChild = String.Empty;

                if (reportRow.Anchor)
                {
                    referencingLine = GetReferencingLine(reportRow.ReferenceContainingPath, strEmpty, strPrefix, categoryId, strParentSuffix, strParent);
                    referencingLineChild = GetReferencingLine(reportRow.ReferenceContainingPathFirstChild, strEmpty, strPrefix, categoryId, strChildSuffix, strChild);
                }
                else
                {
                    referencingLine = GetReferencingLine(reportRow.ReferenceContainingPath, strEmpty, strPrefix, categoryId, strChildSuffix, strChild);
                }
                var stringBuilder = new StringBuilder();
                if (!String.IsNullOrEmpty(referencingLine))
                    stringBuilder.Append(referencingLine);

                if (!String.IsNullOrEmpty(referencingLineChild))
                {
                    // The newline is added only when a parent line is already there, so a lone
                    // child line has no leading break.
                    if (stringBuilder.Length > 0) stringBuilder.Append(Environment.NewLine);
                    stringBuilder.Append(referencingLineChild);
                }

                reportRow.ReferencingPath = stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Looks up a format resource named prefix + groupNameId + suffix, and uses defaultValue
        /// when that resource is missing or empty. The result is that format applied with the
        /// reference path as {0}. An empty path is replaced by referenceEmpty first. A null
        /// groupNameId just leaves the middle part out of the name.
        /// </summary>
        private static string GetReferencingLine(string referencePath, string referenceEmpty, string prefix, string groupNameId, string suffix, string defaultValue)
        {
            if (String.IsNullOrEmpty(referencePath))
            {
                referencePath = referenceEmpty;
            }

            var resourceName = string.Format("{0}{1}{2}", prefix, groupNameId, suffix);
            var referencingLine = Resources.ResourceManager.GetString(resourceName);
            if (String.IsNullOrEmpty(referencingLine))
            {
                referencingLine = defaultValue;
            }
            return String.Format(referencingLine, referencePath);
        }

        /// <summary>
        /// Text of 100 characters or more is returned as it is, as the stylesheet itself. Shorter
        /// text is a file prefix looked up in the ReportsPath setting's folder. When that lookup
        /// finds nothing, the DefaultReportPrefix setting is tried, or "default" if that setting is
        /// empty. A missing or nonexistent folder gives an empty string.
        /// </summary>
        private static string GetReportsTransform(string stringTransformOrPrefix)
        {
            if (String.IsNullOrEmpty(stringTransformOrPrefix) || stringTransformOrPrefix.Length < 100)
            {
                var reportsPath = ConfigurationManager.AppSettings["ReportsPath"];
                if (String.IsNullOrEmpty(reportsPath) || !Directory.Exists(reportsPath))
                {
                    return string.Empty;
                }

                if (!String.IsNullOrEmpty(stringTransformOrPrefix))
                {
                    stringTransformOrPrefix = GetReportsTransform(reportsPath, stringTransformOrPrefix);
                }
                if (string.IsNullOrEmpty(stringTransformOrPrefix))
                {
                    var defaultReportPrefix = ConfigurationManager.AppSettings["DefaultReportPrefix"];
                    if (String.IsNullOrEmpty(defaultReportPrefix))
                    {
                        defaultReportPrefix = "default";

                    }
                    stringTransformOrPrefix = GetReportsTransform(reportsPath, defaultReportPrefix);

                }
            }

            return stringTransformOrPrefix;
        }

        /// <summary>
        /// Reads the whole text of one .xslt file in the folder. A folder holding exactly one such
        /// file uses it whatever the prefix. Otherwise the first file, in Directory.GetFiles order,
        /// whose name starts with the prefix (ignoring case) is used. No match gives an empty
        /// string, and a folder that does not exist makes Directory.GetFiles throw.
        /// </summary>
        public static string GetReportsTransform(string reportsPath, string defaultReportPrefix)
        {
            var fileInfos = Directory.GetFiles(reportsPath, "*.xslt");
            var fileName = String.Empty;
            foreach (var file in fileInfos)
            {
                var name = Path.GetFileName(file);
                // Take the only XSLT, or the first one whose name starts with the given prefix
                if (fileInfos.Length == 1 || (name != null && defaultReportPrefix != null && name.StartsWith(defaultReportPrefix, StringComparison.InvariantCultureIgnoreCase)))
                {
                    fileName = file;
                    break;
                }
            }
            if (String.IsNullOrEmpty(fileName)) return string.Empty;
            string result;
            using (var sr = File.OpenText(fileName))
            {
                result = sr.ReadToEnd();
            }
            return result;
        }

        private static MemoryStream TransformReportDataToFlatOpc(string xml, string xsltTransform)
        {
            // This overload always enables scripts in the stylesheet.
            return TransformReportDataToFlatOpc(xml, xsltTransform, true);
        }

        private static MemoryStream TransformReportDataToFlatOpc(string xml, string xsltTransform, bool enableScript)
        {
            var settings = new XsltSettings { EnableScript = enableScript };

            // XmlSpace.Preserve keeps whitespace-only text in the report XML, so the stylesheet
            // sees it as it was serialized.
            var xpathDoc = new XPathDocument(XmlReader.Create(new StringReader(xml)), XmlSpace.Preserve);
            var xslt = new XslCompiledTransform();
            // Setting XmlResolver to null stops the reader from resolving external resources while
            // the stylesheet loads.
            xslt.Load(new XmlTextReader(new StringReader(xsltTransform)) { XmlResolver = null }, settings, null);

            // Send the result to the memory stream
            var ms = new MemoryStream();
            // Perform the transformation
            xslt.Transform(xpathDoc, null, ms);
            // The stream is rewound so that XmlToOpc reads the transformed output from the start,
            // not from the end where writing stopped.
            ms.Position = 0;
            return ms;
        }

    }
}
