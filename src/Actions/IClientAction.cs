using System.ServiceModel;

using Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public interface IClientAction {
        string ActionName { get; }
        string Scheme { get; }
        bool HasViaNode();
        string GetNode(BaseClientAction.NodeType nodeType);
        IClientBinding ClientBinding { get; }
        EndpointAddress GetEndpointAddress(string relativeAddress);
        void CustomizeChannelFactory<T>(ChannelFactory<T> channelFactory);
    }
}
