/*
 * Settings sub-page control with no logic of its own beyond loading its XAML-defined content when
 * it is constructed.
 */
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Controls;
using System.Windows;
using System.Windows.Controls;

namespace ZALSALIN.DocGen.MVVM.Views.SettingSubPages;

/// <summary>
/// Interaction logic for ManagementUtility.xaml
/// </summary>
public partial class ManagementUtility : UserControl
{
    #region Constructor
    public ManagementUtility()
    {
        InitializeComponent();
    }
    #endregion
}
