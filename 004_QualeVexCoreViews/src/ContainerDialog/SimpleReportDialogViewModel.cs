using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using QualeVex.Dss.Services;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// The validation reports, one per document, each listing its signatures.
    /// </summary>
    internal class SimpleReportDialogViewModel : ViewModelBase
    {
        public SimpleReportDialogViewModel(IEnumerable<SimpleReport> reports, SimpleReportDialogSettings settings)
        {
            if (reports == null)
                throw new ArgumentNullException(nameof(reports));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            Title = settings.Title;
            Reports = reports.ToList();
            CloseCommand = new RelayCommand<ICloseable>(window => window?.Close());
        }

        public string Title { get; }

        public IReadOnlyList<SimpleReport> Reports { get; }

        public ICommand CloseCommand { get; }
    }
}
