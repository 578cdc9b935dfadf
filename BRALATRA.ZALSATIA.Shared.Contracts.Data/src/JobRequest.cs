/*
 * Identifies a job by id and carries instrumentation data.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "JobRequest", Namespace = "")]
    public class JobRequest
    {
        [DataMember(Name = "JobId", Order = 1)]
        public string JobId { get; set; }

        [DataMember(Name = "Instrumentationdata", Order = 2)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }

        /// <summary>
        /// new fills Instrumentationdata; DataContractSerializer does not call this constructor, so
        /// a deserialized request may leave it null.
        /// </summary>
        public JobRequest()
        {
            Initialize();
        }

        private void Initialize()
        {
            Instrumentationdata = new InstrumentationDataRequest();
        }
    }
}
