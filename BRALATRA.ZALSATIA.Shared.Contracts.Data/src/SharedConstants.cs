/*
 * Defines four job status codes, 1 to 4; as const values they are compiled into the code that uses
 * them.
 */
namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    public class SharedConstants
    {
        public const int JobStatusSucess = 0x1;
        public const int JobStatusInProcess = 0x2;
        public const int JobStatusFailed = 0x3;
        public const int JobStatusDeliveryError = 0x4;
    }
}
