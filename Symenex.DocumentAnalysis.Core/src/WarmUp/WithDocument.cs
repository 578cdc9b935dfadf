/*
 * Runs the whole analysis pipeline once on an embedded sample .docx and returns the filled
 * response. The package is converted to XML and tokenized. A data store chosen from app settings
 * supplies tiles and the execution map, or empty lists are used. The engines are then started and
 * a document object with Id 0 is built. The engines run, shared dictionaries are cleared, garbage
 * collection is forced, and risk data and empty table-cell tokens are added. Step timings are
 * recorded on the response, and any exception becomes a fatal message.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Symenex.DocumentAnalysis.Core.WarmUp
{
    using Symenex.NaturalLanguageProcessor;
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Docx;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.XmlParser;
    using Symenex.DocumentAnalysis.DataLayer;
    using Symenex.DocumentAnalysis.DataLayer.Implementations;
    using Symenex.DocumentAnalysis.DataLayer.Interfaces;
    using static NaturalLanguageProcessor.MicroDictionaries;

    public static class WithDocument
    {
        public static SoftResponse Go()
        {
            var response = new SoftResponse();

            // get the Symenex.DocumentAnalysis.Core.WarmUp.WarmUp.docx embeded resource
            var assembly = Assembly.GetExecutingAssembly();
            // All steps sit inside one try, so a failure anywhere returns the response with a
            // fatal message instead of throwing to the caller.
            try
            {
                // The name must be the resource's full manifest name, which is the default
                // namespace plus the folder path plus the file name.
                using (var stram = assembly.GetManifestResourceStream("Symenex.DocumentAnalysis.Core.WarmUp.WarmUp.docx"))
                {
                    if (stram == null)
                    {
                        response.AddMessage("WarmUp::WithDocument", Severity.Fatal, "Missing embeded Symenex.DocumentAnalysis.Core.WarmUp.WarmUp.docx file used in WarmUp");
                    }
                    // The XML string is kept because it is passed again to CreateDocumentObject
                    // below.
                    var warmUpDocument = OpcToXml.ConvertOpcToXml(stram).ToString();
                    // Id 0 matches the id given to CreateDocumentObject, which is the only id the
                    // typed-TOC engine processes.
                    var xmlData = new XmlParserData(0, warmUpDocument, false, false, ETrackChangesView.PreviewChanges, NumberingFactory.HashSetNumberingKeyWords, false, EStoryType.Main);

                    var tokenList = TokenizerPlus.GetSequentialTokens(xmlData, false);

                    // None is the starting value. InitiateMicroEngines updates it by ref, so
                    // engines must be initiated before the document object is created with it.
                    var seedType = EMicroEngineSeedType.None;

                    IDataStore dataStore = null;
                    // "SQL" selects EntityFramework, and "SQLite" selects SQLite only when a store
                    // path is set. Any other value, or a missing setting, leaves dataStore null.
                    switch (ConfigurationManager.AppSettings["DataContextSource"])
                    {
                        case "SQL":
                            dataStore = new EntityFramework();
                            break;
                        case "SQLite":
                            var storePath = ConfigurationManager.AppSettings["SQLiteStore"];
                            if (!string.IsNullOrEmpty(storePath))
                                dataStore = new SQLite(storePath);
                            break;
                    }

                    var tilesFolder = ConfigurationManager.AppSettings["GraphicsPath"];
                    var warmupTileSet = ConfigurationManager.AppSettings["WarmupTileSetView"];
                    if (dataStore != null)
                    {
                        var tilesConfig = new TilesConfig(dataStore, tilesFolder, warmupTileSet);

                        response.Tiles = tilesConfig.GetThinTiles();
                        response.ExeMap = tilesConfig.ExeMap;

                    }
                    else
                    {
                        response.Tiles = new List<MicroEngineTile>();
                        response.ExeMap = new List<string>();
                    }

                    // With no data store, ExeMap is the empty list set above when this call is
                    // made.
                    var microEngines = Common.InitiateMicroEngines(response.ExeMap, ref seedType);

                    // if no data base was used..
                    if (dataStore == null)
                        response.ExeMap = microEngines.Keys.ToList();

                    // get a timer
                    var timer = new Stopwatch();
                    timer.Start();

                    // create the microengine Document object...
                    var microEngineDocument = Common.CreateDocumentObject("Symenex.DocumentAnalysis.Core.WarmUp.WarmUp.docx", 0, tokenList, seedType, warmUpDocument, xmlData.MapCustomXml, xmlData.GuiEmptyTableCellsTokens, xmlData.RawFields);

                    // A new response may have no document list yet.
                    if (response.Documents == null)
                        response.Documents = new List<MicroEngineDocument<SequentialTokenPlus>>();

                    response.Documents.Add(microEngineDocument);

                    response.AddProcessingTime("Create Document Object, index text", timer.ElapsedMilliseconds);
                    timer.Restart();

                    // get the preferences
                    response.AddProcessingTime("Get RequestSettings", timer.ElapsedMilliseconds);
                    timer.Restart();

                    // convert the settings...
                    var preferences = Common.GetPreferencesPlus(null);

                    response.AddProcessingTime("Convert to PreferencePlus", timer.ElapsedMilliseconds);
                    timer.Restart();

                    // The response's Tiles list is set to a new empty list, replacing the one
                    // assigned above.
                    response.Tiles = new List<MicroEngineTile>();
                    // Records the current UI culture name, for example "en-US".
                    response.LanguageRequested = CultureInfo.CurrentUICulture.ToString();

                    response.AddProcessingTime("GetTiles", timer.ElapsedMilliseconds);

                    // execute the MicroEngines...
                    Common.RunMicroEngines(microEngines, response, preferences);

                    // clear the dictionaries...
                    MicroDictionaries.ClearSharedDictionaries();

                    // garbage collect everything possible...
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();

                    // Restarting here keeps the collection time out of the UpdateRiskData timing.
                    timer.Restart();

                    response.UpdateRiskData(string.Empty, string.Empty);
                    response.AddProcessingTime("UpdateRiskData", timer.ElapsedMilliseconds);
                    timer.Restart();

                    response.AddTableEmptyCellsTokens();
                    response.AddProcessingTime("AddTableEmptyCellsTokens", timer.ElapsedMilliseconds);

                    // Returning inside the using block still disposes the resource stream.
                    return response;
                
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is kept, with no stack trace.
                response.AddMessage("WarmUp::WithDocument", Severity.Fatal, ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Adds preference data only for the "MicroEngineTermsDefinitions" engine; for any other
        /// type the preferences are left unchanged.
        /// </summary>
        internal static void PopulateTermsPreferenceData(PreferencesPlus preferences, string microEngineType)
        {
            if (microEngineType != "MicroEngineTermsDefinitions")
                return;

            var preferenceDatas = new PreferenceData
            {
                EngineDataType = EPreferenceDataType.TermType
            };

            // The trigger text begins with a space.
            const string meansUpperCase = " should mean";
            preferenceDatas.PreferenceDataElementsByElementType[EPreferenceElementType.Trigger] = meansUpperCase;

            preferences.AddMicroEnginePreferences(microEngineType, preferenceDatas);
        }

        /// <summary>
        /// Writes the text to the user's temp folder under the given name, replacing any existing
        /// file. Every exception is swallowed, so the caller gets no signal that the write failed.
        /// </summary>
        public static void SaveToTmpFile(string constFileName, string textToSave)
        {
            try
            {
                var tempPath = Path.GetTempPath();

                var newFileName = Path.Combine(tempPath, constFileName);

                // The file is deleted first so CreateText starts from an empty file.
                if (File.Exists(newFileName))
                    File.Delete(newFileName);

                using (var sw = File.CreateText(newFileName))
                    sw.Write(textToSave);
            }
            catch
            {
            }
        }

    }
}
