using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Diagnostics.Service
{
    /// <summary>
    /// Records the add-ins' instrumentation. Each record is written as DataContract XML to the
    /// trace; InstrumentLog returns at once and records on a worker thread, InstrumentLogSync
    /// records before it returns.
    /// </summary>
    public class Instrumentation
    {
        private static readonly Instrumentation current = new Instrumentation();
        private readonly object writeLock = new object();

        public static Instrumentation Current { get { return current; } }

        public void InstrumentLog(InstrumentationData data)
        {
            if (data != null)
            {
                Task.Run(() => Record(new[] { data }, "Event"));
            }
        }

        public void InstrumentLog(IEnumerable<InstrumentationData> data)
        {
            if (data != null)
            {
                List<InstrumentationData> copy = new List<InstrumentationData>(data);
                Task.Run(() => Record(copy, "Event"));
            }
        }

        public void InstrumentLogSync(IEnumerable<InstrumentationData> data)
        {
            if (data != null)
            {
                Record(data, "Event");
            }
        }

        public void InstrumentError(InstrumentationData data)
        {
            if (data != null)
            {
                Task.Run(() => Record(new[] { data }, "Error"));
            }
        }

        private void Record(IEnumerable<InstrumentationData> data, string kind)
        {
            try
            {
                lock (writeLock)
                {
                    foreach (InstrumentationData item in data)
                    {
                        AddInTrace.WriteInfo("Instrumentation " + kind + ": " + CommonFunctions.DataContractSerialize(typeof(InstrumentationData), item), TraceLevel.Verbose);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
