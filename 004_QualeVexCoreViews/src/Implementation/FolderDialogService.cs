using System.Windows.Forms;

namespace QualeVex.Core.Views.Implementation
{
    public class FolderDialogService : IFolderDialogService
    {
        public string GetFolderName(string description, string selectedPath, bool showNewFolderButton)
        {
            using (var dialog = new FolderBrowserDialog
                   {
                       Description = description,
                       SelectedPath = selectedPath ?? string.Empty,
                       ShowNewFolderButton = showNewFolderButton,
                   })
            {
                var owner = Win32Window.OfCurrentProcess();
                var result = owner.Handle != System.IntPtr.Zero ? dialog.ShowDialog(owner) : dialog.ShowDialog();
                return result == DialogResult.OK ? dialog.SelectedPath : selectedPath;
            }
        }
    }
}
