/*
 * Runs an analysis of an open Word document and returns a UI analysis context. On the dispatcher's
 * thread it prepares Word, creates the navigation object and reads the XML of the document or of a
 * range, with screen updating paused. Off that thread it converts the XML with
 * OpcToXml.XmlToXmlNoGraphics. The converted document goes first in the list sent to the base
 * analysis call, followed by the caller's extra documents. The awaited response is wrapped
 * together with the navigation and the converted XML's length.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using log4net;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Docx;

namespace Symenex.DocumentAnalysis.AddIn.UI.Api
{
  public class AnalysisClientWordUi : AnalysisClientWord, IAnalysisClientWordUi
  {
    public AnalysisClientWordUi(IServerData configuration, IUserLogin userLogin) : base(configuration, userLogin)
    {
    }

    public async Task<IAnalysisContextWordUi> PerformAnalysis(Document document,
      List<DocumentXml> documentXmlList, EProductType product, bool showHiddenText, ETrackChangesView trackChangesView,
      string appVersion, string internalClientVersion, List<string> hiddenTileIds, AnalysisResultSet resultSet,
      List<WordCategoryInfo> categoryInfo, System.Windows.Threading.Dispatcher dispatcher, Range range = null,
      bool partialScan = false, bool isForcedStoryType = false,
      EStoryType forcedStoryType = EStoryType.Main, string analysisLanguage = "EN")
    {
      var xml = string.Empty;
      DocumentNavigation navigation = null;

      // Invoke is synchronous, so xml and navigation are assigned before the conversion below
      // reads them. All Word interop calls stay inside this delegate.
      dispatcher.Invoke(() =>
      {
        NormalizeWordEnvironmentForAnalysis(document);

        // create the document navigation gateway at the earliest opportunity
        navigation = new DocumentNavigation(document);

        ScreenUpdating.Stop(document, () =>
        {
          xml = document.TryGetRangeXml(range, partialScan);
        }, false);
      });
      var xmlNoGraphics = OpcToXml.XmlToXmlNoGraphics(xml);

      // The active document comes first, ahead of documentXmlList. The forced story flags apply
      // only to it.
      var documentsToPerformAnalysis = new List<DocumentXml>
      {
        new DocumentXml(document.GetDocumentNameAdjusted(), xmlNoGraphics, isForcedStoryType, forcedStoryType)
      };
      documentsToPerformAnalysis.AddRange(documentXmlList);
      var resultTask = base.PerformAnalysis(documentsToPerformAnalysis, product, showHiddenText, trackChangesView, appVersion, internalClientVersion,
             hiddenTileIds, resultSet, categoryInfo, analysisLanguage);
      documentsToPerformAnalysis = null;
      await resultTask;
      // The task has already completed here, so Result does not block. The size passed on is the
      // character count of the converted XML, not of the raw XML.
      return new AnalysisContextWordUi(resultTask.Result, navigation, xmlNoGraphics.Length);
    }
  }
}
