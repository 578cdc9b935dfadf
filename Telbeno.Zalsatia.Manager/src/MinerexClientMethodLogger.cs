/*
 * Writes an identical info trace line with the method's "Type.Method" label when constructed and
 * again on LogMethodExit, so callers create one on entry and call LogMethodExit in a finally
 * block.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Threading;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Manager
{
    public class MinerexClientMethodLogger
    {
        protected MethodBase TheMethod;

        public MinerexClientMethodLogger(MethodBase theMethod)
        {
            TheMethod = theMethod;

            AddInTrace.WriteInfo(TheMethod.DeclaringType.Name + "." + TheMethod.Name.TrimStart('.'), TraceLevel.Info);
        }

        public void LogMethodExit()
        {
            AddInTrace.WriteInfo(TheMethod.DeclaringType.Name + "." + TheMethod.Name.TrimStart('.'), TraceLevel.Info);
        }
    }
}
