using Symenex.Coordinator.Client.CoordinatorService;

namespace Symenex.Coordinator.Client.Tracking.TrackingContexts
{
    /// <summary>One subscription: which events a subscriber wants, and where its callback endpoint listens.</summary>
    public class SubscriptionContext
    {
        public Application Application { get; set; }

        public Operation Operation { get; set; }

        public string CallbackAddress { get; set; }
    }
}
