/*
 * Pairs a user Id with a SubscriptionId as settable strings.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public class UserData
    {
        public string Id { get; set; }
        public string SubscriptionId { get; set; }
    }
}
