/*
 * Unit tests of addressing and lookup rules. ForwardAction keeps its full address and turns off
 * must-understand validation. The manager maps registered contracts to relative addresses and
 * refuses other contracts with a ProxyGenerationException that names the type. A node that can't
 * be reached fails with a message naming the action and node, and an IPv6 node is bracketed in the
 * URI.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Local;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;
using StandIn;
using Xunit;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Tests {
    public class ProxyRuleTests {
        [Fact]
        public void ForwardActionKeepsFullAddressAndRelaxesMustUnderstand() {
            IClientAction action = ForwardAction.GetAction("net.tcp://host:9000/Elsewhere/Service.svc/tcpstream");
            // The relative path passed here is ignored: the address equals the forward URI.
            EndpointAddress address = action.GetEndpointAddress("/LocalService2013/LocalService.svc/");
            Assert.Equal(new Uri("net.tcp://host:9000/Elsewhere/Service.svc/tcpstream"), address.Uri);

            ChannelFactory<ILocalService> factory = new ChannelFactory<ILocalService>(action.ClientBinding.GetBinding(), address);
            action.CustomizeChannelFactory(factory);
            // With ValidateMustUnderstand off, headers marked must-understand that the client
            // doesn't process don't fail the call.
            Assert.False(factory.Endpoint.Behaviors.Find<MustUnderstandBehavior>().ValidateMustUnderstand);
        }

        [Fact]
        public void ManagerFindsRegisteredFactoriesAndRefusesOthers() {
            ProxyManager manager = new ProxyManager();
            Assert.Equal("/ModelService2013/ModelService.svc/", manager.GetRelativeAddressFromFactory(typeof(IModelService)));

            // IDisposable has no registered factory, so the manager refuses it.
            ProxyGenerationException e = Assert.Throws<ProxyGenerationException>(() => manager.GetProxy<IDisposable>(FastAction.GetAction("localhost:9000")));
            Assert.Contains(typeof(IDisposable).FullName, e.Message);
        }

        [Fact]
        public void UnreachableNodeFailsNamingActionAndIPv6NodeIsBracketed() {
            // Nothing listens on a port that FreeFirstPort returns, so the fast proxy can't
            // connect.
            string node = "localhost:" + StandInServer.FreeFirstPort();
            ProxyGenerationException e = Assert.Throws<ProxyGenerationException>(() => ProxyProvider.Instance.GetFastProxy<ILocalService>(node));
            Assert.Contains("Client Action = FastAction, Target Node = " + node, e.Message);

            // The IPv6 node "::1" is wrapped in brackets, and no port is added.
            Assert.StartsWith("net.tcp://[::1]/", BasicTcpAction.GetAction("::1").GetEndpointAddress("/LocalService2013/LocalService.svc/").Uri.ToString());
        }
    }
}
