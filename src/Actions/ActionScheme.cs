#region Namespaces
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions
{
	/// <summary>
	/// Represents commonly used action schemes in Client/Server Framework
	/// </summary>
	public static class ActionScheme
	{
		/// <summary>
		/// Each scheme includes the trailing "://", so a host follows directly.
		/// </summary>
		internal const string TCP_SCHEME = "net.tcp://";
		internal const string HTTP_SCHEME = "http://";
		internal const string HTTPS_SCHEME = "https://";
	}


}
