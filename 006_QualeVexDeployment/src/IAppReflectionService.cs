/*
 * Read-only contract for the assembly, its metadata, caption and temp folder.
 */
namespace QualeVex.Deployment
{
    using System.Reflection;

    public interface IAppReflectionService
    {
        Assembly AppAssembly { get; }
        AppDetails AppDetails { get; }
        string Caption { get; }
        string TempPath { get; }
    }
}
