/*
 * Token check outcomes. Valid is zero, which is also the enum's default value.
 */
namespace Belrorix.Licensing.Client.Responses
{
    internal enum TokenValidationStatus
        : int
    {
        Valid = 0,
        InvalidIssuer = 1,
        InvalidAudience = 2,
        InvalidSignature = 3,
        InvalidLifetime = 4,
        InvalidExpired = 5,
        Invalid = 6
    }
}
