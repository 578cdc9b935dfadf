/*
 * Wraps the shell's command-line splitter. It turns one command-line string into a managed string
 * array, freeing the native buffer in all cases. It also declares a delegate type for
 * window-message callbacks.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
namespace Microsoft.Shell
{
        [SuppressUnmanagedCodeSecurity]
        internal static class NativeMethods
        {
            [DllImport("shell32.dll", SetLastError = false, CharSet = CharSet.Unicode, EntryPoint = "CommandLineToArgvW")]
            private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

            [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "LocalFree")]
            private static extern IntPtr _LocalFree(IntPtr hMem);

            /// <summary>
            /// Splits cmdLine the way the shell does. A null result throws Win32Exception.
            /// </summary>
            public static string[] CommandLineToArgvW(string cmdLine)
            {
                IntPtr argv = IntPtr.Zero;
                try
                {
                    int numArgs = 0;
                    argv = _CommandLineToArgvW(cmdLine, out numArgs);
                    if (argv == IntPtr.Zero)
                    {
                        throw new Win32Exception();
                    }
                    var result = new string[numArgs];

                    for (int i = 0; i < numArgs; i++)
                    {
                        // Reads the i-th pointer in the native array. On 64-bit, pointers are 8
                        // bytes, so argument 2 sits at offset 16.
                        IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                        result[i] = Marshal.PtrToStringUni(currArg);
                    }

                    return result;
                }
                finally
                {
                    // Runs even when an exception was thrown, so the single buffer returned by the
                    // shell is freed once.
                    _LocalFree(argv);
                }
            }
            /// <summary>
            /// Callback signature for a window message. The out parameter reports whether the
            /// message was consumed.
            /// </summary>
            public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

        }
}
