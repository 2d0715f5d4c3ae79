/*
 * Describes a short TCP call to one target host using the tcpfast binding, whose send and receive
 * timeouts are ten seconds; it uses the base address format and does not customize the factory.
 */
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public class FastAction : BaseClientAction {

        private FastAction(string targetNode) {
            nodes.Add(NodeType.TargetNode, targetNode);
            ActionName = "FastAction";
            Scheme = ActionScheme.TCP_SCHEME;
            ClientBinding = Bindings.TcpFastBinding.Binding;
        }

        public static IClientAction GetAction(string targetNode) {
            return new FastAction(targetNode);
        }
    }
}
