using System;
using System.Diagnostics;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi;
using WinWord = Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    /// <summary>
    /// Wraps any Word code that might modify the configuration of Word with code to save and restore the current configuration under the following conditions:
    /// a) Some methods that are a part of the input/output path will become defective if the TrackRevisions information is inaccurate.
    /// b) The sequence of code that modifies the TrackRevisions configuration should return the TrackRevisions configuration to its original value. If the process is killed before it exits normally,
    /// the TrackRevisions configuration must be restored prior to unloading the Constraint Checker.
    /// </summary>
    public class DisableTrackRevisions : IDisposable
    {
        private readonly WinWord.Document _document;
        private readonly bool _saveTrackRevisions;

        /// <summary>
        /// Saves whether Track Revisions is currently enabled on the specified Word document. Then turns Track Revisions off if it was currently enabled.
        /// </summary>
        /// <param name="document">The specified document to check.</param>
        public DisableTrackRevisions(WinWord.Document document)
        {
            // The original state is saved before the change, so Dispose can restore it even when
            // it was already off.
            _document = document;
            bool revisionsTrack;
            try
            {
                revisionsTrack = document.TrackRevisions;
            }
            catch (Exception)
            {
                // Here we know there is an exception in Word 2010 or 2013 - the cause can be found here:
                // Stackoverflow / word - automation - problem - when - trackrevisions - is -true - caused - by -localized - os - window - title
                Process currentProcess = Process.GetCurrentProcess();
                // The main window is brought into focus before reading TrackRevisions a second
                // time. If that read fails again, the exception reaches the caller.
                currentProcess.Refresh();
                IntPtr hWnd = currentProcess.MainWindowHandle;
                if (hWnd != IntPtr.Zero)
                {
                    WinApi.SetFocus(hWnd);
                }

                revisionsTrack = document.TrackRevisions;
            }

            _saveTrackRevisions = revisionsTrack;

            if (revisionsTrack)
                document.TrackRevisions = false;
        }

        /// <summary>
        /// If Track Revisions is not currently in the state it was in when the DisableTrackRevisions combo was created, restore it to the original state.
        /// </summary>
        public void Dispose()
        {
            // Restores the setting only when it differs, to avoid a needless write to the
            // document.
            if (_document.TrackRevisions != _saveTrackRevisions)
            {
                _document.TrackRevisions = _saveTrackRevisions;
            }
        }
    }
}
