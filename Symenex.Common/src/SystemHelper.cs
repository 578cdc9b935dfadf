using System;
using System.Management;

namespace Symenex.Common {

  /// <summary>
  /// Some useful static system query methods
  /// </summary>
  public static class SystemHelper
  {
    /// <summary>
    /// Whether this is a 32 bit operating system
    /// </summary>
    public static bool Is32Bit {get { return IntPtr.Size == 4;}}

    /// <summary>
    /// Whether this is a 64 bit operating system
    /// </summary>
    public static bool Is64Bit { get { return IntPtr.Size == 8; } }

    /// <summary>
    /// Whether this is a 32 bit or 64 bit operating system (32 or 64)
    /// </summary>
    public static int GetMemoryBitSize { get { return IntPtr.Size * 8; } }

    /// <summary>
    /// Returns 1 or more as a conservative estimate of exactly how many threads you
    /// want to have available
    /// </summary>
    /// <param name="logical">Whether to query for logical cores or physical (ie. hyperthreading) cores</param>
    /// <returns>The number of threads we think you should use</returns>
    public static int GetConservativeNumberOfThreads(bool logical = true)
    {
      // One processor is left free, with at least one thread. For example, 8 logical processors
      // give 7, and 1 gives 1.
      return Math.Max(1, (logical ? NumberOfLogicalProcessors : NumberOfCores) - 1);
    }

    /// <summary>
    /// Gets the number of logical processors rather than the number of physical processors
    /// </summary>
    public static int NumberOfLogicalProcessors => Environment.ProcessorCount;

    /// <summary>
    /// Gets the number of physical processors rather than the number of logical processors.
    /// (e.g. hyperthreads and multicore would give more cores than processors)
    /// </summary>
    public static int NumberOfCores
    {
      get
      {
        var cores = 0;
        // NumberOfCores is summed over every Win32_Processor entry, which covers multi-socket
        // machines. Any failure in the query or the parse falls back to the logical count.
        try
        {
          // Serarch windows core info...
          foreach (var o in new ManagementObjectSearcher("Select * from Win32_Processor").Get())
            cores += int.Parse((o["NumberOfCores"]).ToString());
        }
        catch (Exception)
        {
          // Fall back to the logical processor count
          cores = Environment.ProcessorCount;
        }
        return cores;
      }
    }
  }
}
