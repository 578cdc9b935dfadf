/*
 * Runs an action with Word's screen updating switched off, then restores the previous setting in a
 * finally block even when the action throws, and can force a screen refresh afterwards. The
 * Document and Range overloads forward to their Application.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities
{
    public static class ScreenUpdating
    {
        public static void Stop(Document document, Action action, bool refreshAfter = false) =>
            Stop(document.Application, action, refreshAfter);

        public static void Stop(Range range, Action action, bool refreshAfter = false) =>
            Stop(range.Application, action, refreshAfter);

        public static void Stop(Application application, Action action, bool refreshAfter = false)
        {
            // Restoring the saved value rather than true keeps nested calls from re-enabling
            // updates too early.
            var old = application.ScreenUpdating;
            try
            {
                application.ScreenUpdating = false;

                action.Invoke();
            }
            finally
            {
                application.ScreenUpdating = old;

                if (refreshAfter)
                    application.ScreenRefresh();
            }
        }
    }
}
