using System;
using System.IO;
using Autofac;
using Autofac.Core;
using QualeVex.AppData.ExcelAddIn;
using QualeVex.AppData.WordAddIn;
using QualeVex.Core.Service;
using Xunit;

namespace QualeVex.AppData.Common.Tests
{
    public class AddInModuleTests
    {
        public static TheoryData<IModule, Type, string> Modules => new TheoryData<IModule, Type, string>
        {
            { new AppDataWordAddInModule(), typeof(QualeVex.AppData.WordAddIn.Properties.Settings), "WordAddIn" },
            { new AppDataExcelAddInModule(), typeof(QualeVex.AppData.ExcelAddIn.Properties.Settings), "ExcelAddIn" },
        };

        [Theory]
        [MemberData(nameof(Modules))]
        public void ModuleRegistersItsSettingsAsTheirInterfacesOnly(IModule module, Type settingsType, string folder)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(module);
            using (var container = builder.Build())
            {
                var locator = container.Resolve<ILog4NetConfigLocator>();
                Assert.IsType(settingsType, locator);
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                Assert.Equal(Path.Combine(appData, "QualeVex", folder, "log4net.config"), locator.Log4NetConfigPath);
                Assert.False(container.IsRegistered(settingsType));
            }
        }
    }
}
