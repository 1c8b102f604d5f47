using System.Windows;

namespace QualeVex.Core.Views  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface IInputDialogService
    {
        /// <summary>
        /// The response argument defaults to an empty string when a caller omits it.
        /// </summary>
        string GetUserResponse(string title, string prompt, string response = "");
    }
}
