/*
 * Reports through two events when an external tool starts and finishes processing the document,
 * and can also be polled with IsDocXtoolsWorking.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    public interface IDocXtoolsDetector : IDisposable
    {
        event EventHandler DocXtoolsProcessingDetected;
        event EventHandler DocXtoolsProcessingFinished;

        bool IsDocXtoolsWorking();
    }
}
