/*
 * Writes four counts from an office window to the add-in trace at Verbose level as a performance
 * record; a null window logs nothing.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using System;
using System.Diagnostics;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    /// <summary>
    /// performance Methods
    /// </summary>
    public class PerformanceLogMethods
    {
        /// <summary>
        /// Performance log.
        /// </summary>
        public static void PerformanceLog(IOfficeWindow researcher)
        {
            try
            {
                if (researcher == null)// do not log w/o proper initialization
                    return;
                AddInTrace.WriteInfo("SignalCount = " + researcher.SignalCount, TraceLevel.Verbose);
                AddInTrace.WriteInfo("CharacterCount = " + researcher.CharactersCount, TraceLevel.Verbose);
                AddInTrace.WriteInfo("CitationCount = " + researcher.CitationCountForLog, TraceLevel.Verbose);
                AddInTrace.WriteInfo("EntityCount = " + researcher.EntityCountForLog, TraceLevel.Verbose);
            }
            catch (Exception ex)
            {
                // A failure while reading any count is traced instead of thrown, so logging never
                // interrupts the caller; counts already written stay in the trace.
                AddInTrace.WriteException(ex);
            }
        }
    }
}
