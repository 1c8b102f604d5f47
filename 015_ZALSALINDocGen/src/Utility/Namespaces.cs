// Namespaces that files import and that hold no types.
namespace ZALSALIN.DocGen.Helpers { }
namespace ZALSALIN.DocGen.Utility.Helpers { }
namespace ZALSALIN.DocGen.View { }
