using System;
using System.ServiceModel;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
    /// <summary>
    /// Interface representing the ClientProxy for the given service type "T"
    /// </summary>
    /// <typeparam name="T"> Type of client proxy </typeparam>
    public interface IClientProxy<T> : IDisposable
    {
        /// <summary>
        /// Read-only, so callers cannot swap the channel; the wrapper itself is IDisposable.
        /// </summary>
        T Proxy { get; }
    }

}
