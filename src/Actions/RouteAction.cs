/*
 * Describes a streamed TCP call to a target host that is sent through a router host.
 * ClientProxyFactory addresses the target and builds a via URI from the router node.
 */
namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public class RouteAction : BaseClientAction {

        private RouteAction(string routerNode, string targetNode) {
            nodes.Add(NodeType.ViaNode, routerNode);
            nodes.Add(NodeType.TargetNode, targetNode);
            ActionName = "RouteAction";
            Scheme = ActionScheme.TCP_SCHEME;
            ClientBinding = Bindings.TcpStreamBinding.Binding;
        }

        public static IClientAction GetAction(string routerNode, string targetNode) {
            return new RouteAction(routerNode, targetNode);
        }
    }
}
