/*
 * Backs a settings sub-page user control; the constructor loads the markup, and every visual
 * element and binding comes from that XAML.
 */
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Controls;
using System.Windows;
using System.Windows.Controls;

namespace ZALSALIN.DocGen.MVVM.Views.SettingSubPages;

/// <summary>
/// Interaction logic for ActivateProjectTemplates.xaml
/// </summary>
public partial class ActivateProjectTemplates : UserControl
{
    #region Constructor
    public ActivateProjectTemplates()
    {
        InitializeComponent();
    }
    #endregion
}
