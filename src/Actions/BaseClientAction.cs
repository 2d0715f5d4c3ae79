/*
 * Holds what every client action shares: a map from node role to host name, a URI scheme and a
 * binding descriptor, all set by subclass constructors. GetEndpointAddress joins scheme, target
 * host, a service-relative path and the binding name into a WCF address. CustomizeChannelFactory
 * is a hook that subclasses override to adjust a factory before channels are created from it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Utils;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions {
    public class BaseClientAction : IClientAction {
        public string ActionName
        {
            get { return actionName;}
            protected set { actionName = value; }
        }

        public string Scheme
        {
            get { return scheme; }
            protected set { scheme = value; }
        }

        public Bindings.IClientBinding ClientBinding
        {
            get { return clientBinding; }
            protected set { clientBinding = value; }
        }

        public string GetNode(NodeType nodeType) {
            // Uses the dictionary indexer, so asking for a role that the constructor did not add
            // throws KeyNotFoundException; call HasViaNode before reading ViaNode.
            return nodes[nodeType];
        }

        public bool HasViaNode() {
            return nodes.ContainsKey(NodeType.ViaNode);
        }

        public virtual EndpointAddress GetEndpointAddress(string relativeAddress) {
            string targetNode = GetNode(NodeType.TargetNode);
            // IPv6 literals need square brackets in a URI, so the host is wrapped when the check
            // reports true. For example, node "host", relative
            // "/ModelService2013/ModelService.svc/" and binding "tcpstream" give Scheme +
            // "host/ModelService2013/ModelService.svc/tcpstream". ClientBinding must be set first.
            if (SharedUtils.isPrimaryIPv6Address(targetNode)) {
                return new EndpointAddress(Scheme + "[" + targetNode + "]" + relativeAddress + ClientBinding.BindingName);
            }
            else {
                return new EndpointAddress(Scheme + targetNode + relativeAddress + ClientBinding.BindingName);
            }
        }

        /// <summary>
        /// Empty by default, so an action that does not override it uses the factory exactly as its
        /// binding built it.
        /// </summary>
        public virtual void CustomizeChannelFactory<T>(ChannelFactory<T> channelFactory) {

        }

        public override String ToString() {
            return "Client Action = " + ActionName 
                + ", Target Node = " + GetNode(NodeType.TargetNode)
                + (HasViaNode() ? ", Via Node = " + GetNode(NodeType.ViaNode) : String.Empty)
                + ", Binding Name = " + ClientBinding.BindingName;
        }

        private string actionName = String.Empty;
        private string scheme = String.Empty;
        private Bindings.IClientBinding clientBinding;
        /// <summary>
        /// Each subclass constructor fills this map, and ClientProxyFactory and ProxyProvider read
        /// it to build addresses and cache keys.
        /// </summary>
        protected Dictionary<NodeType, string> nodes = new Dictionary<NodeType, string>();


        public enum NodeType {
            TargetNode,
            ViaNode
        }
    }
}
