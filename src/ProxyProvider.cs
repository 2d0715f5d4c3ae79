/*
 * Hands out WCF client proxies for a target host in several transport styles, through one lazily
 * created instance and a static ProxyManager. With caching on, each host, binding and contract
 * type maps to one shared channel, which is rebuilt on demand when it is no longer Opened. With
 * caching off, each call gets a fresh proxy from ProxyManager. A reader-writer lock guards the
 * channel cache, and a Faulted handler closes or aborts broken channels so that a later lookup
 * replaces them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy {
    public class ProxyProvider:IDisposable {
        // Track whether Dispose has been called.
        private bool disposed;
        /// <summary>
        /// Guards channelCache; lookups take the upgradeable read mode, so only one thread at a
        /// time decides whether to add or replace an entry.
        /// </summary>
        private ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();

        /// <summary>
        /// volatile stops the unlocked read in Instance from seeing a partly built object.
        /// </summary>
        private static volatile ProxyProvider proxyProvider;
        private static object lockObj = new object();
        /// <summary>
        /// Static, so every caller shares one ProxyManager and its channel factory caches; it is
        /// created when the type is first used.
        /// </summary>
        private static IProxyManager proxyManager = new ProxyManager();
        /// <summary>
        /// Keyed by GetChannelKey; an entry stays in the map after its channel faults and is
        /// replaced only on a later lookup.
        /// </summary>
        private Dictionary<string, IChannel> channelCache = new Dictionary<string, IChannel>();

        private ProxyProvider() {

        }

        public static ProxyProvider Instance {
            get {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating an instance.
                if (proxyProvider == null) {
                    lock (lockObj) {
                        if (proxyProvider == null) {
                            proxyProvider = new ProxyProvider();
                        }
                    }
                }
                return proxyProvider;
            }
        }

        public IClientProxy<T> GetStreamedProxy<T>(string targetNode) {
            return GetStreamedProxy<T>(targetNode, true);
        }
        public IClientProxy<T> GetStreamedProxy<T>(string targetNode, bool useCache) {
            if (useCache)
            {
                // The returned ClientProxy wraps the shared cached channel, and ChannelWrapper
                // leaves an already open channel as it is. Disposing the proxy closes that channel
                // for every holder; the next lookup then finds it is not Opened and builds a new
                // one.
                return new ClientProxy<T>(new ChannelWrapper<T>(GetChannelFromCache<T>(targetNode, StreamAction.GetAction(targetNode))));
            }
            else
            {
                // Bypasses the channel cache: each call gets its own channel from ProxyManager's
                // cached factory, and the caller owns and closes it.
                return proxyManager.GetProxy<T>(StreamAction.GetAction(targetNode));
            }

        }

        public IClientProxy<T> GetBufferedProxy<T>(string targetNode) {
            return GetBufferedProxy<T>(targetNode, true);
        }
        public IClientProxy<T> GetBufferedProxy<T>(string targetNode, bool useCache) {
            if (useCache)
            {
                return new ClientProxy<T>(new ChannelWrapper<T>(GetChannelFromCache<T>(targetNode, BasicTcpAction.GetAction(targetNode))));
            }
            else
            {
                return proxyManager.GetProxy<T>(BasicTcpAction.GetAction(targetNode));
            }
        }

        public IClientProxy<T> GetLongRunningBufferedProxy<T>(string targetNode) {
            return GetLongRunningBufferedProxy<T>(targetNode, true);
        }
        public IClientProxy<T> GetLongRunningBufferedProxy<T>(string targetNode, bool useCache) {
            if (useCache)
            {
                return new ClientProxy<T>(new ChannelWrapper<T>(GetChannelFromCache<T>(targetNode, BasicLongRunningTcpAction.GetAction(targetNode))));
            }
            else
            {
                return proxyManager.GetProxy<T>(BasicLongRunningTcpAction.GetAction(targetNode));
            }
        }

        public IClientProxy<T> GetRoutedProxy<T>(string routerNode, string targetNode) {
            return GetRoutedProxy<T>(routerNode, targetNode, true);
        }
        public IClientProxy<T> GetRoutedProxy<T>(string routerNode, string targetNode, bool useCache) {
            if (useCache)
            {
                // The cache key joins both hosts with no separator; for example, router "r1" and
                // target "t1" give "r1t1:tcpstream:" plus the contract's type name.
                return new ClientProxy<T>(new ChannelWrapper<T>(GetChannelFromCache<T>(routerNode + targetNode, RouteAction.GetAction(routerNode, targetNode))));
            }
            else
            {
                return proxyManager.GetProxy<T>(RouteAction.GetAction(routerNode, targetNode));
            }
        }

        public IClientProxy<T> GetFastProxy<T>(string targetNode) {
            return GetFastProxy<T>(targetNode, true);
        }
        public IClientProxy<T> GetFastProxy<T>(string targetNode, bool useCache) {
            if (useCache)
            {
                return new ClientProxy<T>(new ChannelWrapper<T>(GetChannelFromCache<T>(targetNode, FastAction.GetAction(targetNode))));
            }
            else
            {
                return proxyManager.GetProxy<T>(FastAction.GetAction(targetNode));
            }
        }

        /// <summary>
        /// First drops an entry whose channel is not Opened, then builds and registers a new
        /// channel if no entry is left, and returns the channel stored under the key.
        /// </summary>
        private T GetChannelFromCache<T>(string keyNode, IClientAction clientAction)
        {
		    string channelKey = GetChannelKey<T>(keyNode, clientAction);
		    try
		    {
			    rwl.EnterUpgradeableReadLock();
			    // A stale entry is removed under the write lock, which the upgradeable read lock
			    // lets this thread take without releasing its read first.
			    if (channelCache.ContainsKey(channelKey) && !IsChannelOpen(channelCache[channelKey]))
			    {
    				rwl.EnterWriteLock();
                    channelCache.Remove(channelKey);
			    }

                if (!channelCache.ContainsKey(channelKey))
			    {
			        // Skips re-entry when the removal branch already holds the write lock; under
			        // the default no-recursion policy, a second EnterWriteLock would throw
			        // LockRecursionException.
			        if (!rwl.IsWriteLockHeld)
			        {
			            rwl.EnterWriteLock();
			        }
                    // Only the opened channel is kept; the ClientProxy and ChannelWrapper returned
                    // by ProxyManager are not disposed, so the channel stays open in the cache.
                    IChannel channel = (IChannel)proxyManager.GetProxy<T>(clientAction).Proxy ;
				    // Attached once for each new channel; the handler closes or aborts the channel
				    // but does not remove it from the cache.
				    channel.Faulted += new EventHandler(HandleFaultedChannel);
				    channelCache.Add(channelKey, channel);
			    }
			    return (T)channelCache[channelKey];
		    } finally
		    {
			    // The write lock must be released before the upgradeable read lock it was taken
			    // from, and each check covers paths on which that lock was never taken.
			    if (rwl.IsWriteLockHeld)
			    {
				    rwl.ExitWriteLock();
			    }
			    if (rwl.IsUpgradeableReadLockHeld)
			    {
				   rwl.ExitUpgradeableReadLock();
			    }
		    }
	    }

        /// <summary>
        /// Closing a faulted channel throws a CommunicationException, which leads to Abort; any
        /// other exception also aborts the channel and is then rethrown.
        /// </summary>
        protected void HandleFaultedChannel(object sender, EventArgs e)
        {
            IChannel channel = (IChannel) sender;
            try
            {
                if(channel != null)
                {
                    channel.Close();
                }
            }
            catch (CommunicationException)
            {
                channel.Abort();
            }
            catch (TimeoutException)
            {
                channel.Abort();
            }
            catch (Exception)
            {
                channel.Abort();
                throw;
            }
            finally
            {
                channel = null;
            }
        }

	    private string GetChannelKey<T>(string keyNode, IClientAction clientAction)
        {
	        // For example, key node "host" with StreamAction and contract IModelService gives
	        // "host:tcpstream:IModelService".
	        return keyNode + ":" + clientAction.ClientBinding.BindingName + ":" + typeof(T).Name;
        }
        private bool IsChannelOpen(IChannel channel)
        {
        	bool isOpen = false;
        	// A null channel, or any state other than Opened (including Created and Opening),
        	// counts as not open, so the caller replaces it.
        	if(channel != null && channel.State == CommunicationState.Opened) {
        		isOpen = true;
            }
        	return isOpen;
        }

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

        protected virtual void Dispose(bool disposing) {
            // Check to see if Dispose has already been called.
            if (!disposed) {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing) {
                    // Dispose managed resources.
                    if (rwl != null) {
                        // Only the lock is released here; the cached channels and the static
                        // ProxyManager are left as they are.
                        rwl.Dispose();
                        rwl = null;
                    }
                }
            }
            // Set on every call, so a second Dispose call skips the cleanup.
            disposed = true;
        }

	    #endregion
    }
}
