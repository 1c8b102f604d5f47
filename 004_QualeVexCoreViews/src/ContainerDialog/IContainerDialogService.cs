using QualeVex.Dss.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QualeVex.Core.Views.ContainerDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface IContainerDialogService
    {
        /// <summary>
        /// Settings may be null on both methods, so implementations have to handle that case.
        /// </summary>
        Task<IContainerDialogResult> ShowContainerDialogAsync(ContainerDialogSettings settings = null);
        void ShowSimpleReportDialog(IEnumerable<SimpleReport> reports, SimpleReportDialogSettings settings = null);
    }
}
