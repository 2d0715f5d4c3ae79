/*
 * Provides one shared tcpstream descriptor, used by StreamAction, RouteAction and ForwardAction.
 * Each GetBinding call returns a new unsecured NetTcpBinding in streamed mode, with port sharing
 * enabled, long sends and a very large message size limit.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings {
    public class TcpStreamBinding : AbstractClientBinding {
        // Singleton for convienence
        private static IClientBinding binding = new TcpStreamBinding("tcpstream");

        private TcpStreamBinding(String bindingName) {
            BindingName = bindingName;
        }

        public static IClientBinding Binding {
            get {
                return binding;
            }
        }

        public override Binding GetBinding() {
            NetTcpBinding tcpBinding = new NetTcpBinding();
            tcpBinding.Name = BindingName;

            // Need to allow this port to be shared to handle peakly balancing streaming
            tcpBinding.PortSharingEnabled = true;

            // Non-security context
            tcpBinding.Security.Mode = SecurityMode.None;
            // Streamed mode passes message bodies through without holding them whole in memory, so
            // MaxBufferSize only bounds the buffered headers and may be far below
            // MaxReceivedMessageSize.
            tcpBinding.TransferMode = TransferMode.Streamed;
            tcpBinding.OpenTimeout = new TimeSpan(0, 1, 0);
            tcpBinding.CloseTimeout = new TimeSpan(0, 1, 0);
            // A send may run nine hours, while a receive waits at most one minute.
            tcpBinding.SendTimeout = new TimeSpan(9, 0, 0);
            tcpBinding.ReceiveTimeout = new TimeSpan(0, 1, 0);

            tcpBinding.MaxBufferSize = 655360;
            tcpBinding.MaxBufferPoolSize = 655360;
            // 6147483647 bytes is about 5.7 GiB; the property is a long, so a value above
            // int.MaxValue does not overflow.
            tcpBinding.MaxReceivedMessageSize = 6147483647;

            tcpBinding.ReaderQuotas.MaxArrayLength = 16384;
            tcpBinding.ReaderQuotas.MaxBytesPerRead = 4096;
            tcpBinding.ReaderQuotas.MaxDepth = 32;
            tcpBinding.ReaderQuotas.MaxNameTableCharCount = 16384;
            tcpBinding.ReaderQuotas.MaxStringContentLength = 8192;
            return tcpBinding;
        }
    }
}
