/*
 * Describes a streamed, unsecured TCP call to one target host through the tcpstream binding, and
 * can only be made through GetAction. It uses the base address format. Like the buffered actions,
 * it lifts the data contract serializer's item-count limit for each operation on the factory's
 * contract.
 */
using System.ServiceModel;
using System.ServiceModel.Description;

using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public class StreamAction : BaseClientAction {

        private StreamAction(string targetNode) {
            nodes.Add(NodeType.TargetNode, targetNode);
            ActionName = "StreamAction";
            Scheme = ActionScheme.TCP_SCHEME;
            ClientBinding = Bindings.TcpStreamBinding.Binding;
        }

        public static IClientAction GetAction(string targetNode) {
            return new StreamAction(targetNode);
        }

        /// <summary>
        /// Streaming raises only the message size limit; MaxItemsInObjectGraph is a separate
        /// serializer limit, so it is raised here for operations that take or return data
        /// contracts.
        /// </summary>
        public override void CustomizeChannelFactory<T>(ChannelFactory<T> channelFactory) {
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
