/*
 * Code-behind for the trash view; beyond loading its XAML, it only plays a slide-down entry
 * animation on its main grid.
 */
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZALSALIN.DocGen.MVVM.Views;

/// <summary>
/// Interaction logic for Trash.xaml
/// </summary>
public partial class Trash : UserControl
{
    #region Constructor
    public Trash()
    {
        InitializeComponent();
    }
    #endregion

    #region Event Detection
    private void AnimateEntry(object sender, RoutedEventArgs e)
    {
        // Called from a routed event hooked up in the markup.
        Animations.SlideDown(MyGrid);
    }
    #endregion

}
