/*
 * Runs the negotiation tracker dialog and saves its choices. A view model seeded from the shared
 * settings is shown modally. On OK, the party choice, tracker type and both folder paths are
 * copied back into the settings and saved, and the view model itself is returned as the result.
 */
using System;
using QualeVex.AppData.Common.Service;
using QualeVex.Core.Views.Implementation;

namespace QualeVex.Core.Views.NegotiationTrackerDialog
{
    public class NegotiationTrackerDialogService : INegotiationTrackerDialogService
    {
        private readonly ICommonSettings _commonSettings;
        private readonly IFolderDialogService _folderDialogService;

        public NegotiationTrackerDialogService(ICommonSettings commonSettings, IFolderDialogService folderDialogService)
        {
            // Both dependencies are required, so a null one fails here at construction rather than
            // when the dialog opens.
            _commonSettings = commonSettings ?? throw new ArgumentNullException(nameof(commonSettings));
            _folderDialogService = folderDialogService ?? throw new ArgumentNullException(nameof(folderDialogService));
        }

        public INegotiationTrackerDialogResult? ShowNegotiationTrackerDialog()
        {
            var viewModel = new NegotiationTrackerDialogViewModel(_commonSettings, _folderDialogService);
            HostedApplication.CreateChildWindow(() => new NegotiationTrackerDialog
            {
                DataContext = viewModel
            }).ShowDialog();
            if (viewModel.DialogResult)
            {
                _commonSettings.NegotiationTrackerUsesFirstPartyOriginals = viewModel.UseFirstPartyOriginals;
                _commonSettings.NegotiationTrackerType = viewModel.NegotiationTrackerType;
                _commonSettings.NegotiationTrackerSourceFolderPath = viewModel.NegotiationTrackerSourceFolderPath;
                _commonSettings.NegotiationTrackerOutputFolderPath = viewModel.NegotiationTrackerOutputFolderPath;
                _commonSettings.Save();
                return viewModel;
            }
            // Cancelling returns null and leaves the settings untouched.
            return null;
        }
    }
}
