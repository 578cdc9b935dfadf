using System.Collections.Generic;
using System.Linq;
using Symenex.Coordinator.Client.CoordinatorService;
using Symenex.Coordinator.Client.Tracking.TrackingContexts;

namespace Symenex.Coordinator.Client.Tracking
{
    /// <summary>The coordinator's subscriptions, in the order they were made; safe to use from several threads.</summary>
    public class SubscriptionTracker
    {
        /// <summary>
        /// The list is also the lock object, and every member locks it before touching the list.
        /// </summary>
        private readonly List<SubscriptionContext> _subscriptions = new List<SubscriptionContext>();

        /// <summary>A repeated subscription is kept once.</summary>
        public void Add(Application application, Operation operation, string callbackAddress)
        {
            lock (_subscriptions)
            {
                // Find takes the same lock again. Monitor locks are re-entrant on the owning
                // thread, so this does not block. A duplicate means the same application,
                // operation and callback address.
                if (!Find(application, operation).Any(s => s.CallbackAddress == callbackAddress))
                {
                    _subscriptions.Add(new SubscriptionContext { Application = application, Operation = operation, CallbackAddress = callbackAddress });
                }
            }
        }

        public void Remove(Application application, Operation operation, string callbackAddress)
        {
            lock (_subscriptions)
            {
                // Removes every matching entry. No match leaves the list unchanged.
                _subscriptions.RemoveAll(s => s.Application == application && s.Operation == operation && s.CallbackAddress == callbackAddress);
            }
        }

        public void RemoveAll(string callbackAddress)
        {
            lock (_subscriptions)
            {
                // Drops the address from every application and operation at once.
                _subscriptions.RemoveAll(s => s.CallbackAddress == callbackAddress);
            }
        }

        public List<SubscriptionContext> Find(Application application, Operation operation)
        {
            lock (_subscriptions)
            {
                // Returns a copy, so callers can enumerate it while other threads add or remove
                // subscriptions.
                return _subscriptions.Where(s => s.Application == application && s.Operation == operation).ToList();
            }
        }
    }
}
