namespace QualeVex.Core.Telemetry
{
    using System.Collections.Generic;

    /// <summary>
    /// Device details sent with telemetry; values that can't be read are "Unknown".
    /// </summary>
    public interface IComputerSystemInfo
    {
        string Domain { get; }

        string DomainRole { get; }

        string Manufacturer { get; }

        string Model { get; }

        string OperatingSystem { get; }

        string DotNetFramework { get; }

        double TotalPhysicalMemory { get; }

        IProcessorInfo Processor { get; }

        void SetCustomProperties(IDictionary<string, string> properties, string prefix = "Device");
    }

    public interface IProcessorInfo
    {
        string Name { get; }

        uint NumberOfCores { get; }

        uint NumberOfLogicalProcessors { get; }

        uint NumberOfProcessors { get; }

        void SetCustomProperties(IDictionary<string, string> properties, string prefix = "DeviceProcessor");
    }

    public interface IComputerSystemInfoFactory
    {
        IComputerSystemInfo CreateComputerSystemInfo();
    }
}
