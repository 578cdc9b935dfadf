using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Symenex.Coordinator.Client.CoordinatorService;

namespace Symenex.Coordinator.Client
{
    /// <summary>
    /// A connection to the coordinator at <see cref="Address"/>. Subscribing opens this client's own
    /// callback endpoint on a free loopback port; the events it subscribed to arrive there and are
    /// raised as <see cref="CoordinatorCommunicate"/>, whose handlers answer by changing the data.
    /// </summary>
    public class CoordinatorClient : IDisposable
    {
        /// <summary>The coordinator's address: the "CoordinatorAddress" app setting, or the address the hosting service listens on by default.</summary>
        public static string Address { get; set; } = ConfigurationManager.AppSettings["CoordinatorAddress"] ?? "net.tcp://127.0.0.1:8739/Symenex/Coordinator";

        private ChannelFactory<ICoordinator> _factory;
        private ServiceHost _callbackHost;
        private string _callbackAddress;

        public event EventHandler<CoordinatorData> CoordinatorCommunicate;

        /// <summary>Whether the last call reached the coordinator.</summary>
        public bool OnLine { get; private set; }

        public bool Subscribe(Application application, Operation operation)
        {
            try
            {
                if (_callbackHost == null)
                {
                    var listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                    listener.Stop();
                    _callbackAddress = string.Format("net.tcp://127.0.0.1:{0}/Symenex/CoordinatorCallback", port);
                    _callbackHost = new ServiceHost(new CallbackReceiver(this));
                    _callbackHost.AddServiceEndpoint(typeof(ICoordinatorCallback), CreateBinding(), _callbackAddress);
                    _callbackHost.Open();
                }
            }
            catch (Exception)
            {
                CloseCallbackHost();
                return OnLine = false;
            }

            var subscribed = false;
            return Call(c => subscribed = c.Subscribe(application, operation, _callbackAddress)) && subscribed;
        }

        public void Unsubscribe(Application application, Operation operation)
        {
            if (_callbackAddress != null)
            {
                Call(c => c.Unsubscribe(application, operation, _callbackAddress));
            }
        }

        public void UnsubscribeAll()
        {
            if (_callbackAddress != null)
            {
                Call(c => c.UnsubscribeAll(_callbackAddress));
            }
        }

        /// <summary>On success the data is replaced by the subscribers' answer and true is returned; false when the coordinator cannot be reached.</summary>
        public bool SendCoordinatorEvent(ref CoordinatorData data)
        {
            var request = data;
            CoordinatorData reply = null;
            if (!Call(c => reply = c.SendCoordinatorEvent(request)))
            {
                return false;
            }

            data = reply;
            return true;
        }

        public void CloseCommunication()
        {
            if (_factory != null)
            {
                try
                {
                    _factory.Close();
                }
                catch (Exception)
                {
                    _factory.Abort();
                }
                _factory = null;
            }
            CloseCallbackHost();
            OnLine = false;
        }

        public void Dispose()
        {
            CloseCommunication();
        }

        public static Binding CreateBinding()
        {
            // Document XML is sent whole, so the message and string limits are lifted.
            // A peer that does not open the session in a few seconds is gone (its port may serve another program now).
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue, OpenTimeout = TimeSpan.FromSeconds(5) };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            // No transactions flow; under Mono that element leaves an ambient transaction on the thread
            // that opens a host or channel, which later database connections there would enlist in.
            var custom = new CustomBinding(binding);
            custom.Elements.Remove<TransactionFlowBindingElement>();
            return custom;
        }

        private bool Call(Action<ICoordinator> call)
        {
            if (_factory == null)
            {
                _factory = new ChannelFactory<ICoordinator>(CreateBinding(), Address);
            }

            IClientChannel channel = null;
            try
            {
                channel = (IClientChannel)OpenChannel(ref _factory);
                call((ICoordinator)channel);
                channel.Close();
                return OnLine = true;
            }
            catch (Exception)
            {
                channel?.Abort();
                return OnLine = false;
            }
        }

        /// <summary>How long an open may take before it is taken as lost (see <see cref="OpenChannel{T}(ref ChannelFactory{T})"/>); twice this stays under the send timeout.</summary>
        private static readonly TimeSpan LostOpenTimeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// A channel of the factory, opened. Under Mono a net.tcp listener can take a connection and never answer it,
        /// while the opening side waits without a timeout; an open that outlasts <see cref="LostOpenTimeout"/> is
        /// therefore aborted and tried once more on a new connection, from a new factory.
        /// </summary>
        internal static T OpenChannel<T>(ref ChannelFactory<T> factory)
        {
            for (var attempt = 1; ; attempt++)
            {
                // Mono connects here already, so an unreachable peer fails here.
                var channel = (IClientChannel)factory.CreateChannel();
                var expired = false;
                using (new Timer(_ => { expired = true; channel.Abort(); }, null, LostOpenTimeout, Timeout.InfiniteTimeSpan))
                {
                    try
                    {
                        channel.Open();
                        return (T)channel;
                    }
                    catch (Exception) when (expired && attempt == 1)
                    {
                        // Mono aborts the factory with its channel.
                        factory = new ChannelFactory<T>(factory.Endpoint.Binding, factory.Endpoint.Address);
                    }
                }
            }
        }

        private void CloseCallbackHost()
        {
            if (_callbackHost != null)
            {
                try
                {
                    _callbackHost.Close();
                }
                catch (Exception)
                {
                    _callbackHost.Abort();
                }
                _callbackHost = null;
                _callbackAddress = null;
            }
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private class CallbackReceiver : ICoordinatorCallback
        {
            private readonly CoordinatorClient _client;

            public CallbackReceiver(CoordinatorClient client)
            {
                _client = client;
            }

            public CoordinatorData Communicate(CoordinatorData data)
            {
                _client.CoordinatorCommunicate?.Invoke(_client, data);
                return data;
            }
        }
    }
}
