#region Namespaces
using System;
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings;
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions
{
	/// <summary>
	/// Interface which is to be implemented on the ClientAction.
	/// These actions are responsible for defining how the client communicates with the applicaion server(ContainerHost).
	/// </summary>
	public interface IClientAction
	{
		/// <summary>
		/// Gets the ActionName of the ClientAction
		/// </summary>
		string ActionName { get; }

		/// <summary>
		/// Gets the Scheme i.e., Protocol used in the Client/Server
		/// </summary>
		string Scheme { get; }

		/// <summary>
		/// Supplies the WCF Binding used to build channel factories. It also supplies the binding
		/// name, which is appended to addresses and used in channel cache keys, so actions with
		/// different bindings never share a cached channel.
		/// </summary>
		IClientBinding ClientBinding { get; }

		/// <summary>
		/// Gets the node in this Client Action based on node type.
		/// </summary>
		string GetNode(BaseClientAction.NodeType nodeType);

		/// <summary>
		/// Indicates whether this ClientAction has ViaNode
		/// </summary>
		bool HasViaNode();

		/// <summary>
		/// Composes the EndpointAddress using ClientAction and provided EndpointAddress to form the new EndpointAddress
		/// </summary>
		EndpointAddress GetEndpointAddress(string relativeAddress);

		/// <summary>
		/// Allow to customize the ChannelFactory instance.
		/// </summary>
		void CustomizeChannelFactory<T>(ChannelFactory<T> channelFactory);
	}

}
