/*
 * Builds one processor summary from the Win32_Processor rows whose ProcessorType is 3, summing
 * counts when there are several, and writes it into a telemetry dictionary. Any exception,
 * including no matching rows, yields Unknown with zero counts.
 */
namespace QualeVex.Core.Windows.Telemetry.Implementation
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::QualeVex.Core.Telemetry;

    internal class ProcessorInfo : IProcessorInfo
    {
        public string Name { get; private set; } = "Unknown";
        private ProcessorInfo()
        {
        }

        public uint NumberOfCores { get; private set; }

        public uint NumberOfLogicalProcessors { get; private set; }

        public uint NumberOfProcessors { get; private set; }

        /// <summary>
        /// The default prefix matches what ComputerSystemInfo passes with its own default, so keys
        /// read DeviceProcessorName and so on.
        /// </summary>
        public void SetCustomProperties(IDictionary<string, string> properties, string prefix = "DeviceProcessor")
        {
            if (properties == null)
            {
                return;
            }

            properties[prefix + "Name"] = Name;
            properties[prefix + "NumberOfCores"] = NumberOfCores.ToString();
            properties[prefix + "NumberOfLogicalProcessors"] = NumberOfLogicalProcessors.ToString();
            properties[prefix + "NumberOfProcessors"] = NumberOfProcessors.ToString();
        }

        public static IProcessorInfo Create()
        {
            try
            {
                // Unboxing casts throw on null or differently typed WMI values, which the catch
                // turns into the default instance.
                var processorInfoList = new global::System.Management.ManagementObjectSearcher(
                        "SELECT Name, NumberOfCores, NumberOfLogicalProcessors, ProcessorType FROM Win32_Processor")
                    .Get()
                    .OfType<global::System.Management.ManagementObject>()
                    .Where(mo => (ushort)mo.GetPropertyValue("ProcessorType") == 3)
                    .Select(mo => (IProcessorInfo)new ProcessorInfo
                    {
                        // Strips trademark markers, e.g. Brand(R) Model(TM) X becomes Brand Model
                        // X; each row counts as one processor.
                        Name = ((string) mo.GetPropertyValue("Name") ?? "Unknown").Replace("(R)", "").Replace("(TM)", ""),
                        NumberOfCores = (uint)mo.GetPropertyValue("NumberOfCores"),
                        NumberOfLogicalProcessors = (uint)mo.GetPropertyValue("NumberOfLogicalProcessors"),
                        NumberOfProcessors = 1
                    })
                    .ToList();

                // A single row is returned as is; otherwise the name comes from the first row and
                // counts are summed as long, then cast to uint. For example, two rows of 8 cores
                // and 16 logical processors give 16, 32 and 2.
                if (processorInfoList.Count == 1)
                {
                    return processorInfoList.First();
                }

                return new ProcessorInfo
                {
                    Name = processorInfoList.Select(pi => pi.Name).First(),
                    NumberOfCores = (uint)processorInfoList.Sum(pi => (long)pi.NumberOfCores),
                    NumberOfLogicalProcessors = (uint)processorInfoList.Sum(pi => (long)pi.NumberOfLogicalProcessors),
                    NumberOfProcessors = (uint)processorInfoList.Sum(pi => (long)pi.NumberOfProcessors),
                };
            }
            catch (Exception)
            {
                return new ProcessorInfo();
            }
        }
    }
}
