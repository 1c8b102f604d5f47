// Namespaces that files of this library import but that hold none of its types.
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Core { }
namespace SELVANO.SELVANOSuite.WebServicesExtensions.ExpressionEngineFunctions { }
