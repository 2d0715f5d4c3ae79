/*
 * Provides one shared tcpfast descriptor whose GetBinding returns a new unsecured, buffered
 * NetTcpBinding on each call. It differs from tcpbuffer only in its send and receive timeouts, and
 * FastAction uses it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings {
    public class TcpFastBinding : AbstractClientBinding {
        // Singleton for convienence
        private static IClientBinding binding = new TcpFastBinding("tcpfast");

        private TcpFastBinding(String bindingName) {
            BindingName = bindingName;
        }

        public static IClientBinding Binding {
            get { return binding; }
        }

        public override Binding GetBinding() {
            NetTcpBinding tcpBinding = new NetTcpBinding();
            tcpBinding.Name = BindingName;

            // Non-security context
            tcpBinding.Security.Mode = SecurityMode.None;

            // Assume size <64k for now
            tcpBinding.TransferMode = TransferMode.Buffered;
            
            tcpBinding.OpenTimeout = new TimeSpan(0, 1, 0);
            tcpBinding.CloseTimeout = new TimeSpan(0, 1, 0);
            // TimeSpan(0, 0, 10) is ten seconds, so a call that takes longer, or a receive that
            // waits that long, fails with a TimeoutException; open and close still get one minute.
            tcpBinding.SendTimeout = new TimeSpan(0, 0, 10);
            tcpBinding.ReceiveTimeout = new TimeSpan(0, 0, 10);

            // The size limits are the same 6553600 bytes as tcpbuffer, with buffer size equal to
            // message size as buffered mode requires.
            tcpBinding.MaxBufferSize = 6553600;
            tcpBinding.MaxBufferPoolSize = 6553600;
            tcpBinding.MaxReceivedMessageSize = 6553600;
            
            tcpBinding.ReaderQuotas.MaxArrayLength = 16384;
            tcpBinding.ReaderQuotas.MaxBytesPerRead = 4096;
            tcpBinding.ReaderQuotas.MaxDepth = 32;
            tcpBinding.ReaderQuotas.MaxNameTableCharCount = 16384;
            tcpBinding.ReaderQuotas.MaxStringContentLength = 8192;
            return tcpBinding;
        }
    }
}
