/*
 * Turns a batch of documents into tokens, runs a set of analysis engines over them, and returns
 * one response with results, messages and step timings. Each document is parsed according to the
 * request's document type. It is then wrapped with its custom XML, empty table cell tokens and raw
 * fields, and given seeds built from the combined seed flags of the engines. The engines run once
 * over all documents after preferences are read, and then risk data is updated. Any exception
 * marks the response failed and skips the trimming done on success.
 */
using System;
using Symenex.DocumentAnalysis.Core;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.XmlParser;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;

namespace Symenex.DocumentAnalysis.AnalysisService
{
    public class DocumentAnalysisService : IDocumentAnalysisService
    {
        /// <summary>
        /// Runs the shared warm-up routine; this method is not declared on
        /// IDocumentAnalysisService.
        /// </summary>
        public void WarmUpAll()
        {
            Symenex.DocumentAnalysis.Core.WarmUp.WithDocument.Go();
        }

        public TokenizeAndAnalyzeResponse TokenizeAndAnalyzeDocument(TokenizeAndAnalyzeDocumentRequest request)
        {
            var swOverall = new Stopwatch();
            var swInternal = new Stopwatch();
            swOverall.Start();
            var soft = new SoftResponse
            {
                IsSuccess = true,
                Documents = new List<MicroEngineDocument<SequentialTokenPlus>>(),
                Tiles = request.Tiles,
                LanguageRequested = request.LanguageRequested,
                ExeMap = request.ExeMap
            };

            try
            {
                // These are the base seed flags; they are passed by ref so engine initiation can
                // add the flags its engines need before any seeds are built below.
                var seedType = EMicroEngineSeedType.Clean | EMicroEngineSeedType.Abbreviations | EMicroEngineSeedType.Acronyms;
                var engines = Symenex.DocumentAnalysis.Core.WarmUp.Common.InitiateMicroEngines(soft.ExeMap, ref seedType);
                for (var i = 0; i < request.DocumentsXml.Count; i++)
                {
                    Dictionary<string, Dictionary<string, List<string>>> customMap = null;
                    var documentXml = request.DocumentsXml[i];
                    var list = new Symenex.NaturalLanguageProcessor.TokenLinkedList();
                    // These stay null if the document type matches none of the cases; the document
                    // below then gets an empty token list and empty maps, but RawFields stays
                    // null.
                    Dictionary<int, ISequentialTokenPlus> emptyGuiCell = null;
                    List<Field> rawFields = null;

                    swInternal.Start();

                    switch (request.DocumentType)
                    {

                        #region Openxml api

                        case DocumentType.Openxml:
                            // Openxml input is parsed with the parser's default options; the
                            // caller's field code, hidden text and track changes settings are
                            // applied only to the Microsoft type. Line ends become the paragraph end '\r' the tokenizer counts by.
                            using (var x = new XmlParserData(i, documentXml.Xml.Replace("\r\n", "\r").Replace('\n', '\r')))
                            {
                                list = TokenizerPlus.GetSequentialTokens(x);
                                customMap = x.MapCustomXml;
                                emptyGuiCell = x.GuiEmptyTableCellsTokens;
                                rawFields = x.RawFields;
                            }
                            break;

                        #endregion Openxml api

                        #region Docx-CSharp api

                        case DocumentType.Document:

                            // Document input arrives as package bytes and is flattened to XML
                            // first; field codes and hidden text are off and track changes show
                            // the original text, whatever the request asks.
                            var docxXml = Symenex.DocumentAnalysis.Core.Common.Docx.OpcToXml.ConvertOpcToXml(documentXml.DocumentTextBytes).ToString();
                            using (var x = new XmlParserData(i, docxXml, false, false, ETrackChangesView.Original, NumberingFactory.HashSetNumberingKeyWords, documentXml.IsForcedStoryType, documentXml.ForcedStoryType))
                            {
                                list = TokenizerPlus.GetSequentialTokens(x);
                                customMap = x.MapCustomXml;
                                emptyGuiCell = x.GuiEmptyTableCellsTokens;
                                rawFields = x.RawFields;
                            }
                            break;
                        #endregion Docx-CSharp api

                        #region Microsoft api

                        case DocumentType.Xml:
                            // Graphics are stripped from the XML before it is parsed.
                            var noGraphicsXml = Symenex.DocumentAnalysis.Core.Common.Docx.OpcToXml.XmlToXmlNoGraphics(documentXml.Xml);
                            using (var x = new XmlParserData
                                (i, noGraphicsXml, request.ShowFieldCodes, request.HiddenText, request.TrackChangesView, NumberingFactory.HashSetNumberingKeyWords,documentXml.IsForcedStoryType, documentXml.ForcedStoryType))
                            {
                                list = TokenizerPlus.GetSequentialTokens(x);
                                customMap = x.MapCustomXml;
                                emptyGuiCell = x.GuiEmptyTableCellsTokens;
                                rawFields = x.RawFields;
                            }
                            break;

                        #endregion Microsoft api
                    }

                    swInternal.Stop();
                    soft.AddProcessingTime("Tokenization", swInternal.ElapsedMilliseconds);
                    swInternal.Restart();

                    // Id reuses the loop index given to the parser, so documents are numbered 0,
                    // 1, 2 in request order, while Order is 1 for every one; null maps from the
                    // parser are replaced with empty ones.
                    var document = new MicroEngineDocument<SequentialTokenPlus>
                    {
                        Id = i,
                        Order = 1,
                        TokenLinkedList = list,
                        CustomXml = customMap ?? new Dictionary<string, Dictionary<string, List<string>>>(),
                        Tokens = list.Cast<SequentialTokenPlus>().ToList(),
                        Name = documentXml.DocumentName,
                        GuiTableEmptyCellsTokens = emptyGuiCell ?? new Dictionary<int, ISequentialTokenPlus>(),
                        RawFields = rawFields
                    };
                   
                    swInternal.Stop();
                    soft.AddProcessingTime("Token List Creation", swInternal.ElapsedMilliseconds);
                    swInternal.Restart();

                    soft.Documents.Add(document);
                    // Seeds use the flags as widened by engine initiation, so they cover what the
                    // engines asked for; they are built from Tokens, the cast list rather than the
                    // linked list.
                    document.Seeds = new MicroEngineSeeds<ISequentialTokenPlus>(document.Tokens, seedType);
                }

                swInternal.Stop();
                soft.AddProcessingTime("Seeds", swInternal.ElapsedMilliseconds);
                swInternal.Restart();
                var preferencesPlus = Symenex.DocumentAnalysis.Core.WarmUp.Common.GetPreferencesPlus(request);
                swInternal.Stop();
                soft.AddProcessingTime("Preferences", swInternal.ElapsedMilliseconds);
                swInternal.Restart();

                soft.RequestSource = request.RequestSource;
                // Engines run once over every document held in soft together, only after all
                // documents are tokenized and seeded.
                Symenex.DocumentAnalysis.Core.WarmUp.Common.RunMicroEngines(engines, soft, preferencesPlus);
                swInternal.Stop();
                soft.AddProcessingTime("Engines", swInternal.ElapsedMilliseconds);
                swInternal.Restart();
                soft.UpdateRiskData(request.ProductKey, request.ClientVersion);
                swInternal.Stop();
                soft.AddProcessingTime("Risk Calculation", swInternal.ElapsedMilliseconds);


            }
            catch (Exception fail)
            {
                // Documents already added stay in soft, so the failure response carries them plus
                // the full exception text under the serviceLayer key.
                soft.IsSuccess = false;
                soft.AddMessage("serviceLayer", Severity.Error, fail.ToString());
            }
            TokenizeAndAnalyzeResponse response;

            if (soft.IsSuccess)
            {
                // Add-in callers get token content cut down to match the results, before the
                // general reduction below.
                if (request.RequestSource == RequestSource.Addin)
                {
                    swInternal.Restart();
                    soft.ReduceTokenContentToMatchTheResults();
                    soft.AddProcessingTime("AddIn purging data", swInternal.ElapsedMilliseconds);
                }

                response = new TokenizeAndAnalyzeResponse { Response = soft };

                var hashContentSet = new HashSet<string>();
                // Any source other than Addin counts as web: Addin gives false and skips the empty
                // cell tokens, every other source gives true.
                var forWeb = (request.RequestSource != RequestSource.Addin);
                response.Response.ReduceTokenContentForSerialization(gentle: false, nullifyCategoriesUnlessContains: hashContentSet, forWeb: forWeb);
                if (forWeb)
                {
                    response.Response.AddTableEmptyCellsTokens();
                }
            }
            else
            {
                // Failed responses skip all trimming, so any partial data is returned as built.
                response = new TokenizeAndAnalyzeResponse { Response = soft };
            }

            swOverall.Stop();
            // This is added on both paths, so every response records the total time, including the
            // trimming steps.
            response.Response.AddProcessingTime("Service Total", swOverall.ElapsedMilliseconds);
            return response;
        }

        /// <summary>
        /// Warms the engine before adding it to the list and ORs its seed type into the shared
        /// flags; e.g. Clean|Acronyms plus an engine needing Abbreviations gives all three.
        /// </summary>
        static void InitiateMicroEngine(ICollection<IMicroEngine> engineList, IMicroEngine microEngine, ref EMicroEngineSeedType seedType)
        {
            microEngine.WarmUp();
            engineList.Add(microEngine);
            seedType |= microEngine.GetSeedType();
        }
    }

}
