using System;
using System.Collections.Generic;
using System.ServiceModel;
using Symenex.Coordinator.Client;
using Symenex.Coordinator.Client.CoordinatorService;
using Symenex.Coordinator.Client.Tracking;

namespace Symenex.Coordinator.Library
{
    /// <summary>
    /// Lets the Word windows, the analysis service and the service that hosts this share documents
    /// and a task pane count. An event is routed to the subscribers of its target (see Routes) and
    /// handed from one subscriber to the next, each adding its answer to Data.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class CoordinatorService : ICoordinator
    {
        /// <summary>Where an event of a given operation goes; any other goes to the subscribers of its own target.</summary>
        private static readonly Dictionary<Operation, KeyValuePair<Application, Operation>> Routes = new Dictionary<Operation, KeyValuePair<Application, Operation>>
        {
            { Operation.MessageCoordinatorApplication, new KeyValuePair<Application, Operation>(Application.AnalysisEngineService, Operation.Watching) },
            { Operation.Watching, new KeyValuePair<Application, Operation>(Application.Word, Operation.OperatingSystemDocumentCount) },
            { Operation.Analysis, new KeyValuePair<Application, Operation>(Application.Word, Operation.AppraiseAnalysisXml) },
        };

        private readonly SubscriptionTracker _subscriptions = new SubscriptionTracker();

        public bool Subscribe(Application application, Operation operation, string callbackAddress)
        {
            _subscriptions.Add(application, operation, callbackAddress);
            return true;
        }

        public void Unsubscribe(Application application, Operation operation, string callbackAddress)
        {
            _subscriptions.Remove(application, operation, callbackAddress);
        }

        public void UnsubscribeAll(string callbackAddress)
        {
            _subscriptions.RemoveAll(callbackAddress);
        }

        public CoordinatorData SendCoordinatorEvent(CoordinatorData data)
        {
            KeyValuePair<Application, Operation> route;
            if (Routes.TryGetValue(data.TargetOperation, out route))
            {
                data.TargetApplication = route.Key;
                data.TargetOperation = route.Value;
            }

            foreach (var subscription in _subscriptions.Find(data.TargetApplication, data.TargetOperation))
            {
                var factory = new ChannelFactory<ICoordinatorCallback>(CoordinatorClient.CreateBinding(), subscription.CallbackAddress);
                try
                {
                    data = CoordinatorClient.OpenChannel(ref factory).Communicate(data);
                    factory.Close();
                }
                catch (FaultException)
                {
                    // The subscriber's handler failed; it keeps its subscription and the data goes on as it was.
                    factory.Abort();
                }
                catch (Exception)
                {
                    // The subscriber cannot be reached: it is gone (its window closed without unsubscribing).
                    factory.Abort();
                    _subscriptions.RemoveAll(subscription.CallbackAddress);
                }
            }

            return data;
        }
    }
}
