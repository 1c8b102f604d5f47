namespace QualeVex.Core.Windows.Telemetry.Implementation
{
    using global::QualeVex.Core.Telemetry;

    /// <summary>
    /// Creates instances of the <see cref="ComputerSystemInfo"/> class by calling the <see cref="ComputerSystemInfo.Create"/> method.
    /// </summary>
    internal class ComputerSystemInfoFactory : IComputerSystemInfoFactory
    {
        /// <summary>
        /// Each call runs fresh WMI queries; nothing is cached.
        /// </summary>
        public IComputerSystemInfo CreateComputerSystemInfo()
        {
            return ComputerSystemInfo.Create();
        }
    }
}
