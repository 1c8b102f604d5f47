/*
 * Registers the shared Settings.Default object with Autofac under each interface it implements,
 * such as ILog4NetConfigLocator.
 */
using Autofac;
using QualeVex.AppData.ExcelAddIn.Properties;

namespace QualeVex.AppData.ExcelAddIn
{
    /// <summary>
    /// Autofac module for QualeVex.AppData.ExcelAddIn.
    /// </summary>
    public class AppDataExcelAddInModule : Module
    {
        /// <inheritdoc/>
        protected override void Load(ContainerBuilder builder)
        {
            // RegisterInstance returns this same object on every resolve, so its cached app data
            // paths are computed once and shared.
            builder.RegisterInstance(Settings.Default).AsImplementedInterfaces();
        }
    }
}
