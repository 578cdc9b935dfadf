/*
 * Event data for a finished analysis, telling whether a response was returned.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AnalysisCompleteEventArgs : EventArgs
    {
        public bool ResponseReturned { get; }

        public AnalysisCompleteEventArgs(bool reponseReturned)
        {
            this.ResponseReturned = reponseReturned;
        }
    }
}
