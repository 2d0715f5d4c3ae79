#region Namespaces
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings
{
	/// <summary>
	/// Represents the Long running Tcp Buffer Binding used in Client/Server.
	/// This Binding handles a large OperationTimeout, SendTimeout and ReceiveTimeout. 
	/// </summary>
	/// <remarks>
	/// It also support large messages.
	/// </remarks>
	public class TcpLongRunningBufferBinding : AbstractClientBinding
	{
		// Create the Tcp Long running Buffer Binding as singleton
		private static IClientBinding binding = new TcpLongRunningBufferBinding("tcplongrunningbuffer");

		/// <summary>
		/// Gets the Tcp Long running Buffer Binding instance
		/// </summary>
		public static IClientBinding Binding
		{
			get { return binding; }
		}

		/// <summary>
		/// Constructor 
		/// </summary>
		private TcpLongRunningBufferBinding(string bindingName)
		{
			this.BindingName = bindingName;
		}

		/// <summary>
		/// Builds a fresh NetTcpBinding on every call; the singleton holds only the name.
		/// </summary>
		public override Binding GetBinding()
		{
			NetTcpBinding newNetTcpBinding = new NetTcpBinding();

			// Name of this new binding
			newNetTcpBinding.Name = BindingName;

			// No security
			newNetTcpBinding.Security.Mode = SecurityMode.None;
			// Buffer transfer mode
			newNetTcpBinding.TransferMode = TransferMode.Buffered;

			//Open/send/receive timeout property mentioned with high value because operations might run for long time.
			newNetTcpBinding.OpenTimeout = TimeSpan.FromSeconds(60);
			newNetTcpBinding.CloseTimeout = TimeSpan.FromSeconds(60);
			// Send gets 30 minutes for long operations, while open and close stay at one minute.
			newNetTcpBinding.SendTimeout = TimeSpan.FromMinutes(30);
			newNetTcpBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);

			// Allow large messages
			// Max size : 6.25 MB = 6 553 600 bytes
			//Max Message Size is defined as Maximum Buffer size which used for transferring the data.
			newNetTcpBinding.MaxBufferSize = 6553600;
			//Maximum Buffer pool size for the data that are waiting to read.
			newNetTcpBinding.MaxBufferPoolSize = 6553600L;
			//Maximum Size of data received. when the data exceeds this value then it will fail to send the entire package.
			newNetTcpBinding.MaxReceivedMessageSize = 6553600L;
			// Reader quotas apply on top of the 6553600-byte message limit: arrays up to 16384
			// elements, strings up to 8192 characters, nesting up to 32 levels.
			newNetTcpBinding.ReaderQuotas.MaxArrayLength = 16384;
			newNetTcpBinding.ReaderQuotas.MaxBytesPerRead = 4096;
			newNetTcpBinding.ReaderQuotas.MaxDepth = 32;
			newNetTcpBinding.ReaderQuotas.MaxNameTableCharCount = 16384;
			newNetTcpBinding.ReaderQuotas.MaxStringContentLength = 8192;

			// In Buffered mode WCF requires MaxBufferSize to equal MaxReceivedMessageSize, so both
			// stay at 6553600.
			return newNetTcpBinding;
		}
	}
}
