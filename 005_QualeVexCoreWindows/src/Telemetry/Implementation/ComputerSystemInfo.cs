/*
 * Collects machine details through WMI queries and the framework helper into a ComputerSystemInfo,
 * then copies them into a string dictionary for telemetry. Create gathers processor, operating
 * system and framework data first, then builds the object from the first Win32_ComputerSystem row.
 * Any exception yields an instance with Unknown strings, zero memory and no processor.
 */
namespace QualeVex.Core.Windows.Telemetry.Implementation
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Globalization;
    using global::System.Linq;
    using global::QualeVex.Core.Telemetry;

    internal class ComputerSystemInfo : IComputerSystemInfo
    {
        /// <summary>
        /// 1,073,741,824 bytes, used to convert the WMI byte count to gigabytes.
        /// </summary>
        private static readonly double OneGb = Math.Pow(1024, 3);
        public string Domain { get; private set; } = "Unknown";
        public string DomainRole { get; private set; } = "Unknown";
        public string Manufacturer { get; private set; } = "Unknown";
        public string Model { get; private set; } = "Unknown";
        public string OperatingSystem { get; private set; } = "Unknown";
        public string DotNetFramework { get; private set; } = "Unknown";
        private ComputerSystemInfo()
        {
        }

        public double TotalPhysicalMemory { get; private set; }

        public IProcessorInfo Processor { get; private set; }

        public void SetCustomProperties(IDictionary<string, string> properties, string prefix = "Device")
        {
            if (properties == null)
            {
                return;
            }

            properties[prefix + "Domain"] = Domain;
            properties[prefix + "DomainRole"] = DomainRole;
            properties[prefix + "Manufacturer"] = Manufacturer;
            properties[prefix + "Model"] = Model;
            // Invariant culture keeps the decimal point as '.', e.g. 15.9, whatever the machine's
            // locale.
            properties[prefix + "TotalPhysicalMemory"] = TotalPhysicalMemory.ToString(CultureInfo.InvariantCulture);
            // Processor keys nest under the prefix plus Processor, e.g. DeviceProcessorName, and
            // are skipped when Create fell back with no processor.
            Processor?.SetCustomProperties(properties, prefix + "Processor");
            properties[prefix + "OperatingSystem"] = OperatingSystem;
            properties[prefix + "DotNetFramework"] = DotNetFramework;
        }

        public static IComputerSystemInfo Create()
        {
            try
            {
                var processor = ProcessorInfo.Create();
                var operatingSystem = GetOperatingSystem();
                var dotNetFrameworkVersion = GetDotNetFrameworkVersion();
                // Only the first row is used, and First throws when there are none; memory is
                // bytes over OneGb rounded to one decimal, e.g. 8,500,000,000 bytes gives 7.9.
                return new global::System.Management.ManagementObjectSearcher("SELECT Domain, DomainRole, Manufacturer, Model, TotalPhysicalMemory FROM Win32_ComputerSystem")
                    .Get()
                    .OfType<global::System.Management.ManagementObject>()
                    .Select(mo => new ComputerSystemInfo
                    {
                        Domain = (string)mo.GetPropertyValue("Domain") ?? "Unknown",
                        DomainRole = GetDomainRoleName(mo),
                        Manufacturer = (string)mo.GetPropertyValue("Manufacturer") ?? "Unknown",
                        Model = (string)mo.GetPropertyValue("Model") ?? "Unknown",
                        TotalPhysicalMemory = Math.Round((ulong)mo.GetPropertyValue("TotalPhysicalMemory") / OneGb, 1),
                        OperatingSystem = operatingSystem,
                        DotNetFramework = dotNetFrameworkVersion,
                        Processor = processor
                    })
                    .First();
            }
            catch (Exception)
            {
                // The processor, OS and framework values gathered before the query are dropped
                // here, so a failure of this query loses them too.
                return new ComputerSystemInfo();
            }
        }

        private static string GetDomainRoleName(global::System.Management.ManagementObject mo)
        {
            var roleIndex = mo.GetPropertyValue("DomainRole");
            // Enum.GetName returns the DomainRole member name matching the raw WMI value, or null
            // when no member has that value.
            return Enum.GetName(typeof(DomainRole), roleIndex);
        }

        private static string GetDotNetFrameworkVersion()
        {
            // No guard here; an exception from the helper propagates into Create's catch.
            return global::QualeVex.Core.Windows.DotNetFrameworkHelper.GetFrameworkVersion().ToString();
        }

        private static string GetOperatingSystem()
        {
            try
            {
                // Uses the first row's Caption, falls back to Environment.OSVersion text when the
                // query yields no rows, and returns Unknown (Error), distinct from the Unknown
                // default, on any exception.
                return new global::System.Management.ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem")
                    .Get()
                    .OfType<global::System.Management.ManagementObject>()
                    .Select(mo => mo.GetPropertyValue("Caption").ToString())
                    .DefaultIfEmpty(global::System.Environment.OSVersion.ToString())
                    .FirstOrDefault();
            }
            catch (Exception)
            {
                return "Unknown (Error)";
            }
        }
    }
}
