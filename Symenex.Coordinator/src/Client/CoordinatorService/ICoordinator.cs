using System.ServiceModel;

namespace Symenex.Coordinator.Client.CoordinatorService
{
    /// <summary>
    /// The coordinator. A subscriber names the address of its own <see cref="ICoordinatorCallback"/>
    /// endpoint, where the coordinator passes it the events it subscribed to.
    /// </summary>
    [ServiceContract]
    public interface ICoordinator
    {
        [OperationContract]
        bool Subscribe(Application application, Operation operation, string callbackAddress);

        [OperationContract]
        void Unsubscribe(Application application, Operation operation, string callbackAddress);

        [OperationContract]
        void UnsubscribeAll(string callbackAddress);

        /// <summary>Passes the data through every subscriber of its route in turn and returns what they made of it.</summary>
        [OperationContract]
        CoordinatorData SendCoordinatorEvent(CoordinatorData data);
    }

    [ServiceContract]
    public interface ICoordinatorCallback
    {
        [OperationContract]
        CoordinatorData Communicate(CoordinatorData data);
    }
}
