namespace QualeVex.Core.Service
{
    using System.Threading.Tasks;

    /// <summary>
    /// A service that finishes starting in the background; await Initialization before use.
    /// </summary>
    public interface IAsyncInitialization
    {
        Task Initialization { get; }
    }
}
