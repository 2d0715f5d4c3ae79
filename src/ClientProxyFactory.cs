using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Utils;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Local;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy {
    /// <summary>
    /// One factory per service relative address. It caches WCF ChannelFactory objects keyed by
    /// endpoint URI plus via node.
    /// </summary>
    internal class ClientProxyFactory : IClientProxyFactory, IDisposable {
        public ClientProxyFactory(IProxyManager proxyManager, string relativeAddress) {
            LogUtils.LogMessage("Creating client proxy factory for " + relativeAddress);
            this.proxyManager = proxyManager;
            this.relativeAddress = relativeAddress;
        }


        public string RelativeAddress {
            get {
                return relativeAddress;
            }
        }

        public IClientProxy<T> GetProxy<T>(Actions.IClientAction clientAction) {
            IClientProxy<T> clientProxy = null;
            try {
                EndpointAddress endpointAddress = clientAction.GetEndpointAddress(relativeAddress);
                // Create a key into our channel factory cache based off of the uri and whether a via node has been specified.
                string channelFactoryKeyName = endpointAddress.Uri.OriginalString + (clientAction.HasViaNode() ? ":" + clientAction.GetNode(BaseClientAction.NodeType.ViaNode) : String.Empty);
                // Only one thread at a time can hold the upgradeable lock, so checking for the key
                // and adding it cannot race. The write lock is taken only when a factory must be
                // added.
                rwl.EnterUpgradeableReadLock();
                if (!channelFactoryCache.ContainsKey(channelFactoryKeyName)) {
                    rwl.EnterWriteLock();
                    // The factory is built from the first action that produces this key. Later
                    // actions with the same key reuse its binding and customization.
                    ChannelFactory<T> channelFactory = new ChannelFactory<T>(clientAction.ClientBinding.GetBinding(), endpointAddress);
                    clientAction.CustomizeChannelFactory<T>(channelFactory);
                    channelFactoryCache.Add(channelFactoryKeyName, channelFactory);
                }
                T channel;

                // With a via node, the message is addressed to the target but physically sent to
                // the router URI built by GetUri.
                if (clientAction.HasViaNode()) {
                    System.Uri via = GetUri(proxyManager.GetRelativeAddressFromFactory(typeof(ILocalService)), clientAction);
                    channel = ((ChannelFactory<T>)channelFactoryCache[channelFactoryKeyName]).CreateChannel(endpointAddress, via);
                } else {
                    channel = ((ChannelFactory<T>)channelFactoryCache[channelFactoryKeyName]).CreateChannel();
                }
                // ChannelWrapper opens the channel here, so connection failures are also reported
                // as ProxyGenerationException.
                clientProxy = new ClientProxy<T>(new ChannelWrapper<T>(channel));
            }
            catch (System.Exception e) {
                // The original exception is only logged; the thrown exception carries just the
                // action description.
                LogUtils.LogMessage(e);
                throw new ProxyGenerationException("A problem occurred generating a proxy for the client action, " + clientAction.ToString());
            }
            finally {
                // Locks are released in the reverse order they were taken. Each one is checked
                // first because an exception can occur before either lock is taken.
                if (rwl.IsWriteLockHeld) {
                    rwl.ExitWriteLock();
                }
                if (rwl.IsUpgradeableReadLockHeld) {
                    rwl.ExitUpgradeableReadLock();
                }
            }

            return clientProxy;
        }

        /// <summary>
        /// Builds the router URI, for example scheme + "router" +
        /// "/LocalService2013/LocalService.svc/" + "tcpstream". The path comes from the
        /// ILocalService factory.
        /// </summary>
        private System.Uri GetUri(string relativeViaAddress, IClientAction clientAction) {
            string viaNode = clientAction.GetNode(BaseClientAction.NodeType.ViaNode);
            if (SharedUtils.isPrimaryIPv6Address(viaNode)) {
                return new System.Uri(clientAction.Scheme + "[" + viaNode + "]" + relativeViaAddress + clientAction.ClientBinding.BindingName);
            }
            else {
                return new System.Uri(clientAction.Scheme + viaNode + relativeViaAddress + clientAction.ClientBinding.BindingName);
            }
        }

        private readonly IProxyManager proxyManager;
        // Cache of ChannelFactories, keyed by URI prefix with Name of via node if present.
        private Dictionary<string, IChannelFactory> channelFactoryCache = new Dictionary<string, IChannelFactory>();
        private readonly string relativeAddress;
        // Track whether Dispose has been called.
        private bool disposed;
        /// <summary>
        /// This lock is not recursive; GetProxy takes each mode only once.
        /// </summary>
        private ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();

        #region IDisposable Members

        // IDisposable implementation
        public void Dispose() {
            Dispose(true);

            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
          System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closing a ChannelFactory also closes the channels it created.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            // Check to see if Dispose has already been called.
            if (!disposed) {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing) {
                    // Dispose managed resources.
                    foreach (IChannelFactory channelFactory in channelFactoryCache.Values) {
                        channelFactory.Close();
                    }
                    if (rwl != null) {
                        rwl.Dispose();
                        rwl = null;
                    }
                }
            }
            disposed = true;
        }

        #endregion
    }
}
