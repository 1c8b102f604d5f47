/*
 * Code-behind for a settings sub-page whose only work is building the layout declared in its XAML
 * markup.
 */
using ZALSALIN.DocGen.Utility;
using System.Windows;
using System.Windows.Controls;

namespace ZALSALIN.DocGen.MVVM.Views.SettingSubPages;

/// <summary>
/// Interaction logic for About.xaml
/// </summary>
public partial class About : UserControl
{
    #region Constructor
    public About()
    {
        InitializeComponent();
    }
    #endregion
}
