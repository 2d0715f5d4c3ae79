/*
 * Integration tests that drive every kind of ProxyProvider proxy, and an HTTP action, against one
 * StandInServer that the whole class shares through an xUnit class fixture. Each test compares
 * Echo's reply with the address the server saw, which Reply rebuilds from the scheme, node,
 * relative address and binding name, so a wrong part anywhere in the address fails the test. Two
 * tests cover caching: repeated requests share one channel until it is closed, and handing out
 * proxies still works while other threads replace that channel.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Local;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;
using Autodesk.Revit.RS.DataStorage.Admin.Service;
using StandIn;
using Xunit;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Tests {
    public class StandInFixture : IDisposable {
        /// <summary>
        /// FreeFirstPort picks a base port whose next four ports are also free. xUnit opens this
        /// server once for the class and disposes it after the last test.
        /// </summary>
        public readonly StandInServer Server = new StandInServer(StandInServer.FreeFirstPort(), new ProxyManager().GetRelativeAddressFromFactory);

        public void Dispose() {
            Server.Dispose();
        }
    }

    /// <summary>
    /// The tests use the server's fixed ports. The tests for cached proxies depend on
    /// ProxyProvider.Instance being shared.
    /// </summary>
    public class ProxyJobTests : IClassFixture<StandInFixture> {
        private readonly StandInServer server;
        private readonly ProxyManager manager = new ProxyManager();

        public ProxyJobTests(StandInFixture fixture) {
            server = fixture.Server;
        }

        // The address that the stand-in saw for a call on the given node, contract and binding.
        private string Reply<T>(string scheme, string node, string bindingName) {
            return "hi @ " + scheme + node + manager.GetRelativeAddressFromFactory(typeof(T)) + bindingName;
        }

        [Fact]
        public void BufferedProxyReachesTcpBufferEndpoint() {
            using (IClientProxy<ILocalService> proxy = ProxyProvider.Instance.GetBufferedProxy<ILocalService>(server.Node("tcpbuffer"))) {
                Assert.Equal(Reply<ILocalService>("net.tcp://", server.Node("tcpbuffer"), "tcpbuffer"), proxy.Proxy.Echo("hi"));
            }
        }

        [Fact]
        public void StreamedProxyReachesTcpStreamEndpoint() {
            using (IClientProxy<IModelService> proxy = ProxyProvider.Instance.GetStreamedProxy<IModelService>(server.Node("tcpstream"))) {
                Assert.Equal(Reply<IModelService>("net.tcp://", server.Node("tcpstream"), "tcpstream"), proxy.Proxy.Echo("hi"));
            }
        }

        [Fact]
        public void LongRunningProxyReachesTcpLongRunningBufferEndpoint() {
            using (IClientProxy<IAdminService> proxy = ProxyProvider.Instance.GetLongRunningBufferedProxy<IAdminService>(server.Node("tcplongrunningbuffer"))) {
                Assert.Equal(Reply<IAdminService>("net.tcp://", server.Node("tcplongrunningbuffer"), "tcplongrunningbuffer"), proxy.Proxy.Echo("hi"));
            }
        }

        [Fact]
        public void FastProxyReachesTcpFastEndpoint() {
            using (IClientProxy<IModelService> proxy = ProxyProvider.Instance.GetFastProxy<IModelService>(server.Node("tcpfast"))) {
                Assert.Equal(Reply<IModelService>("net.tcp://", server.Node("tcpfast"), "tcpfast"), proxy.Proxy.Echo("hi"));
            }
        }

        [Fact]
        public void RoutedProxyGoesThroughRouterAddressedToTarget() {
            // Only the router listens: the call reaches it, addressed to the target.
            using (IClientProxy<ILocalService> proxy = ProxyProvider.Instance.GetRoutedProxy<ILocalService>(server.Node("tcpstream"), "target:9000")) {
                // The expected address keeps the tcpstream suffix but swaps in the target node,
                // which shows that the To header names the target while the connection uses the
                // router's port.
                Assert.Equal(Reply<ILocalService>("net.tcp://", "target:9000", "tcpstream"), proxy.Proxy.Echo("hi"));
            }
        }

        [Fact]
        public void HttpActionReachesServiceWithoutBindingName() {
            using (IClientProxy<IAdminService> proxy = manager.GetProxy<IAdminService>(BasicHttpAction.GetAction(server.Node("")))) {
                // The HTTP address ends right after the relative path, because the empty binding
                // name adds no suffix.
                Assert.Equal(Reply<IAdminService>("http://", server.Node(""), ""), proxy.Proxy.Echo("hi"));
            }
        }

        [Fact]
        public void CachedProxiesShareOneOpenChannelUntilItCloses() {
            string node = server.Node("tcpbuffer");
            // Two cached requests for the same contract and node return wrappers around one
            // channel object.
            IClientProxy<IModelService> first = ProxyProvider.Instance.GetBufferedProxy<IModelService>(node);
            IClientProxy<IModelService> second = ProxyProvider.Instance.GetBufferedProxy<IModelService>(node);
            IModelService shared = first.Proxy;
            Assert.Same(shared, second.Proxy);

            // Passing false gives an uncached proxy with its own channel, already open. Disposing
            // it leaves the shared channel open.
            using (IClientProxy<IModelService> own = ProxyProvider.Instance.GetBufferedProxy<IModelService>(node, false)) {
                Assert.NotSame(shared, own.Proxy);
                Assert.Equal(CommunicationState.Opened, ((IChannel)own.Proxy).State);
            }
            Assert.Equal(CommunicationState.Opened, ((IChannel)shared).State);

            // The shared channel is Closed once both wrappers are disposed. The next cached
            // request must then build a new channel, and that channel still answers.
            first.Dispose();
            second.Dispose();
            Assert.Equal(CommunicationState.Closed, ((IChannel)shared).State);
            using (IClientProxy<IModelService> next = ProxyProvider.Instance.GetBufferedProxy<IModelService>(node)) {
                Assert.NotSame(shared, next.Proxy);
                Assert.Equal(Reply<IModelService>("net.tcp://", node, "tcpbuffer"), next.Proxy.Echo("hi"));
            }
        }

        [Fact]
        public void CachedProxyIsHandedOutWhileOtherThreadsReplaceIt() {
            // Each thread closes the shared channel, so the others keep finding it closed and replacing it.
            string node = server.Node("tcpfast");
            // Any thread may write this. It is read only after every thread has been joined.
            Exception failure = null;
            Thread[] threads = new Thread[8];
            // 8 threads times 15 rounds make 120 get-and-dispose cycles on one cached fast proxy
            // for the same node.
            for (int i = 0; i < threads.Length; i++) {
                threads[i] = new Thread(() => {
                    try {
                        for (int n = 0; n < 15; n++) {
                            try {
                                // Only ObjectDisposedException is tolerated. Any other exception
                                // is recorded and ends that thread's loop, because the outer catch
                                // sits outside the loop.
                                ProxyProvider.Instance.GetFastProxy<ILocalService>(node).Dispose();
                            }
                            catch (ObjectDisposedException) {
                                // Another thread closed the shared channel before this one wrapped it.
                            }
                        }
                    }
                    catch (Exception e) {
                        failure = e;
                    }
                });
                threads[i].Start();
            }
            foreach (Thread thread in threads) {
                thread.Join();
            }
            // The test passes only if no thread hit any other exception.
            Assert.Null(failure);
        }
    }
}
