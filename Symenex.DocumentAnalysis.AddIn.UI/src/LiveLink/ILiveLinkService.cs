/*
 * Contract for a service that raises DocumentChanged as the document changes and tracks pending
 * changes. It can start, stop (a partial stop unless completeStop is true) or soft-stop. It can
 * also force a change notification or put arguments on hold, each with a reason string.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    public interface ILiveLinkService: IDisposable
    {
        bool IsRunning { get; }
        bool HavePendingChanges { get; }

        bool CheckDocXtoolsIsWorking();

        event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        event EventHandler DocXtoolsDetected;

        void Start();
        void Stop(bool completeStop = false);
        void SoftStop();

        void ForceDocumentChanged(string reason);

        void SetArgsOnHold(string reason);

        void ClearPendingChanges();
    }
}
