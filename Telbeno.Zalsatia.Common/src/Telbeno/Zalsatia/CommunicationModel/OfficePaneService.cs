using System;
using System.Collections.Generic;
using System.Reflection;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.CommunicationModel
{
    /// <summary>
    /// Passes commands from the ribbon and dialogs to the left task panes: ExecuteLeft calls the
    /// named method with the arguments on every registered pane that has it.
    /// </summary>
    public class OfficePaneService
    {
        /// <summary>
        /// One instance for the process; every caller shares the same pane list.
        /// </summary>
        private static readonly OfficePaneService current = new OfficePaneService();
        private readonly List<object> leftPanes = new List<object>();

        public static OfficePaneService Current { get { return current; } }

        public void Register(object pane)
        {
            lock (leftPanes)
            {
                // Null and already registered panes are ignored, so a pane receives each command
                // once.
                if (pane != null && !leftPanes.Contains(pane)) leftPanes.Add(pane);
            }
        }

        public void ExecuteLeft(object sender, string methodName, object context, params object[] arguments)
        {
            object[] panes;
            lock (leftPanes)
            {
                // Copies the list under the lock so panes run outside it and registering during
                // the loop cannot change the loop.
                panes = leftPanes.ToArray();
            }
            foreach (object pane in panes)
            {
                // Matched by name only, public or not; panes without the method are skipped.
                MethodInfo method = pane.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    // A parameterless method gets no arguments; otherwise the arguments must match
                    // its parameters in count and type.
                    method.Invoke(pane, method.GetParameters().Length == 0 ? null : arguments);
                }
                catch (TargetInvocationException ex)
                {
                    // An exception thrown by the pane's method is logged and the remaining panes
                    // still run.
                    AddInTrace.WriteException(ex.InnerException ?? ex);
                }
            }
        }
    }
}
