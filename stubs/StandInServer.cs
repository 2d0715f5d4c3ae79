// Stand-in for the application server, which can't be had here: one ServiceHost on localhost
// that serves the Local, Model and Admin contracts at the addresses that the proxies form,
// a port for each binding counted up from the first port, and echoes each call with the address it came to.
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Local;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;
using Autodesk.Revit.RS.DataStorage.Admin.Service;

namespace StandIn {
    public class StandInServer : IDisposable {
        // Binding names in the order of their ports; over HTTP the address has no binding name.
        private static readonly string[] bindingNames = { "tcpbuffer", "tcpstream", "tcpfast", "tcplongrunningbuffer", "" };
        private readonly int firstPort;
        private readonly ServiceHost host = new ServiceHost(typeof(EchoService));

        // relativeAddress gives the address that the proxies register for a contract.
        public StandInServer(int firstPort, Func<Type, string> relativeAddress) {
            this.firstPort = firstPort;
            foreach (string bindingName in bindingNames) {
                Binding binding = GetBinding(bindingName);
                string root = (bindingName == "" ? "http://" : "net.tcp://") + Node(bindingName);
                foreach (Type contract in new[] { typeof(ILocalService), typeof(IModelService), typeof(IAdminService) }) {
                    // The endpoints of a port share one listen URI and binding, as Mono needs.
                    ServiceEndpoint endpoint = host.AddServiceEndpoint(contract, binding, new Uri(root + relativeAddress(contract) + bindingName), new Uri(root + "/"));
                    endpoint.Behaviors.Add(new MatchAllAddresses());
                }
            }
            host.Open();
        }

        // A first port from which the ports of all the bindings are free.
        public static int FreeFirstPort() {
            while (true) {
                TcpListener first = new TcpListener(IPAddress.Loopback, 0);
                first.Start();
                int port = ((IPEndPoint)first.LocalEndpoint).Port;
                first.Stop();
                try {
                    for (int i = 1; i < bindingNames.Length; i++) {
                        TcpListener next = new TcpListener(IPAddress.Loopback, port + i);
                        next.Start();
                        next.Stop();
                    }
                    return port;
                }
                catch (SocketException) {
                }
            }
        }

        // The node ("localhost:port") at which the given binding is served.
        public string Node(string bindingName) {
            return "localhost:" + (firstPort + Array.IndexOf(bindingNames, bindingName));
        }

        public void Dispose() {
            host.Close();
        }

        private static Binding GetBinding(string bindingName) {
            if (bindingName == "") {
                return new BasicHttpBinding(BasicHttpSecurityMode.None);
            }
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.TransferMode = bindingName == "tcpstream" ? TransferMode.Streamed : TransferMode.Buffered;
            return binding;
        }

        private class EchoService : ILocalService, IModelService, IAdminService {
            public string Echo(string text) {
                return text + " @ " + OperationContext.Current.IncomingMessageHeaders.To;
            }
        }

        // Mono ignores AddressFilterMode.Any: this lets an endpoint answer a message addressed elsewhere (a routed call).
        private class MatchAllAddresses : IEndpointBehavior {
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) {
            }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) {
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) {
                endpointDispatcher.AddressFilter = new MatchAllMessageFilter();
            }

            public void Validate(ServiceEndpoint endpoint) {
            }
        }
    }
}
