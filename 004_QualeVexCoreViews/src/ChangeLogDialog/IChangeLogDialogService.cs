namespace QualeVex.Core.Views.ChangeLogDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface IChangeLogDialogService
    {
        /// <summary>
        /// Returns the comment and the update mode together as one result object.
        /// </summary>
        IChangeLogDialogResult ShowDialog();
    }
}
