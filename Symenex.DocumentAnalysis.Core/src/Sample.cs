 /*
  * Builds an analysis response for a set of files on disk. The constructor picks the data store
  * from the DataContextSource setting, loads the tile configuration and starts the first-wave
  * micro engines once, and every later call reuses them. ProcessFiles parses and tokenizes each
  * file through InitiateResponse, then loads the current user's settings into a request and
  * attaches the tiles. It then runs the engines over the documents and finishes with risk data and
  * empty table-cell tokens. Along the way it records the elapsed milliseconds of the steps in the
  * response.
  */
 using System;
 using System.Collections.Generic;
 using System.Configuration;
 using System.Diagnostics;
 using System.IO;
 using System.Threading;
 using Symenex.DocumentAnalysis.Core.Common;
 using Symenex.DocumentAnalysis.Core.Common.DataContracts;
 using Symenex.DocumentAnalysis.Core.Common.Docx;
 using Symenex.DocumentAnalysis.Core.Common.Helpers;
 using Symenex.DocumentAnalysis.Core.Common.Plus;
 using Symenex.DocumentAnalysis.Core.WarmUp;
 using Symenex.DocumentAnalysis.DataLayer.Implementations;
 using Symenex.DocumentAnalysis.DataLayer.Interfaces;
 using Symenex.NaturalLanguageProcessor;
 using Symenex.XmlParser;

 namespace Symenex.DocumentAnalysis.Core
 {
     public class Sample
     {
        /// <summary>
        /// Engines keyed by string. They are built once in the constructor and run by
        /// RunAllMicroEngines for every request.
        /// </summary>
        private readonly Dictionary<string, IMicroEngine> _engineFirstWaveList;
         private IDataStore DataContext { get; set; }
         private string GraphicsPath { get; set; }
         public TilesConfig TileContext { get; set; }
         /// <summary>
         /// Seed types asked of the engines. The field is passed by ref to InitiateMicroEngines,
         /// which may change it during construction, and whatever value it leaves is handed to each
         /// document object.
         /// </summary>
         private readonly EMicroEngineSeedType _requestedSeedTypes = (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
 
        /// <summary>
        /// Both parameters are names of appSettings keys, not values: the first names the key
        /// holding the SQLite database path, the second the key holding the tile group view name.
        /// </summary>
        public Sample(string sqlLiteSettingName = "SQLiteStore", string tileSetSettingName = "WarmupTileSetView")
         {
             var source = ConfigurationManager.AppSettings["DataContextSource"];
             // Only "SQL" selects EntityFramework; any other value, including a missing key
             // (null), falls to the SQLite branch.
             switch (source)
             {
                 case "SQL":
                     DataContext = new EntityFramework();
                     break;
                 case "SQLite":
                 default:
                     var sqliteDbPath = ConfigurationManager.AppSettings[sqlLiteSettingName];
                     DataContext = new SQLite(sqliteDbPath);
                     Console.WriteLine("SQLlite DB Path: " + Path.GetFullPath(sqliteDbPath));
                     break;
             }
 
             GraphicsPath = ConfigurationManager.AppSettings["GraphicsPath"];
             var tileGroupViewName = ConfigurationManager.AppSettings[tileSetSettingName];
             TileContext = new TilesConfig(DataContext, GraphicsPath, tileGroupViewName);
 
             // Must run after TileContext is set, because the engines come from its ExeMap.
             _engineFirstWaveList = TileContext.ExeMap
                                               .InitiateMicroEngines(ref _requestedSeedTypes);
         }
 
         /// <summary>
         /// Reads the given files, tokenizes them and analyzes them with the micro engines.
         /// </summary>
         /// <param name="showHiddenText">whether to show hidden text or not</param>
         /// <param name="showFieldCodes">whether to show Fields text or not</param>
         /// <param name="trackChangesView">what view would you like to see tracked changes in.</param>
         /// <param name="requestSource">Source of the request.</param>
         /// <param name="fileNamesToProcess">list of paths of files to process</param>
         /// <returns>the response with the analyzed documents and the processing times of each step</returns>
         public SoftResponse ProcessFiles(bool showHiddenText, bool showFieldCodes, ETrackChangesView trackChangesView, RequestSource requestSource, string[] fileNamesToProcess = null)
         {
             // A null list returns null before any data store access. An empty array still yields
             // a response, and the settings, tile and engine steps run against it.
             if (fileNamesToProcess == null) return null;
             var stopWatch = new Stopwatch();
             // File parsing happens before this stopwatch starts, so its time appears only in the
             // entries InitiateResponse records itself.
             var response = InitiateResponse(showHiddenText, showFieldCodes, fileNamesToProcess, trackChangesView);
             response.RequestSource = requestSource;
             stopWatch.Restart();
             // The settings owner is the account running the process, joined with its domain, e.g.
             // user "user1" in domain "DOMAIN" gives the Id "user1|DOMAIN".
             var userData = new UserData{ Id = Environment.UserName + "|" + Environment.UserDomainName };
             var request = GetRequest(DataContext, userData);
             response.AddProcessingTime("WarmUp.Common.GetRequestSettings", stopWatch.ElapsedMilliseconds);
 
             stopWatch.Restart();
             response.Tiles = TileContext.GetThinTiles();
             response.ExeMap = TileContext.ExeMap;
             response.LanguageRequested = Thread.CurrentThread.CurrentCulture.ToString();
             response.AddProcessingTime("GetTiles", stopWatch.ElapsedMilliseconds);
             // The engine run has no entry of its own: "GetTiles" is recorded before it and the
             // stopwatch is restarted right after it.
             RunAllMicroEngines(request, response);
 
             stopWatch.Restart();
             response.UpdateRiskData(string.Empty, string.Empty);
             response.AddProcessingTime("Update Risk Data", stopWatch.ElapsedMilliseconds);
 
             stopWatch.Restart();
             response.AddTableEmptyCellsTokens();
             response.AddProcessingTime("AddTableEmptyCellsTokens", stopWatch.ElapsedMilliseconds);
 
             stopWatch.Stop();
             return response;
         }
 
         /// <summary>
         /// Runs the micro engines against the documents of the response.
         /// </summary>
         /// <param name="request">The request holding the analysis preferences.</param>
         /// <param name="rawResponse">The response holding the documents to analyze.</param>
         public void RunAllMicroEngines(TokenizeAndAnalyzeDocumentRequest request, SoftResponse rawResponse)
         {
             // The preferences are taken from the AnalysisPreferences that GetRequest put in the
             // request and are converted once for the whole wave.
             var preferences = request.GetPreferencesPlus();
 
             // First wave of microengines will run microengines that have no dependency on other microengines
             _engineFirstWaveList.RunMicroEngines(rawResponse, preferences);
         }
 
         /// <summary>
         /// Parses each file into tokens and a document object. The route is chosen by extension,
         /// compared case-insensitively: .xml; .docx, .docm, .dotx, .dotm; or .txt. The index i is
         /// the file's position in the input array, not in Documents, so skipped files leave gaps:
         /// for {"a.pdf", "b.docx"} the only document gets index 1.
         /// </summary>
         public SoftResponse InitiateResponse(
             bool showHiddenText,
             bool showFieldCodes,
             string[] fileNamesToProcess,
             ETrackChangesView trackChangesView = ETrackChangesView.Final
             )
         {
             var response = new SoftResponse();
             var sw = new Stopwatch();
             sw.Start();
             for (int i = 0; i < fileNamesToProcess.Length; i++)
             {
                 string fileNameToProcess = fileNamesToProcess[i];
                 string xmlRawText;
                 XmlParserData xmlParserData;
                 if (string.Compare(Path.GetExtension(fileNameToProcess), ".xml", StringComparison.OrdinalIgnoreCase) == 0)
                 {
                     xmlRawText = ReadText(fileNameToProcess);
                     response.AddProcessingTime("File.ReadAllText", sw.ElapsedMilliseconds);
                     sw.Restart();
                     // .xml input is already XML text, so the only conversion step is the removal
                     // of graphics.
                     xmlRawText = OpcToXml.XmlToXmlNoGraphics(xmlRawText, "Invalid XML file format");
                     response.AddProcessingTime("DocxToXml.XmlToXmlNoGraphics", sw.ElapsedMilliseconds);
                     sw.Restart();
                     xmlParserData = new XmlParserData(i, xmlRawText, showFieldCodes, showHiddenText, trackChangesView, NumberingFactory.HashSetNumberingKeyWords, false, EStoryType.Main);
                 }
                 else if (string.Compare(Path.GetExtension(fileNameToProcess), ".docx", StringComparison.OrdinalIgnoreCase) == 0 ||
                          string.Compare(Path.GetExtension(fileNameToProcess), ".docm", StringComparison.OrdinalIgnoreCase) == 0 ||
                          string.Compare(Path.GetExtension(fileNameToProcess), ".dotx", StringComparison.OrdinalIgnoreCase) == 0 ||
                          string.Compare(Path.GetExtension(fileNameToProcess), ".dotm", StringComparison.OrdinalIgnoreCase) == 0)
                 {
                     // Package files are opened from the path and flattened to one XML string.
                     // This route has no separate graphics-removal step.
                     xmlRawText = OpcToXml.ConvertOpcToXml(fileNameToProcess).ToString();
                     response.AddProcessingTime("DocxToXml.OpcToFlat", sw.ElapsedMilliseconds);
                     sw.Restart();
                     xmlParserData = new XmlParserData(i, xmlRawText, showFieldCodes, showHiddenText, trackChangesView, NumberingFactory.HashSetNumberingKeyWords, false, EStoryType.Main);
                 }
                 else if (string.Compare(Path.GetExtension(fileNameToProcess), ".txt", StringComparison.OrdinalIgnoreCase) == 0)
                 {
                     xmlRawText = ReadText(fileNameToProcess);
                     response.AddProcessingTime("File.ReadAllText", sw.ElapsedMilliseconds);
                     sw.Restart();
                     // Plain text uses a shorter parser constructor that takes no showFieldCodes,
                     // showHiddenText or requested trackChangesView; tracked changes are always
                     // None. Line ends become the paragraph end '\r' the tokenizer counts by.
                     xmlParserData = new XmlParserData(i, xmlRawText.Replace("\r\n", "\r").Replace('\n', '\r'), true, ETrackChangesView.None, default(EStoryType));
                 }
                 else
                 {
                     // A file with an unsupported extension is skipped; the files listed after it
                     // are still read.
                     continue;
                 }
                 // Recorded after every supported branch; it measures the XmlParserData
                 // construction that each branch ends with.
                 response.AddProcessingTime("XmlParser._tor", sw.ElapsedMilliseconds);
                 sw.Restart();
                 var tokens = TokenizerPlus.GetSequentialTokens(xmlParserData);
                 response.AddProcessingTime("TokenizerPlus.GetSequentialTokens", sw.ElapsedMilliseconds);
                 sw.Restart();
                 // For .txt the raw text passed here keeps its original line ends, because only
                 // the normalized copy went to the parser.
                 var documentObject = WarmUp.Common.CreateDocumentObject(fileNameToProcess, i, tokens, 
                     _requestedSeedTypes, xmlRawText, xmlParserData.MapCustomXml, 
                     xmlParserData.GuiEmptyTableCellsTokens, xmlParserData.RawFields);
                 // Disposed only after CreateDocumentObject has read MapCustomXml,
                 // GuiEmptyTableCellsTokens and RawFields from it.
                 xmlParserData.Dispose();
                 // Documents stays null when no file has a supported extension.
                 if (response.Documents == null) response.Documents = new List<MicroEngineDocument<SequentialTokenPlus>>();
                 response.Documents.Add(documentObject);
                 response.AddProcessingTime("Create Document Object, index text", sw.ElapsedMilliseconds);
             }
             return response;
         }
 
         private static string ReadText(string fileName)
         {
             // FileShare.ReadWrite lets the file be read even while another process has it open
             // for writing.
             using (FileStream fileStream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
             {
                 // A StreamReader given no encoding reads UTF-8 unless a byte order mark names
                 // another encoding.
                 using (var streamReader = new StreamReader(fileStream))
                 {
                     return streamReader.ReadToEnd();
                 }
             }
         }
         
         /// <summary>
         /// Get the analysis request paramters that this engine needs to run
         /// </summary>
         /// <param name="dataContext">The data context.</param>
         /// <param name="userId">The user whose settings are loaded.</param>
         /// <returns>The request holding the analysis preferences.</returns>
         private TokenizeAndAnalyzeDocumentRequest GetRequest(IDataStore dataContext, UserData userId)
         {
             // Four settings sets are loaded for the same user, one data store call each, then
             // shaped into the request's preferences. No other request field is set.
             var settings = new SettingsResponse
             {
                 DefinedTermSettings = dataContext.GetDefinedTermSettings(userId),
                 DictionaryEntries = dataContext.GetAllAddendums(userId),
                 MasterLists = dataContext.GetMasterList(userId),
                 PhraseGroupLists = dataContext.GetPhraseSettings(userId)
             };
             var analysisPreferences = DataShaperHelper.ShapeSettingsForRequest(settings);
             return new TokenizeAndAnalyzeDocumentRequest
             {
                 AnalysisPreferences = analysisPreferences,
             };
         }
     }
 }
