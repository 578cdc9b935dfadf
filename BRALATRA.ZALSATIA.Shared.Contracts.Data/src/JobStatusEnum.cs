/*
 * Job lifecycle states numbered from 1, so the default value 0 matches no named state.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract]
    public enum JobStatusEnum
    {
        New = 1,
        InProcess = 2,
        Completed = 3,
        Cancelled = 4,
        Deleted = 5,
        Failed = 6
    }
}
