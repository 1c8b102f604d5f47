/*
 * Runs the setup, display and persistence around the container dialog. A call first checks for
 * signing certificates and copies older SharePoint domain files forward. It then builds the view
 * model inside a progress dialog, authenticating the SharePoint domains and loading data. Finally
 * it shows the dialog modally and, on confirmation, writes the user's choices back to the common
 * settings. It returns the view model as the result, or null when setup stops or the dialog is
 * dismissed. A second method shows a simple report dialog with no settings persistence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Threading.Tasks;
using QualeVex.AppData.Common.Service;
using QualeVex.Core.Service;
using QualeVex.Core.Views.ProgressDialog;
using QualeVex.Deployment;
using QualeVex.Dss.Services;
using QualeVex.FileService;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// A service that provides access to a dialog that is used for configuring
    /// parameters for an AsiC container operation.
    /// </summary>
    internal class ContainerDialogService : IContainerDialogService
    {
        private readonly IAppReflectionService _appReflectionService;
        private readonly IAuthenticationProviderFactory _authenticationProviderFactory;
        private readonly ICommonSettings _commonSettings;
        private readonly IFolderDialogService _folderDialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IProgressDialogService _progressDialogService;

        /// <summary>
        /// Each argument is null-checked and an ArgumentNullException names the first null one.
        /// </summary>
        public ContainerDialogService(
            IAppReflectionService appReflectionService,
            IAuthenticationProviderFactory authenticationProviderFactory,
            ICommonSettings commonSettings,
            IFolderDialogService folderDialogService,
            ILogServiceFactory logServiceFactory,
            IMessageBoxService messageBoxService,
            IProgressDialogService progressDialogService)
        {
            if (logServiceFactory == null)
                throw new ArgumentNullException(nameof(logServiceFactory));

            _appReflectionService = appReflectionService ?? throw new ArgumentNullException(nameof(appReflectionService));
            _authenticationProviderFactory = authenticationProviderFactory ?? throw new ArgumentNullException(nameof(authenticationProviderFactory));
            _commonSettings = commonSettings ?? throw new ArgumentNullException(nameof(commonSettings));
            _folderDialogService = folderDialogService ?? throw new ArgumentNullException(nameof(folderDialogService));
            _messageBoxService = messageBoxService ?? throw new ArgumentNullException(nameof(messageBoxService));
            _progressDialogService = progressDialogService ?? throw new ArgumentNullException(nameof(progressDialogService));
        }

        /// <summary>
        /// A service which provides access to a dialog that is used for configuring
        /// parameters for an AsiC container operation.
        /// </summary>
        /// <param name="settings">Settings for the container dialog.</param>
        public async Task<IContainerDialogResult> ShowContainerDialogAsync(ContainerDialogSettings settings = null)
        {
            // A null argument gets a fresh default instance, so callers may omit settings.
            if (settings == null)
                settings = new ContainerDialogSettings();

            // This clears the tracker client on the caller's own settings object, not on a copy.
            settings.TrackerFileServiceClient = null;

            X509CertificateProvider x509CertificateProvider = X509CertificateProvider.Create(_commonSettings.CertificateThumbprint);
            // With no certificate to sign with, the user is told and null is returned before any
            // domain files, progress dialog or settings are touched.
            if (x509CertificateProvider.Certificates.Count == 0)
            {
                _messageBoxService.ShowMessage(
                    "You do not have any valid signing certificates.",
                     _appReflectionService.Caption,
                     MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }

            // Uses the same "CurrentUser" id that is later passed to the view model, and runs
            // before the view model is built.
            CopySharePointDomainsAsNecessary("CurrentUser");
            // Declared outside the lambda so the instance built inside the progress callback is
            // still reachable when the dialog is shown afterwards.
            ContainerDialogViewModel viewModel = null;

            // A true result from ExecuteAsync means abort, and then null is returned without the
            // dialog. The callback returns true when either domain's AuthenticateAsync returns
            // true or when cancellation was requested.
            if (await _progressDialogService.ExecuteAsync(
                        async (cancellationToken, progress) =>
                        {
                            viewModel =
                                        new ContainerDialogViewModel(
                                               _appReflectionService,
                                               _authenticationProviderFactory,
                                               _commonSettings,
                                               _folderDialogService,
                                               _messageBoxService,
                                               x509CertificateProvider,
                                               settings,
                                               "CurrentUser");

                            if (await viewModel.SourceSharePointDomain.AuthenticateAsync(_authenticationProviderFactory, cancellationToken, progress))
                                return true;

                            // The destination is authenticated only when its host differs from the
                            // source host, which skips a second authentication for the same host.
                            if (viewModel.DestSharePointHost != viewModel.SourceSharePointHost)
                            {
                                if (await viewModel.DestSharePointDomain.AuthenticateAsync(_authenticationProviderFactory, cancellationToken, progress))
                                    return true;
                            }

                            progress.Report("Retrieving data ...", " ", 0, 0);
                            await viewModel.InitializeAsync();
                            // InitializeAsync receives no token, so cancellation is checked only
                            // after it finishes; a cancel during loading still aborts here.
                            return cancellationToken.IsCancellationRequested;
                        },
                        new ProgressDialogOptions()
                        {
                            WindowTitle = _appReflectionService.Caption,
                            Headline = "Please wait while I'm setting things up for you ...",
                        }))
            {
                return null;
            }

            // Create and show the dialog.
            HostedApplication.CreateChildWindow<ContainerDialog>(
                () => new ContainerDialog()
                {
                    DataContext = viewModel,
                }).ShowDialog();

            // If the dialog was closed without confirming, null is returned and nothing is written
            // to the settings.
            if (!viewModel.DialogResult)
                return null;

            // Remember settings for the next time.
            if (settings.SignatureOperation == SignatureOperation.CreateContainer ||
                settings.SignatureOperation == SignatureOperation.SignFolder)
            {
                // Stored so the next call's X509CertificateProvider.Create receives the chosen
                // thumbprint; other operations leave the saved thumbprint unchanged.
                _commonSettings.CertificateThumbprint = viewModel.Certificate.Thumbprint;
            }

            // The folder type is always stored, but a path or host only for Local or SharePoint;
            // other types keep the previously saved path and host.
            _commonSettings.ContainerSourceFolderType = viewModel.SourceFolderType;
            if (viewModel.SourceFolderType == FolderType.Local)
                _commonSettings.ContainerSourceFolderPath = viewModel.SourceLocalFolderUserControlViewModel.FolderPath;
            else if (viewModel.SourceFolderType == FolderType.SharePoint)
                _commonSettings.ContainerSourceSharePointHost = viewModel.SourceSharePointHost;

            // Destination choices apply only when creating a container, so sign-folder runs keep
            // the earlier destination settings.
            if (settings.SignatureOperation == SignatureOperation.CreateContainer)
            {
                _commonSettings.ContainerDestFolderType = viewModel.DestFolderType;
                if (viewModel.DestFolderType == FolderType.Local)
                    _commonSettings.ContainerDestFolderPath = viewModel.DestLocalFolderUserControlViewModel.FolderPath;
                else if (viewModel.DestFolderType == FolderType.SharePoint)
                    _commonSettings.ContainerDestSharePointHost = viewModel.DestSharePointHost;
            }

            if (settings.SignatureOperation == SignatureOperation.CreateContainer)
                _commonSettings.CreateMailItem = viewModel.CreateMailItem;

            // Save runs once, after every assignment, so a dismissed or aborted dialog leaves the
            // stored settings untouched.
            _commonSettings.Save();
            return viewModel;
        }

        /// <summary>
        /// Migrates domain files in a chain, from shared to source to destination, and never
        /// overwrites an existing file. If only the shared file exists, the first step creates the
        /// source file. The second step then sees it and creates the destination file, so one call
        /// fills both.
        /// </summary>
        private void CopySharePointDomainsAsNecessary(string userId)
        {
            // With no user id there are no per-user paths, so nothing is copied.
            if (string.IsNullOrEmpty(userId))
                return;

            // Copy the shared SharePoint domains file to the container source domains file
            // if there is a shared file but no container source file yet.
            string oldPath = _commonSettings.GetSharePointDomainsPath(userId);
            string newSourcePath = _commonSettings.GetContainerSourceSharePointDomainsPath(userId);
            string newDestPath = _commonSettings.GetContainerDestSharePointDomainsPath(userId);

            if (File.Exists(oldPath) && !File.Exists(newSourcePath))
            {
                var newFolder = Path.GetDirectoryName(newSourcePath);
                // GetDirectoryName yields null for a root path. CreateDirectory does nothing if
                // the folder already exists.
                if (newFolder != null)
                    Directory.CreateDirectory(newFolder);

                // The Exists check above keeps this non-overwriting copy from finding an existing
                // target.
                File.Copy(oldPath, newSourcePath);
            }

            // Copy the container source domains file to the container destination domains file
            // if there is a container source file but no container destination file yet.
            if (File.Exists(newSourcePath) && !File.Exists(newDestPath))
            {
                var newFolder = Path.GetDirectoryName(newDestPath);
                if (newFolder != null)
                    Directory.CreateDirectory(newFolder);

                File.Copy(newSourcePath, newDestPath);
            }
        }
        /// <summary>
        /// A service which provides access to a dialog that is used for displaying various messages.
        /// </summary>
        /// <param name="reports">Reports to display</param>
        /// <param name="settings">Settings for the simple report dialog.</param>
        public void ShowSimpleReportDialog(IEnumerable<SimpleReport> reports, SimpleReportDialogSettings settings = null)
        {
            // A null settings argument falls back to defaults, and the view model is built before
            // the window is created.
            var viewModel = new SimpleReportDialogViewModel(reports, settings ?? new SimpleReportDialogSettings());
            HostedApplication.CreateChildWindow<SimpleReportDialog>(
                () => new SimpleReportDialog()
                {
                    DataContext = viewModel,
                }).ShowDialog();
        }
    }
}
