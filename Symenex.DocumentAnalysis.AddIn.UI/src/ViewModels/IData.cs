/*
 * Contract for the data behind one Word document's UI. It holds analysis flags and the last scope,
 * exposes the analysis client and document, and runs Analyze with an initiating action, an
 * optional scope and optional related document names. Progress and outcome arrive through events:
 * start, request sent, response received, new or bad response, authorization failure, exceptions,
 * a corrupted related document and completion. It can also hide or unhide an item text within a
 * category, returning Task<bool>.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface IData
    {
        string Error { get; set; }
        bool IsAnalysing { get; set; }
        bool IsAnalysingPartial { get; set; }
        bool IsFirstTimeAnalysing { get; set; }
        bool IsDocumentChanged { get; set; }

        AnalysisDocumentScope LastAnalysisDocumentScope { get; set; }
        IAnalysisClientWordUi ApiClient { get; }

        Document DocumentObject { get; }

        List<string> RelatedDocumentsNames { get; set; }

        List<Result> DocumentReferencesHierarchy { get; set; }

        event EventHandler<NewResponseEventArgs> NewResponse;

        event EventHandler BadResponse;

        event EventHandler AnalysisStarted;

        event EventHandler AnalysisRequestSent;

        event EventHandler AnalysisResponseJustReceived;

        event EventHandler NotAuthorizedExceptionThrown;

        event EventHandler<DataExceptionEventArgs> ExceptionThrown;

        event EventHandler<DataExceptionEventArgs> CorruptedRelatedDocument;

        event EventHandler<AnalysisCompleteEventArgs> AnalysisComplete;

        Task Analyze(AnalysisInitiatingAction initiatingAction, List<string> relatedDocumentsNames = null);

        Task Analyze(AnalysisInitiatingAction initiatingAction, AnalysisDocumentScope documentScope, List<string> relatedDocumentsNames = null);

        Task<bool> TryHideAlways(string itemText, string itemCategory);

        Task<bool> TryUnHideAlways(string itemText, string itemCategory);

        List<string> GetOpenDocumentsNames();
    }
}
