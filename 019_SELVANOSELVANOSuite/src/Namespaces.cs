// Namespaces that files of this library import but that hold none of its types.
namespace SELVANO.Common { }
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Data { }
namespace SELVANO.SELVANOSuite.Utilities { }
namespace SELVANO.WebPortal.Core.src.WebPortalExpressionFunctions { }
namespace SELVANO.SELVANOSuite.ScriptLanguage.Execution { }
