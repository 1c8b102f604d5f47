using System.Runtime.Serialization;

namespace SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices {
    // Data contracts of the SELVANO Web Services that IService and the code around it use; members are those the
    // callers read and set.

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    [KnownType(typeof(ResultSet))]
    [KnownType(typeof(ResultObject))]
    [KnownType(typeof(ValueElement))]
    [KnownType(typeof(Element))]
    public class GenericElement {
        [DataMember] public string Id;
        [DataMember] public string Name;
        [DataMember] public string Value;
        [DataMember] public ValueElement[] Attributes;
        [DataMember] public GenericElement[] ChildElements;
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class ResultSet : GenericElement {
        [DataMember] public int TotalResultsReturned;
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class ResultObject : GenericElement {
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class ValueElement : GenericElement {
        [DataMember] public string ValueType;
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class Element : GenericElement {
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class BinaryData {
        [DataMember] public byte[] Content;
        [DataMember] public string MimeType;
        [DataMember] public string FileName;
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class SelvanoException {
        [DataMember] public string Message;
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class SessionAuthenticationResult {
    }

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public class SessionStatusResult {
    }
}
