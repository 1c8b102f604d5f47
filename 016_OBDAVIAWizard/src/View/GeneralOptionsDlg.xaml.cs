/*
 * Lets the dialog edit options directly on the owner's view model and undo unapplied changes. The
 * constructor saves the language, log level and news setting, an applied close saves them again,
 * and OnClosed writes the saved values back through the page's Results.
 */
using System;
using System.Windows.Controls;
using OBDAVIAWizard.ViewModel;
using System.Windows;

namespace OBDAVIAWizard.View {
   /// <summary> Interaction logic for GeneralOptionsDlg.xaml</summary>
   public partial class GeneralOptionsDlg : Window {
      string _langName;
      OBDAVIALogLevel _logLevel;
      bool _disableNews;
      public GeneralOptionsDlg(Window owner) {
         InitializeComponent();
         Owner = owner;
         var wizardVM = (WizardVM)owner.DataContext;
         this.DataContext = wizardVM.OthersPage;
         _langName = wizardVM.CurrentLangName;
         _logLevel = wizardVM.LogLevel;
         _disableNews = wizardVM.DisableNews;
         // An applied close updates the saved values to the current ones, so OnClosed keeps them.
         // Any other close leaves the older values to be restored.
         wizardVM.OthersPage.RequestClose += (sender, args) => {
            if (args.IsApplied) {
               _langName = wizardVM.CurrentLangName;
               _logLevel = wizardVM.LogLevel;
               _disableNews = wizardVM.DisableNews;
            }
            Close();
         };
      }

      protected override void OnClosed(EventArgs e) {
         var othersPage = ((ViewModel.OthersPage)this.DataContext);
         var vm = othersPage.Results;
         // Each property is assigned only when it differs from its saved value.
         if (vm.CurrentLangName != _langName) {
            vm.CurrentLangName = _langName;
         }
         if (vm.LogLevel != _logLevel) {
            vm.LogLevel = _logLevel;
         }
         if(vm.DisableNews != _disableNews) {
            vm.DisableNews = _disableNews;
         }
      }
   }
}
