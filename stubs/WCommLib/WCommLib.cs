// Stand-in for the outside library WCommLib, which can't be had here. 013 imports its namespace
// (AboutDialog, ConfigKeys, LicenseRecord) but uses no type from it, so the namespace is all there is.
namespace WCommLib
{
}
