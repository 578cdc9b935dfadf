using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    /// <summary>
    /// Watches Word's process for the DocXtools add-in: while a DocXtools module is loaded its
    /// processing counts as running. The state is polled once a second, and each change raises
    /// DocXtoolsProcessingDetected or DocXtoolsProcessingFinished (on a timer thread). The add-in
    /// works inside the one Word process, so the document only names the Word it belongs to.
    /// </summary>
    public class DocXtoolsDetector : IDocXtoolsDetector
    {
        private const string DocXtoolsName = "DocXtools";
        private readonly Timer _timer;
        private bool _isWorking;

        public DocXtoolsDetector(Document document)
        {
            _isWorking = IsDocXtoolsLoaded();
            _timer = new Timer(_ => Poll(), null, 1000, 1000);
        }

        public event EventHandler DocXtoolsProcessingDetected;
        public event EventHandler DocXtoolsProcessingFinished;

        public bool IsDocXtoolsWorking() => _isWorking;

        private void Poll()
        {
            var isWorking = IsDocXtoolsLoaded();
            if (isWorking == _isWorking)
                return;

            _isWorking = isWorking;
            (isWorking ? DocXtoolsProcessingDetected : DocXtoolsProcessingFinished)?.Invoke(this, EventArgs.Empty);
        }

        private static bool IsDocXtoolsLoaded()
        {
            try
            {
                using (var process = Process.GetCurrentProcess())
                    return process.Modules.Cast<ProcessModule>().Any(m => m.ModuleName.IndexOf(DocXtoolsName, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose() => _timer.Dispose();
    }
}
