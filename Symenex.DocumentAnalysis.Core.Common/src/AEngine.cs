/*
 * Base for analysis engines: RunAnalysis checks that the response carries documents, runs the
 * subclass's Think on it, and records the elapsed milliseconds under the engine's runtime class
 * name.
 */
using System.Diagnostics;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public abstract class AEngine : IMicroEngine
    {
        public abstract void Think(SoftResponse response, PreferencesPlus preferences);

        public virtual EMicroEngineSeedType GetSeedType()
        {
            return EMicroEngineSeedType.None; // default
        }

        public virtual void WarmUp()
        {
            // Override if you need to do anything reasonable before you start actual job.
        }

        /// <summary>
        /// Uses the runtime type, so each subclass reports its own class name in messages and
        /// timings.
        /// </summary>
        public string GetMicroEngineType()
        {
            return GetType().Name;
        }

        public void RunAnalysis(SoftResponse response, PreferencesPlus preferences)
        {
            var sw = new Stopwatch();
            sw.Start();
            // With no documents the engine marks the response failed, logs an error and returns
            // before Think, so no processing time is recorded.
            if (response.Documents == null || response.Documents.Count == 0)
            {
                response.IsSuccess = false;
                response.Messages.Add(new MicroEngineMessage { EngineName = GetMicroEngineType(), Severity = Severity.Error, Message = "Missing document's data" });
                return;
            }
            Think(response, preferences);
            sw.Stop();
            response.AddProcessingTime(GetMicroEngineType(), sw.ElapsedMilliseconds);
        }
    }
}
