/*
 * Code-behind for the Create view: it builds the XAML-defined content and slides its main grid
 * into view, while the four IsVisibleChanged handlers take no action.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALSALIN.DocGen.MVVM.Views
{
    /// <summary>
    /// Interaction logic for Create.xaml
    /// </summary>
    public partial class Create : UserControl
    {
        public Create()
        {
            // Must run first, because it creates the named elements: MyGrid is null until this has
            // run, and AnimateEntry relies on it.
            InitializeComponent();
        }
    
        //Controls the grid slide animations when loaded
        private void AnimateEntry(object sender, RoutedEventArgs e)
        {
            Utility.Animations.SlideDown(MyGrid);
        }

        #region Animation + Launch Option Grid Controls

        private void RegViewGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void NewProjectGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void EditProjectGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void SavedProjectsGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        #endregion
    }
}
