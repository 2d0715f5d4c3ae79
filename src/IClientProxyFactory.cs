#region Namespaces
using System;
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
	/// <summary>
	/// Interface representing the client proxy factory which it is to define ClientActions, ClientProxyFactories etc`
	/// </summary>
	public interface IClientProxyFactory
	{
		/// <summary>
		/// Relative endpoint address for this factory; each GetProxy call yields a new proxy built
		/// for the given action.
		/// </summary>
		string RelativeAddress { get; }
		/// <summary>
		/// Gets the new client proxy of type T
		/// </summary>
		/// <typeparam name="T"> Type of client proxy </typeparam>
		IClientProxy<T> GetProxy<T>(IClientAction clientAction);
	}

}
