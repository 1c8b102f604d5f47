/*
 * Registers the shared default settings object with Autofac, so every resolve returns that one
 * instance.
 */
using Autofac;

using QualeVex.AppData.WordAddIn.Properties;

namespace QualeVex.AppData.WordAddIn {
    public class AppDataWordAddInModule : Autofac.Module {
        protected override void Load(ContainerBuilder builder) {
            // Resolvable only through its interfaces, such as ILog4NetConfigLocator, not as the
            // concrete Settings type.
            builder.RegisterInstance(Settings.Default).AsImplementedInterfaces();
        }
    }
}
