/*
 * Describes a buffered, unsecured TCP call to one target host through the tcpbuffer binding, and
 * can only be made through GetAction. It keeps the base address format (scheme, host, relative
 * path, binding name). It raises MaxItemsInObjectGraph on each data-contract operation before
 * ClientProxyFactory caches the factory.
 */
using System.ServiceModel;
using System.ServiceModel.Description;

using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public class BasicTcpAction : BaseClientAction {

        private BasicTcpAction(string targetNode) {
            nodes.Add(NodeType.TargetNode, targetNode);
            ActionName = "BasicAction";
            Scheme = ActionScheme.TCP_SCHEME;
            ClientBinding = Bindings.TcpBufferBinding.Binding;
        }

        public static IClientAction GetAction(string targetNode) {
            return new BasicTcpAction(targetNode);
        }

        /// <summary>
        /// ClientProxyFactory calls this before it caches the factory or creates any channel from
        /// it, so the raised limit applies to every channel made later.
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
