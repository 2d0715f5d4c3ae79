/*
 * Starts a StandInServer on free loopback ports, with endpoint paths taken from the ProxyManager's
 * relative addresses, then opens proxies of each kind (buffered, streamed, long-running, fast,
 * routed and plain HTTP). It calls Echo once on each proxy and prints the reply. Each proxy is
 * disposed before the next one is made, and the server closes last.
 */
using System;
using Autodesk.Revit.RS.Common.ClientServer.Proxy;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Local;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;
using Autodesk.Revit.RS.DataStorage.Admin.Service;
using StandIn;

namespace Example {
    public static class Program {
        public static void Main() {
            ProxyManager manager = new ProxyManager();
            // Passing the manager's lookup makes the server listen at the paths the proxies form,
            // so each reply shows the full address the call went to.
            using (StandInServer server = new StandInServer(StandInServer.FreeFirstPort(), manager.GetRelativeAddressFromFactory)) {
                ProxyProvider provider = ProxyProvider.Instance;
                using (IClientProxy<ILocalService> proxy = provider.GetBufferedProxy<ILocalService>(server.Node("tcpbuffer"))) {
                    Console.WriteLine("buffered: " + proxy.Proxy.Echo("hello"));
                }
                using (IClientProxy<IModelService> proxy = provider.GetStreamedProxy<IModelService>(server.Node("tcpstream"))) {
                    Console.WriteLine("streamed: " + proxy.Proxy.Echo("hello"));
                }
                using (IClientProxy<IAdminService> proxy = provider.GetLongRunningBufferedProxy<IAdminService>(server.Node("tcplongrunningbuffer"))) {
                    Console.WriteLine("long-running: " + proxy.Proxy.Echo("hello"));
                }
                using (IClientProxy<IModelService> proxy = provider.GetFastProxy<IModelService>(server.Node("tcpfast"))) {
                    Console.WriteLine("fast: " + proxy.Proxy.Echo("hello"));
                }
                // The connection goes to the tcpstream port. target:9000 appears only in the
                // message address, so the reply names it even though nothing listens there.
                using (IClientProxy<ILocalService> proxy = provider.GetRoutedProxy<ILocalService>(server.Node("tcpstream"), "target:9000")) {
                    Console.WriteLine("routed: " + proxy.Proxy.Echo("hello"));
                }
                // Node("") is the fifth port, the first port plus four, where the server uses
                // BasicHttpBinding.
                using (IClientProxy<IAdminService> proxy = manager.GetProxy<IAdminService>(BasicHttpAction.GetAction(server.Node("")))) {
                    Console.WriteLine("http: " + proxy.Proxy.Echo("hello"));
                }
            }
        }
    }
}
