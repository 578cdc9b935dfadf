namespace Symenex.DocumentAnalysis.AnalysisClient.Word
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Microsoft.Office.Interop.Word;

    using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
    using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
    using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.Interfaces;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
    using Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities;
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Docx;

    /// <summary>
    /// Analysis client for a Word document: sends the document's Flat OPC XML and returns a context
    /// whose navigation maps the findings back to the document.
    /// </summary>
    public class AnalysisClientWord : AnalysisClient, IAnalysisClientWord
    {
        public AnalysisClientWord(IServerData configuration, IUserLogin userLogin)
            : base(configuration, userLogin)
        {
        }

        /// <summary>
        /// Analyses the whole document with its current hidden-text and track-changes view, which
        /// decide the offsets the server gives back.
        /// </summary>
        public async Task<IAnalysisContextWord> PerformAnalysis(Document document)
        {
            var xml = string.Empty;

            NormalizeWordEnvironmentForAnalysis(document);

            // The navigation is made before the XML is read, so both see the same document.
            var navigation = new DocumentNavigation(document);
            var showHiddenText = document.IsShowHiddenText();
            var trackChangesView = document.GetTrackChangesView();
            ScreenUpdating.Stop(document, () =>
            {
                xml = document.TryGetXml();
            }, false);

            var xmlNoGraphics = OpcToXml.XmlToXmlNoGraphics(xml);
            var documents = new List<DocumentXml>
            {
                new DocumentXml(document.GetDocumentNameAdjusted(), xmlNoGraphics, false, EStoryType.None)
            };

            var response = await PerformAnalysis(documents, showHiddenText, trackChangesView);
            return new AnalysisContextWord(response, navigation, xmlNoGraphics.Length);
        }

        /// <summary>
        /// The request asks for offsets with field codes hidden, so field codes shown in the
        /// window are turned off before the XML is read.
        /// </summary>
        protected void NormalizeWordEnvironmentForAnalysis(Document document)
        {
            var view = document.ActiveWindow.View;
            if (view.ShowFieldCodes)
            {
                view.ShowFieldCodes = false;
            }
        }
    }
}
