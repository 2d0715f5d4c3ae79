using System;
using System.ServiceModel;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
	// Interface that represents a Channel wrapper
	public interface IChannelWrapper<T> : IDisposable
	{
		/// <summary>
		/// Settable, unlike IClientProxy.Proxy, so the wrapped channel can be replaced.
		/// </summary>
		T Proxy { get; set; }
	}

}
