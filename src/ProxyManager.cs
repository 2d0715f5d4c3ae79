using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Utils;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Local;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy {
    /// <summary>
    /// Maps a service contract type to its ClientProxyFactory. Only the three types registered in
    /// the constructor can get proxies.
    /// </summary>
    public class ProxyManager : IProxyManager, System.IDisposable {
        public ProxyManager() {
            try {
                LogUtils.LogMessage("Initializing Proxy Manager");
                rwl.EnterWriteLock();
                proxyFactoryCache = new Dictionary<System.Type, IClientProxyFactory>();
                // Relative addresses start and end with '/' because actions join them as scheme +
                // host + relative address + binding name, for example
                // "srv/ModelService2013/ModelService.svc/tcpstream".
                proxyFactoryCache.Add(typeof(ILocalService), new ClientProxyFactory(this, "/LocalService2013/LocalService.svc/"));
                proxyFactoryCache.Add(typeof(IModelService), new ClientProxyFactory(this, "/ModelService2013/ModelService.svc/"));
                proxyFactoryCache.Add(typeof(DataStorage.Admin.Service.IAdminService), new ClientProxyFactory(this, "/RevitServerAdminService2013/AdminService.svc/"));
            }
            finally {
                if (rwl.IsWriteLockHeld) {
                    rwl.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// ClientProxyFactory calls this with ILocalService to get the path used for a routed
        /// channel's via URI.
        /// </summary>
        public string GetRelativeAddressFromFactory(System.Type t) {
            IClientProxyFactory factory = GetClientProxyFactory(t);
            return factory.RelativeAddress;
        }
        public IClientProxy<T> GetProxy<T>(IClientAction clientAction) {
            IClientProxyFactory factory = GetClientProxyFactory(typeof(T));
            return factory.GetProxy<T>(clientAction);
        }
        /// <summary>
        /// Throws ProxyGenerationException for any unregistered type. The read lock is released in
        /// finally before the exception propagates.
        /// </summary>
        public IClientProxyFactory GetClientProxyFactory(System.Type t) {
            IClientProxyFactory localFactory;
            try {
                rwl.EnterReadLock();
                if (!proxyFactoryCache.TryGetValue(t, out localFactory)) {
                    throw new ProxyGenerationException("Could not locate a client proxy factory of type " + t.FullName);
                }
            }
            finally {
                if (rwl.IsReadLockHeld) {
                    rwl.ExitReadLock();
                }
            }
            return localFactory;
        }

        private Dictionary<System.Type, IClientProxyFactory> proxyFactoryCache;

        // Track whether Dispose has been called.
        private bool disposed;
        private ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();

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
        /// Only the lock is released here. The cached factories and their channel factories are not
        /// closed.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
          // Check to see if Dispose has already been called.
          if (!disposed) {
            // If disposing equals true, dispose all managed 
            // and unmanaged resources.
            if (disposing) {
              // Dispose managed resources.
              if (rwl != null) {
                  rwl.Dispose();
                  rwl = null;
              }
            }
          }
          disposed = true;
        }
    }
}
