using Autofac;
using QualeVex.Core.Views.ContainerDialog;
using QualeVex.Core.Views.DocPropertiesDialog;
using QualeVex.Core.Views.Implementation;
using QualeVex.Core.Views.InputDialog;
using QualeVex.Core.Views.NegotiationTrackerDialog;
using QualeVex.Core.Views.ProgressDialog;
using QualeVex.Core.Views.ProgressDialog.Windows;

namespace QualeVex.Core.Views
{
    /// <summary>
    /// Registers the dialog services, most of them internal, behind their contracts. The host
    /// registers what they need from it: IAppReflectionService, IAuthenticationProviderFactory,
    /// ICommonSettings, ILogServiceFactory and IStandardDocPropertiesProvider. Every registration
    /// uses IfNotRegistered, so a host's own implementation wins.
    /// </summary>
    public class CoreViewsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ContainerDialogService>()
                .As<IContainerDialogService>()
                .IfNotRegistered(typeof(IContainerDialogService));

            builder.RegisterType<DocPropertiesDialogService>()
                .As<IDocPropertiesDialogService>()
                .IfNotRegistered(typeof(IDocPropertiesDialogService));

            builder.RegisterType<FolderDialogService>()
                .As<IFolderDialogService>()
                .IfNotRegistered(typeof(IFolderDialogService));

            builder.RegisterType<InputDialogService>()
                .As<IInputDialogService>()
                .IfNotRegistered(typeof(IInputDialogService));

            builder.RegisterType<MessageBoxService>()
                .As<IMessageBoxService>()
                .IfNotRegistered(typeof(IMessageBoxService));

            builder.RegisterType<NegotiationTrackerDialogService>()
                .As<INegotiationTrackerDialogService>()
                .IfNotRegistered(typeof(INegotiationTrackerDialogService));

            builder.RegisterType<WindowsProgressDialogService>()
                .As<IProgressDialogService>()
                .IfNotRegistered(typeof(IProgressDialogService));
        }
    }
}
