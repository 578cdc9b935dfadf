/*
 * Installs a Windows keyboard hook on the calling thread and passes key events on to the next hook
 * while WordRibbon.IsDocToolEnabled is true. The hook handle lives in a static field shared by all
 * instances, so SetHook on any instance replaces the one hook, and the static ReleaseHook removes
 * it. Static helpers report whether Ctrl, Alt or Shift is held by asking WPF's Keyboard state
 * about either the left or the right key.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Input;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// LowLevel hooking
    /// </summary>   
    public class LowLevelHooks
    {
        /// <summary>
        /// LowLevel keyboard proc
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public delegate int LowLevelKeyboardProc(int nCode,nint wParam, nint lParam);
        /// <summary>
        /// Holds the delegate passed to native code so it stays reachable by the garbage collector
        /// for as long as the hook is installed.
        /// </summary>
        private HookProc m_KeyProc;
        /// <summary>
        /// Zero means no hook is installed; the value is shared across all instances.
        /// </summary>
        static int m_hookID = 0;
        /// <summary>
        /// Value 2 is WH_KEYBOARD, a keyboard hook that can be scoped to a single thread.
        /// </summary>
        const int WhKeyboard = 2;
        const int HcAction = 0;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        Word.Application _wdApp;

        private delegate int HookProc(int nCode, nint wParam, nint lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SetWindowsHookEx")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        static extern int SetWindowsHookEx(int idHook, HookProc lpfn, nint hInstance, int threadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "UnhookWindowsHookEx")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [SuppressMessage("Microsoft.Interoperability", "CA1414:MarkBooleanPInvokeArgumentsWithMarshalAs")]
        static extern bool UnhookWindowsHookEx(int idHook);

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, EntryPoint = "CallNextHookEx")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        static extern int CallNextHookEx(int idHook, int nCode, nint wParam, nint lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, EntryPoint = "GetModuleHandle")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        static extern nint GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        static extern int GetCurrentThreadId();

        /// <summary>
        /// Hooking constructor
        /// </summary>
        /// <param name="app">Word application</param>
		public LowLevelHooks(Word.Application app)
        {						
			_wdApp = app;
        }

        private int KeyProc(int nCode, nint wParam, nint lParam)
        {
            // While doc tools are enabled every event, including negative codes that must not be
            // processed here, goes to the next hook unchanged.
            if (WordRibbon.IsDocToolEnabled)
            {
                if(nCode<0)
                    return CallNextHookEx(m_hookID, nCode, wParam, lParam);
                else
                    return CallNextHookEx(m_hookID, nCode, wParam, lParam);
            }
            // When doc tools are disabled, returns 0 without calling the next hook.
            return 0;
        }

        /// <summary>
        /// Installs the keyboard hook for the current thread
        /// </summary>
        public void SetHook()
        {
            // Removing any earlier hook first keeps at most one installed, since the id is a
            // single static.
            ReleaseHook(); 
            m_KeyProc = new HookProc(KeyProc);
            // A zero module handle with the current thread id makes the hook thread-local;
            // SetWindowsHookEx returns 0 on failure, which ReleaseHook treats as no hook.
            m_hookID = SetWindowsHookEx(WhKeyboard, m_KeyProc, System.IntPtr.Zero, GetCurrentThreadId());       
        }

        /// <summary>
        /// Removes the installed keyboard hook
        /// </summary>
		public static void ReleaseHook()
        {
            // Skips the unhook call when nothing is installed, so calling this twice is harmless.
            if (m_hookID == 0)
                return;
            UnhookWindowsHookEx(m_hookID);
            m_hookID = 0;
        }

		public static bool IsKeyDown(Key key)
        {
            return Keyboard.IsKeyDown(key);
        }

		public static bool IsCtrlDown()
        {
            // Either side's key counts; Alt and Shift follow the same pattern.
            return (IsKeyDown(Key.LeftCtrl) || IsKeyDown(Key.RightCtrl));
        } 

		public static bool IsAltDown()
        {
            return (IsKeyDown(Key.LeftAlt) || IsKeyDown(Key.RightAlt));
        }

		public static bool IsShiftDown()
        {
            return (IsKeyDown(Key.LeftShift) || IsKeyDown(Key.RightShift));
        }
    }
}
