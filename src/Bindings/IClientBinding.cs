#region Namespaces
using System.ServiceModel.Channels;
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings
{
	/// <summary>
	/// Interface which is to be implemented on the ClientBinding
	/// </summary>
	public interface IClientBinding
	{
		/// <summary>
		/// Gets or sets the name of the ClientBinding
		/// </summary>
		string BindingName { get; set; }

		/// <summary>
		/// Return the Binding type for given ClientBinding
		/// </summary>
		Binding GetBinding();
	}
}
