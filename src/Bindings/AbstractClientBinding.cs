/*
 * Pairs a binding name, which is used in endpoint addresses and cache keys, with a method that
 * builds the WCF binding.
 */
using System.ServiceModel.Channels;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Bindings {
    public abstract class AbstractClientBinding : IClientBinding {
        public string BindingName
        {
            get { return bindingName; }
            set { bindingName = value; }
        }

        public abstract Binding GetBinding();

        private string bindingName;
    }
}
