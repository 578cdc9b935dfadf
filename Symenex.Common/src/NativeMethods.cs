/*
 * Wraps the Windows SetThreadExecutionState call, which either keeps the system and display awake
 * or lets them sleep again.
 */
using System;
using System.Runtime.InteropServices;

namespace Symenex.Common {

  public static class NativeMethods {

    [Flags]
    private enum ExecutionState : uint {
      EsAwayModeRequired = 0x00000040,
      EsContinuous = 0x80000000,
      EsDisplayRequired = 0x00000002,
      EsSystemRequired = 0x00000001,
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

    /// <summary>
    /// With EsContinuous, the request stays in force until the next call that also passes
    /// EsContinuous.
    /// </summary>
    public static void PreventSleep() {
      SetThreadExecutionState(
          ExecutionState.EsContinuous |
          ExecutionState.EsDisplayRequired |
          ExecutionState.EsSystemRequired);
    }

    public static void AllowSleep() {
      // Passing EsContinuous alone clears the display and system requirements set by PreventSleep.
      SetThreadExecutionState(ExecutionState.EsContinuous);
    }

  }

}
