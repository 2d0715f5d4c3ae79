/*
 * Builds a client action that targets one node over net.tcp with the shared long-running buffered
 * TCP binding, and lifts the serializer's object-graph item limit on every contract operation of a
 * channel factory it is given.
 */
#region Namespaces
using System.ServiceModel;
using System.ServiceModel.Description;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings;
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions
{
	public class BasicLongRunningTcpAction : BaseClientAction
	{

        #region Public Methods

        public static IClientAction GetAction(string targetNode)
        {
            return new BasicLongRunningTcpAction(targetNode);
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Private, so instances come only through GetAction; each new instance stores its target
        /// node under the TargetNode key.
        /// </summary>
        private BasicLongRunningTcpAction(string targetNode)
		{
            nodes.Add(NodeType.TargetNode, targetNode);
            ActionName = "BasicLongRunningAction";
            Scheme = ActionScheme.TCP_SCHEME;
            ClientBinding = TcpLongRunningBufferBinding.Binding;
		}

        #endregion

		public override void CustomizeChannelFactory<T>(ChannelFactory<T> channelFactory)
		{
			foreach (OperationDescription operation in channelFactory.Endpoint.Contract.Operations)
			{
				DataContractSerializerOperationBehavior serializerBehavior =
					operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
				// Operations without a data contract serializer behavior are left unchanged.
				if (serializerBehavior != null)
				{
					serializerBehavior.MaxItemsInObjectGraph = int.MaxValue;
				}
			}
		}
	}

}
