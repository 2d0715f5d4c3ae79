using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy {
    /// <summary>
    /// Owns one channel and opens it. T must be a channel type that can be cast to IChannel;
    /// otherwise every cast here throws InvalidCastException.
    /// </summary>
    public class ChannelWrapper<T> : IChannelWrapper<T>, IDisposable {
        #region Dispose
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

                  // Close fails on a faulted channel, so Abort releases it without a handshake.
                  // Exceptions other than communication and timeout errors are rethrown after the
                  // abort.
                  try {
                      // Dispose managed resources.
                      if (channel != null) {
                          ((IChannel)channel).Close();
                      }
                  }
                  catch (CommunicationException) {
                      ((IChannel)channel).Abort();
                  }
                  catch (TimeoutException) {
                      ((IChannel)channel).Abort();
                  }
                  catch (System.Exception) {
                      ((IChannel)channel).Abort();
                      throw;
                  }
                  finally {
                      // The channel is cleared even when closing fails, so a later Dispose never
                      // touches it again.
                      channel = default(T);
                  }
              }
          }
          disposed = true;
        }
        #endregion

        public ChannelWrapper(T channel) {
            this.channel = channel;
            // Channels from the cache arrive already open, and calling Open on them would throw,
            // so only channels in other states are opened.
            if (((IChannel)channel).State != CommunicationState.Opened && ((IChannel)channel).State != CommunicationState.Opening)
            {
                ((IChannel)channel).Open();
            }
        }

        public T Proxy {
            get {
                return channel;
            }

            // Takes effect only while no channel is held; otherwise the value is ignored.
            set {
                if (channel == null) {
                    channel = value;
                        ((IChannel)channel).Open();
                }
            }
        }

        private T channel;
    }
}
