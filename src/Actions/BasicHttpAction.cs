/*
 * Describes an unsecured, buffered HTTP call to one target host through the httpbasic binding, and
 * can only be made through GetAction. Unlike the base class, its address leaves off the binding
 * name. Before channels are made, it lifts the serializer's object-count limit on each contract
 * operation.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Utils;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public class BasicHttpAction : BaseClientAction {

        private BasicHttpAction(string targetNode) {
            nodes.Add(NodeType.TargetNode, targetNode);
            ActionName = "BasicHttpAction";
            Scheme = ActionScheme.HTTP_SCHEME;
            ClientBinding = Bindings.HttpBasicBinding.Binding;
        }

        public static IClientAction GetAction(string targetNode) {
            return new BasicHttpAction(targetNode);
        }

        /// <summary>
        /// Uses the same IPv6 bracket rule as the base class but adds no binding-name suffix: node
        /// "host" and relative "/LocalService2013/LocalService.svc/" give Scheme +
        /// "host/LocalService2013/LocalService.svc/".
        /// </summary>
        public override EndpointAddress GetEndpointAddress(string relativeAddress) {
            string targetNode = GetNode(NodeType.TargetNode);
            if (SharedUtils.isPrimaryIPv6Address(targetNode)) {
                return new EndpointAddress(Scheme + "[" + targetNode + "]" + relativeAddress);
            }
            else {
                return new EndpointAddress(Scheme + targetNode + relativeAddress);
            }
        }

        public override void CustomizeChannelFactory<T>(ChannelFactory<T> channelFactory) {
            // Only operations that already carry a DataContractSerializerOperationBehavior are
            // changed. Setting int.MaxValue removes the item-count cap, so large object graphs are
            // not rejected during serialization.
            foreach (OperationDescription operation in channelFactory.Endpoint.Contract.Operations) {
                DataContractSerializerOperationBehavior dataContractBehavior =
                    operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dataContractBehavior != null) {
                    dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
                }
            }
        }
    }
}
