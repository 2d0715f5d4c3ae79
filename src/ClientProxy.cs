using System.ServiceModel;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy {
    /// <summary>
    /// Handed to callers; disposing it disposes the wrapper and so closes the channel. This also
    /// applies to channels taken from ProxyProvider's cache, which are then replaced on the next
    /// request.
    /// </summary>
    public class ClientProxy<T> : IClientProxy<T>, System.IDisposable {
        #region IDisposable Members
            // Track whether Dispose has been called.
        private bool disposed;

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
                if (channelWrapper != null) {
                    channelWrapper.Dispose();
                    channelWrapper = null;
                }
            }
          }
          disposed = true;
        }
        #endregion

        public ClientProxy(IChannelWrapper<T> channelWrapper) {
            this.channelWrapper = channelWrapper;
        }

        /// <summary>
        /// Throws NullReferenceException after Dispose, because the wrapper has been cleared.
        /// </summary>
        public T Proxy {
            get {
                return channelWrapper.Proxy;
            }
        }

        private IChannelWrapper<T> channelWrapper;
    }
}
