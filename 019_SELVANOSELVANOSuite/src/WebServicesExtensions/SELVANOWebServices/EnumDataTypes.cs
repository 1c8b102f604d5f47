using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices {
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="AccessLevel", Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public enum AccessLevel {
        
        [EnumMember()]
        ModelAdministrator = -3,
        
        [EnumMember()]
        ModelUser = -2,
        
        [EnumMember()]
        None = -1,
        
        [EnumMember()]
        View = 0,
        
        [EnumMember()]
        Update = 1,
        
        [EnumMember()]
        Full = 2,
    }
    
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Constant.FeatureLicense", Namespace="http://schemas.datacontract.org/2004/07/Selvano.WebServices.BaseInterface")]
    public enum ConstantFeatureLicense {
        
        [EnumMember()]
        AfMO = 9,
        
        [EnumMember()]
        PPT_Export = 11,
        
        [EnumMember()]
        Workflow = 15,
    }
}
