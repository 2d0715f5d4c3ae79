#region Namespaces
using System;
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
	/// <summary>
	/// Maps a service contract type to its IClientProxyFactory; the relative address comes from
	/// that factory, and GetProxy takes the contract as T.
	/// </summary>
	public interface IProxyManager
	{
		/// <summary>
		/// Gets the Endpoint Address
		/// </summary>
		/// <param name="t"> Type for which you want the Endpoint Address. </param>
		string GetRelativeAddressFromFactory(Type t);

		/// <summary>
		/// Gets Client proxy
		/// </summary>
		/// <typeparam name="T"> Service contract interface for which we can get proxy. </typeparam>
		/// <returns> It returns Client proxy of type "T" </returns>
		IClientProxy<T> GetProxy<T>(IClientAction clientAction);

		/// <summary>
		/// It returns Client proxy factory.
		/// </summary>
		/// <param name="t"> Type of service contract. </param>
		IClientProxyFactory GetClientProxyFactory(Type t);
	}
}
