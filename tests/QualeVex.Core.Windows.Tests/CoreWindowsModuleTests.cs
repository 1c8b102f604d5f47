using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Microsoft.Win32;
using QualeVex.Core.License;
using QualeVex.Core.Service;
using QualeVex.Core.Telemetry;
using QualeVex.Core.Windows;
using QualeVex.Core.Windows.License.Qlm;
using QualeVex.Security.Cryptography;
using Xunit;

// The tests share the current user's registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QualeVex.Core.Windows.Tests
{
    public class CoreWindowsModuleTests
    {
        private const string PolicyKey = @"HKEY_CURRENT_USER\Software\QualeVex\Common\CallHomePolicy";

        private static IContainer Build(Action<ContainerBuilder> hostRegistrations = null)
        {
            var builder = new ContainerBuilder();
            hostRegistrations?.Invoke(builder);
            builder.RegisterModule<CoreWindowsModule>();
            return builder.Build();
        }

        /// <summary>
        /// Restores a registry value after the test: null deletes it.
        /// </summary>
        private static void WithRegistryValue(string keyName, string valueName, Action test)
        {
            var saved = RegistryHelper.GetStringValue(keyName, valueName, null);
            try
            {
                test();
            }
            finally
            {
                if (saved == null) RegistryHelper.TryDeleteRegistryValue(keyName, valueName);
                else Registry.SetValue(keyName, valueName, int.TryParse(saved, out var number) ? (object)number : saved);
            }
        }

        [Fact]
        public async Task ModuleRegistersTheServicesAndTheEncryptedProductDataStaysUnread()
        {
            using (var container = Build())
            {
                Assert.NotNull(container.Resolve<ICallHomePolicy>());
                Assert.NotNull(container.Resolve<IRegistryService>());
                Assert.NotNull(container.Resolve<IContactFactory>().ReadFromRegistry());
                Assert.Equal("Unknown", container.Resolve<IComputerSystemInfoFactory>().CreateComputerSystemInfo().Manufacturer);
                Assert.NotNull(container.Resolve<IUserIdService>());

                var qlmSettings = container.Resolve<IQlmSettings>();
                await qlmSettings.Initialization;
                Assert.Equal(string.Empty, qlmSettings.QlmWebServiceUrl);
                Assert.Equal(Environment.MachineName, qlmSettings.QlmComputerId);

                Assert.Throws<System.Security.Cryptography.CryptographicException>(
                    () => container.Resolve<ICryptoFactory>().CreateCipher(42).DecryptString("c2VjcmV0"));
                var refused = Assert.Throws<DependencyResolutionException>(() => container.Resolve<ILicenseService>());
                Assert.Contains("QlmProductSettings", refused.ToString());
            }
        }

        [Fact]
        public async Task LicenseServiceSettlesUnlicensedAndRefusesActivation()
        {
            using (var container = Build(builder => builder.RegisterInstance(new HostProductSettings()).As<IQlmProductSettings>()))
            {
                var licenseService = container.Resolve<ILicenseService>();
                await ((IAsyncInitialization)licenseService).Initialization;

                Assert.Equal(LicenseStatus.None, licenseService.LicenseStatus);
                Assert.Equal(LicenseEdition.Unknown, licenseService.LicenseEdition);
                Assert.Equal(LicenseModel.Unknown, licenseService.LicenseModel);
                Assert.True(licenseService.IsLicenseServerReachable);

                licenseService.ActivateLicenseOnline("ABCDE12345FGHIJ");
                Assert.Equal(LicenseStatus.None, licenseService.LicenseStatus);
                Assert.Contains("not valid", licenseService.Message);

                licenseService.ActivateLicenseOffline("ABCDE12345FGHIJ", "KLMNO67890");
                Assert.Equal(LicenseStatus.InvalidKey, licenseService.LicenseStatus);
                Assert.Equal(LicenseEdition.Unknown, licenseService.LicenseEdition);
                Assert.Equal(LicenseModel.Unknown, licenseService.LicenseModel);
                Assert.Equal(string.Empty, licenseService.ActivationKey);

                Assert.False(licenseService.ReleaseLicense(out var message));
                Assert.Equal("No licence is activated on this computer.", message);
                Assert.Throws<ArgumentException>(() => licenseService.ActivateLicenseOffline("", "KLMNO67890"));
            }
        }

        [Fact]
        public void CallHomePolicyReadsTheRegistryAndDefaultsToAllowed()
        {
            WithRegistryValue(PolicyKey, "ReadData", () => WithRegistryValue(PolicyKey, "SendTelemetry", () =>
            {
                RegistryHelper.TryDeleteRegistryValue(PolicyKey, "ReadData");
                RegistryHelper.TryDeleteRegistryValue(PolicyKey, "SendTelemetry");
                using (var container = Build())
                {
                    var policy = container.Resolve<ICallHomePolicy>();
                    Assert.True(policy.ReadData && policy.SendTelemetry);
                }

                Assert.True(RegistryHelper.TrySetBooleanValue(PolicyKey, "ReadData", false));
                Registry.SetValue(PolicyKey, "SendTelemetry", 0, RegistryValueKind.DWord);
                using (var container = Build())
                {
                    var policy = container.Resolve<ICallHomePolicy>();
                    Assert.False(policy.ReadData);
                    Assert.False(policy.SendTelemetry);
                    Assert.Equal(RegistryHelper.GetBooleanValue(PolicyKey, "InstallUpdates", true), policy.InstallUpdates);
                    Assert.False(container.Resolve<IRegistryService>().GetBooleanValue(PolicyKey, "ReadData"));
                }
            }));
        }

        [Fact]
        public void RegistryKeyNameAndValueRoundTrip()
        {
            var keyName = new RegistryKeyName(@"hkey_current_user\Software\QualeVex\Tests");
            Assert.Equal(RegistryHive.CurrentUser, keyName.Hive);
            Assert.Equal("HKEY_CURRENT_USER", keyName.BaseKeyName);
            Assert.Equal(@"Software\QualeVex\Tests", keyName.SubKeyName);
            Assert.Equal(new RegistryKeyName(RegistryHive.CurrentUser, @"Software\QualeVex\Tests").KeyName, keyName.KeyName.Replace("hkey_current_user", "HKEY_CURRENT_USER"));

            Registry.CurrentUser.CreateSubKey(keyName.SubKeyName).Dispose();
            try
            {
                keyName.GetRegistryValue("Count").Set(5);
                keyName.GetRegistryValue("Names").Set(new[] { "a", "b" });

                var values = keyName.GetRegistryValues().ToDictionary(value => value.ValueName);
                Assert.Equal(RegistryValueKind.DWord, values["Count"].ValueKind);
                Assert.Equal(5, values["Count"].Value);
                Assert.Equal(new[] { "a", "b" }, (string[])values["Names"].Value);
                Assert.Equal(RegistryValueKind.MultiString, values["Names"].ValueKind);

                values["Count"].Delete();
                Assert.Equal("x", keyName.GetRegistryValue("Count", "x").Value);
                Assert.Throws<ArgumentException>(() => keyName.GetRegistryValue("Points").Set(new[] { 1, 2 }));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyName.SubKeyName, false);
            }

            Assert.Empty(keyName.GetRegistryValues());
            Assert.Throws<InvalidOperationException>(() => keyName.GetRegistryValue("Count").Set(1));
        }

        [Fact]
        public void UserIdStaysTheSameAcrossInstances()
        {
            const string telemetryKey = @"HKEY_CURRENT_USER\Software\QualeVex\Common\Telemetry";
            WithRegistryValue(telemetryKey, "UserId", () =>
            {
                RegistryHelper.TryDeleteRegistryValue(telemetryKey, "UserId");
                string first;
                using (var container = Build())
                {
                    first = container.Resolve<IUserIdService>().GetUserId();
                }

                using (var container = Build())
                {
                    Assert.Equal(first, container.Resolve<IUserIdService>().GetUserId());
                }

                Assert.True(Guid.TryParse(first, out _));
            });
        }

        [Fact]
        public async Task StaTaskSchedulerRunsWorkOnStaThreads()
        {
            using (var scheduler = new StaTaskScheduler(2))
            {
                var apartment = await Task.Factory.StartNew(() => Thread.CurrentThread.GetApartmentState(),
                    CancellationToken.None, TaskCreationOptions.None, scheduler);
                Assert.Equal(ApartmentState.STA, apartment);
            }
        }

        [Fact]
        public void ComputerSystemInfoFallsBackWhenWmiAnswersNothing()
        {
            using (var container = Build())
            {
                var info = container.Resolve<IComputerSystemInfoFactory>().CreateComputerSystemInfo();
                var properties = new Dictionary<string, string>();
                info.SetCustomProperties(properties);

                Assert.Equal("Unknown", properties["DeviceDomain"]);
                Assert.Equal("Unknown", properties["DeviceOperatingSystem"]);
                Assert.Equal("0", properties["DeviceTotalPhysicalMemory"]);
                Assert.Null(info.Processor);
                Assert.False(properties.ContainsKey("DeviceProcessorName"));
            }
        }

        /// <summary>
        /// Product data a host registers in place of the encrypted settings; made up, the licence
        /// check refuses it like any other.
        /// </summary>
        private class HostProductSettings : IQlmProductSettings
        {
            public int QlmProductId => 1;
            public string QlmProductName => "Test product";
            public int QlmMajorVersion => 1;
            public int QlmMinorVersion => 0;
            public string QlmGuid => Guid.Empty.ToString();
            public string QlmPublicKey => string.Empty;
            public string QlmEncryptionKey => string.Empty;
            public string QlmDefaultTrialKey => string.Empty;
        }
    }
}
