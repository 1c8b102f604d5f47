/*
 * Settings sub-page control; constructing it loads the XAML layout, which supplies all of its
 * content.
 */
using ZALSALIN.DocGen.Utility;
using System.Windows;
using System.Windows.Controls;

namespace ZALSALIN.DocGen.MVVM.Views.SettingSubPages;

/// <summary>
/// Interaction logic for SavedFilesLocation.xaml
/// </summary>
public partial class SavedFilesLocation : UserControl
{
    #region Constructor
    public SavedFilesLocation()
    {
        InitializeComponent();
    }
    #endregion

}
