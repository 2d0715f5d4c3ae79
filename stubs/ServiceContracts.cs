// Stand-in for the application server's service contracts, which can't be had here:
// each holds one operation, since WCF refuses a contract with none.
using System.ServiceModel;

namespace Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Local {
    [ServiceContract]
    public interface ILocalService {
        [OperationContract]
        string Echo(string text);
    }
}

namespace Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model {
    [ServiceContract]
    public interface IModelService {
        [OperationContract]
        string Echo(string text);
    }
}

namespace Autodesk.Revit.RS.DataStorage.Admin.Service {
    [ServiceContract]
    public interface IAdminService {
        [OperationContract]
        string Echo(string text);
    }
}
