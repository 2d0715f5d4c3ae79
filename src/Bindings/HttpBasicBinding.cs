/*
 * Provides one shared httpbasic descriptor whose GetBinding builds a new unsecured, buffered
 * BasicHttpBinding on each call, so a caller can change the returned object without affecting
 * others.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings {
    public class HttpBasicBinding : AbstractClientBinding {
        // Singleton for convienence
        private static IClientBinding binding = new HttpBasicBinding("httpbasic");


        private HttpBasicBinding(String bindingName) {
            BindingName = bindingName;
        }

        public static IClientBinding Binding {
            get { return binding; }
        }

        public override Binding GetBinding() {
            BasicHttpBinding httpBinding = new BasicHttpBinding();
            httpBinding.Name = BindingName;

            httpBinding.Security.Mode = BasicHttpSecurityMode.None;

            httpBinding.TransferMode = TransferMode.Buffered;

            // Open and close wait one minute, a send may run nine hours, and a receive gives up
            // after ten minutes.
            httpBinding.OpenTimeout = new TimeSpan(0, 1, 0);
            httpBinding.CloseTimeout = new TimeSpan(0, 1, 0);
            httpBinding.SendTimeout = new TimeSpan(9, 0, 0);
            httpBinding.ReceiveTimeout = new TimeSpan(0, 10, 0);

            // Buffered mode requires MaxBufferSize to equal MaxReceivedMessageSize, here 6553600
            // bytes (6.25 MiB); the buffer pool may hold up to 52428800 bytes.
            httpBinding.MaxBufferSize = 6553600;
            httpBinding.MaxBufferPoolSize = 52428800;
            httpBinding.MaxReceivedMessageSize = 6553600;

            // These reader quotas match the XmlDictionaryReaderQuotas defaults.
            httpBinding.ReaderQuotas.MaxArrayLength = 16384;
            httpBinding.ReaderQuotas.MaxBytesPerRead = 4096;
            httpBinding.ReaderQuotas.MaxDepth = 32;
            httpBinding.ReaderQuotas.MaxNameTableCharCount = 16384;
            httpBinding.ReaderQuotas.MaxStringContentLength = 8192;
            return httpBinding;
        }
    }
}
