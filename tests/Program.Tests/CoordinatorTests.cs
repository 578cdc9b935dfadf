using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Symenex.Coordinator.Client;
using Symenex.Coordinator.Client.CoordinatorService;
using Symenex.Coordinator.Library;
using Xunit;

// Tests start servers on free loopback ports and set process-wide addresses: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Starts a real coordinator host and real clients over net.tcp, so each test checks the wire
    /// path as well as the routing.
    /// </summary>
    public class CoordinatorTests
    {
        // Hosted as the standalone service does, on a free loopback port that the clients are pointed at.
        private static ServiceHost StartCoordinator()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the
            // ServiceHost can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Address is static, so it must be set before any client is created. Every client made
            // later in the test connects here.
            CoordinatorClient.Address = $"net.tcp://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/Symenex/Coordinator";
            listener.Stop();
            var host = new ServiceHost(typeof(CoordinatorService), new Uri(CoordinatorClient.Address));
            // An empty relative address puts the endpoint at the base address itself, which is the
            // address the clients were given.
            host.AddServiceEndpoint(typeof(ICoordinator), CoordinatorClient.CreateBinding(), "");
            host.Open();
            return host;
        }

        // As the Word add-in answers: the first window starts the count at "0", each adds its task panes.
        private static CoordinatorClient WordWindow(int taskPanes)
        {
            var client = new CoordinatorClient();
            Assert.True(client.Subscribe(Application.Word, Operation.OperatingSystemDocumentCount));
            client.CoordinatorCommunicate += (s, d) =>
            {
                // Data[0] carries the question and Data[1] the running total. Every subscribed
                // window's handler works on the same list, so the first one adds the "0" and each
                // one adds its panes: 2 + 3 = 5.
                if (d.Data.Count == 1) d.Data.Add("0");
                d.Data[1] = (int.Parse(d.Data[1]) + taskPanes).ToString();
            };
            return client;
        }

        [Fact]
        public void AnalysisMessageReachesTheHostingServiceAsWatching()
        {
            var host = StartCoordinator();
            var service = new CoordinatorClient();
            Assert.True(service.Subscribe(Application.AnalysisEngineService, Operation.Watching));
            var seen = new List<CoordinatorData>();
            service.CoordinatorCommunicate += (s, d) => seen.Add(d);

            // What the analysis service sends when an analysis starts.
            var data = new CoordinatorData { TargetApplication = Application.AnalysisService, TargetOperation = Operation.MessageCoordinatorApplication, Data = new List<string> { "AnalysisStart" } };
            var sender = new CoordinatorClient();
            Assert.True(sender.SendCoordinatorEvent(ref data));
            sender.CloseCommunication();

            // The message is addressed to AnalysisService, yet it arrives at the
            // AnalysisEngineService/Watching subscriber with that target, and before
            // SendCoordinatorEvent returns.
            Assert.Single(seen);
            Assert.Equal(Application.AnalysisEngineService, seen[0].TargetApplication);
            Assert.Equal(Operation.Watching, seen[0].TargetOperation);
            Assert.Equal("AnalysisStart", seen[0].Data[0]);

            service.UnsubscribeAll();
            service.CloseCommunication();
            host.Close();
            // Once the host is closed, a send returns false and the sender reports itself off
            // line.
            Assert.False(sender.SendCoordinatorEvent(ref data));
            Assert.False(sender.OnLine);
        }

        [Fact]
        public void TaskPaneCountIsSummedOverLiveWordWindows()
        {
            var host = StartCoordinator();
            var first = WordWindow(2);
            var second = WordWindow(3);
            var closed = WordWindow(7);
            // Its 7 panes must not appear in the total, even though it never unsubscribed.
            closed.CloseCommunication(); // a window gone without unsubscribing

            // What the hosting service asks on each dormancy check.
            var data = new CoordinatorData { TargetApplication = Application.AnalysisEngineService, TargetOperation = Operation.Watching, Data = new List<string> { "TaskPaneOpenCount" } };
            using (var watch = new CoordinatorClient())
            {
                Assert.True(watch.SendCoordinatorEvent(ref data));
                Assert.Equal(new[] { "TaskPaneOpenCount", "5" }, data.Data);

                second.UnsubscribeAll();
                // The previous send wrote its answer back through ref, so the question is reset
                // before it is asked again.
                data.Data = new List<string> { "TaskPaneOpenCount" };
                Assert.True(watch.SendCoordinatorEvent(ref data));
                Assert.Equal(new[] { "TaskPaneOpenCount", "2" }, data.Data);
            }
            first.Dispose();
            second.Dispose();
            host.Close();
        }
    }
}
