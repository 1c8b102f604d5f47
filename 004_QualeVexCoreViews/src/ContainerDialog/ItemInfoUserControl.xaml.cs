/*
 * Code-behind for the item-list user control that prepares application resources before loading
 * its XAML.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// Interaction logic for ItemInfoUserControl.xaml
    /// </summary>
    internal partial class ItemInfoUserControl : UserControl
    {
        public ItemInfoUserControl()
        {
            // Must run before InitializeComponent.
            HostedApplication.EnsureApplicationResources();
            InitializeComponent();
        }
    }
}
