/*
 * Carries the analysis context and the action that started the analysis to handlers of a
 * new-response event; both are fixed at construction.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class NewResponseEventArgs : EventArgs
    {
        public NewResponseEventArgs(IAnalysisContextWordUi context, AnalysisInitiatingAction initiatingAction)
        {
            AnalysisContext = context;
            InitiatingAction = initiatingAction;
        }

        #region Properties

        public IAnalysisContextWordUi AnalysisContext { get; }

        public AnalysisInitiatingAction InitiatingAction { get; }

        #endregion
    }
}
