/*
 * WPF window for the container dialog, whose ICloseable.Close forwards to the window's own Close.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// Interaction logic for ContainerDialog.xaml
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal partial class ContainerDialog : ICloseable
    {
        public ContainerDialog()
        {
            // Called before InitializeComponent so application resources are in place when the
            // markup loads.
            HostedApplication.EnsureApplicationResources();
            InitializeComponent();
        }

        void ICloseable.Close()
        {
            Close();
        }
    }
}
