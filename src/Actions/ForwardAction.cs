/*
 * Describes a streamed TCP call in which the target node string is already the complete endpoint
 * address.
 */
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public class ForwardAction : BaseClientAction {

        private ForwardAction(string targetNode) {
            nodes.Add(NodeType.TargetNode, targetNode);
            ActionName = "ForwardAction";
            Scheme = ActionScheme.TCP_SCHEME;
            ClientBinding = Bindings.TcpStreamBinding.Binding;
        }

        public static IClientAction GetAction(string targetNode) {
            return new ForwardAction(targetNode);
        }

        public override EndpointAddress GetEndpointAddress(string relativeAddress) {
            // The relative service path is ignored, so the stored node must be a full absolute URI
            // or the EndpointAddress constructor throws.
            return new EndpointAddress(GetNode(NodeType.TargetNode));
        }

        public override void CustomizeChannelFactory<T>(ChannelFactory<T> channelFactory) {
            // MustUnderstandBehavior(false) stops the client from rejecting messages whose headers
            // are marked mustUnderstand but are not recognized by the contract.
            channelFactory.Endpoint.Behaviors.Add(new MustUnderstandBehavior(false));
        }
    }
}
