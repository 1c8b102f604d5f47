/*
 * Registers the Windows-side implementations of the licensing, telemetry, user-id, registry and
 * contact services with Autofac, after pulling in the cryptography module. Each registration is
 * guarded with IfNotRegistered, so a host that registered one of these services before this module
 * loads keeps its own implementation.
 */
using Autofac;
using QualeVex.Core.License;
using QualeVex.Core.Service;
using QualeVex.Core.Telemetry;
using QualeVex.Core.Windows.License.Qlm;
using QualeVex.Core.Windows.Service;
using QualeVex.Core.Windows.Telemetry.Implementation;
using QualeVex.Security.Cryptography;

namespace QualeVex.Core.Windows
{
    public class CoreWindowsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule<CryptographyModule>();

            // SingleInstance gives one shared object per container for the policy; the same
            // applies to each registration below that ends with SingleInstance.
            builder.RegisterType<CallHomePolicy>()
                .As<ICallHomePolicy>()
                .IfNotRegistered(typeof(ICallHomePolicy))
                .SingleInstance();

            builder.RegisterType<ComputerSystemInfoFactory>()
                .As<IComputerSystemInfoFactory>()
                .IfNotRegistered(typeof(IComputerSystemInfoFactory))
                .SingleInstance();

            builder.RegisterType<QlmLicenseService>()
                .As<ILicenseService>()
                .IfNotRegistered(typeof(ILicenseService))
                .SingleInstance();

            builder.RegisterType<QlmProductSettings>()
                .As<IQlmProductSettings>()
                .IfNotRegistered(typeof(IQlmProductSettings))
                .SingleInstance();

            builder.RegisterType<QlmSettings>()
                .As<IQlmSettings>()
                .IfNotRegistered(typeof(IQlmSettings))
                .SingleInstance();

            // Without SingleInstance this uses Autofac's default lifetime, so each resolution
            // creates a new RegistryService; the same holds for WindowsRegistryContactFactory
            // below.
            builder.RegisterType<RegistryService>()
                .As<IRegistryService>()
                .IfNotRegistered(typeof(IRegistryService));

            builder.RegisterType<UserIdService>()
                .As<IUserIdService>()
                .IfNotRegistered(typeof(IUserIdService))
                .SingleInstance();

            builder.RegisterType<WindowsRegistryContactFactory>()
                .As<IContactFactory>()
                .IfNotRegistered(typeof(IContactFactory));
        }
    }
}
