using System;
using System.Diagnostics;

namespace Telbeno.Zalsatia.Logger
{
    /// <summary>Traces entering a method when made and leaving it when disposed (use in a using block).</summary>
    public sealed class MethodEntryLogger : IDisposable
    {
        private readonly string methodName;
        private readonly string fileName;

        public MethodEntryLogger()
            : this(new StackFrame(1).GetMethod().Name, string.Empty)
        {
        }

        public MethodEntryLogger(string methodName, string fileName)
        {
            this.methodName = methodName;
            this.fileName = fileName;
            AddInTrace.LogMethodEntry(methodName, fileName, 0);
        }

        public void Dispose()
        {
            AddInTrace.LogMethodExit(methodName, fileName);
        }
    }
}
