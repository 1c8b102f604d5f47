using System.Windows;

namespace QualeVex.Core.Views  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface IMessageBoxService
    {
        /// <summary>
        /// The void overload gives no result, so use it only where no choice is needed.
        /// </summary>
        void ShowMessage(string messageBoxText, string caption);
        MessageBoxResult ShowMessage(string messageBoxText, string caption, MessageBoxButton button);
        MessageBoxResult ShowMessage(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }
}
