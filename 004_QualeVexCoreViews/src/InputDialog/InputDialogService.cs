/*
 * Asks the user for a line of text. A view model seeded with the title, prompt and initial
 * response is shown in a modal child window. Its Response is returned only if OK set DialogResult;
 * otherwise the result is null.
 */
using QualeVex.Core.Windows;

namespace QualeVex.Core.Views.InputDialog
{
    internal class InputDialogService : IInputDialogService
    {
        public string? GetUserResponse(string title, string prompt, string response = "")
        {
            var inputDialogViewModel = new InputDialogViewModel
            {
                Title = title,
                Prompt = prompt,
                Response = response
            };
            var inputDialog = HostedApplication.CreateChildWindow(() => new InputDialog(inputDialogViewModel));
            inputDialog.ShowDialog();
            return inputDialogViewModel.DialogResult ? inputDialogViewModel.Response : null;
        }
    }
}
