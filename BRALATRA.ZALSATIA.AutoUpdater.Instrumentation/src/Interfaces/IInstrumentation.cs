namespace BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Interfaces
{
    using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Entities;

    /// <summary>
    /// Sends instrumentation entries; implemented by Instrumentation and its service client.
    /// </summary>
    public interface IInstrumentation
    {
        void InstrumentLog(InstrumentationData logData);
    }
}
