/*
 * Backs a WPF dialog that collects the source of a signature operation, plus a destination for
 * container creation, an optional signing certificate and a mail-item flag. The SignatureOperation
 * in the settings fixes in the constructor which sections are visible, and later getters key off
 * those visibilities or the operation. PropertyChanged handlers wire the child view models for
 * folder type, local folder, SharePoint folder and item list: they switch panels, reload the
 * source item list and re-evaluate OkCommand. InitializeAsync must be awaited after construction
 * to do the first load. OK saves the SharePoint domain lists and sets DialogResult, and the result
 * properties then describe the chosen source, destination and certificate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using QualeVex.AppData.Common.Service;
using QualeVex.Core.Views.DocumentTrackerDialog;
using QualeVex.Deployment;
using QualeVex.FileService;
using QualeVex.FileService.Local;
using QualeVex.FileService.Microsoft365.SharePoint;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.IO.Abstractions;

namespace QualeVex.Core.Views.ContainerDialog
{
    internal class ContainerDialogViewModel : ViewModelBase, IContainerDialogResult
    {
        /// <summary>
        /// Null only with the designer constructor; the operation it carries selects the branch in
        /// DestItemInfo and DestSharePointDomain.
        /// </summary>
        private readonly ContainerDialogSettings _settings;

        /// <summary>
        /// Client for the DocumentTracker root folder; when it is null, the Implicit source choice
        /// is hidden and a saved Implicit choice falls back to Local.
        /// </summary>
        private readonly IFileServiceClient _trackerFileServiceClient;
        /// <summary>
        /// Files the SharePoint domain lists are read from in the constructor and written back on
        /// OK; the destination path stays null unless the destination section is shown, which skips
        /// its write.
        /// </summary>
        private readonly string _sourceSharePointDomainsPath;
        private readonly string _destSharePointDomainsPath;
        private bool _dialogResult;
        private bool _createMailItem;

        /// <summary>
        /// Designer-only constructor: builds the child view models with their parameterless
        /// constructors and wires the same handlers, but leaves _settings, the item-info view model
        /// and all services unset.
        /// </summary>
        public ContainerDialogViewModel()
        {
            // For WPF designer support.
            _trackerFileServiceClient = null;

            CertificateUserControlViewModel = new CertificateUserControlViewModel();

            SourceFolderTypeUserControlViewModel = new FolderTypeUserControlViewModel
            {
                ImplicitFolderContent = "DocumentTracker Root Folder"
            };
            SourceFolderTypeUserControlViewModel.PropertyChanged +=
                SourceFolderTypeUserControlViewModelOnPropertyChanged;

            SourceLocalFolderUserControlViewModel = new LocalFolderUserControlViewModel();
            SourceSharePointFolderUserControlViewModel = new SharePointFolderUserControlViewModel();

            DestFolderTypeUserControlViewModel = new FolderTypeUserControlViewModel
            {
                ImplicitFolderContent = "Source Folder's Parent Folder"
            };
            DestFolderTypeUserControlViewModel.PropertyChanged +=
                DestFolderTypeUserControlViewModelOnPropertyChanged;

            DestLocalFolderUserControlViewModel = new LocalFolderUserControlViewModel();
            DestSharePointFolderUserControlViewModel = new SharePointFolderUserControlViewModel();

            OkCommand = new RelayCommand<ICloseable>(OnOkExecute, OkCanExecute);
            CancelCommand = new RelayCommand<ICloseable>(OnCancelExecute);
        }

        /// <summary>
        /// Runtime constructor. The visibilities are set first from the operation, because the
        /// certificate, destination and mail-item sections are only built when their visibility is
        /// Visible; the commands are created last.
        /// </summary>
        public ContainerDialogViewModel(IAppReflectionService appReflectionService,
            IAuthenticationProviderFactory authenticationProviderFactory, ICommonSettings commonSettings,
            IFolderDialogService folderDialogService, IMessageBoxService messageBoxService,
            IX509CertificateProvider x509CertificateProvider, ContainerDialogSettings settings, string userId)
        {
            if (authenticationProviderFactory == null) throw new ArgumentNullException(nameof(authenticationProviderFactory));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));

            // Each operation shows a fixed set of sections: CreateContainer shows all four,
            // SignFolder shows certificate and item list, ValidateContainer only the item list,
            // ValidateFolder none.
            switch (_settings.SignatureOperation)
            {
                case SignatureOperation.CreateContainer:
                    SigningCertificateVisibility = Visibility.Visible;
                    ItemInfoVisibility = Visibility.Visible;
                    DestinationFolderVisibility = Visibility.Visible;
                    AdditionalOptionsVisibility = Visibility.Visible;
                    break;

                case SignatureOperation.ValidateContainer:
                    SigningCertificateVisibility = Visibility.Collapsed;
                    ItemInfoVisibility = Visibility.Visible;
                    DestinationFolderVisibility = Visibility.Collapsed;
                    AdditionalOptionsVisibility = Visibility.Collapsed;
                    break;

                case SignatureOperation.SignFolder:
                    SigningCertificateVisibility = Visibility.Visible;
                    ItemInfoVisibility = Visibility.Visible;
                    DestinationFolderVisibility = Visibility.Collapsed;
                    AdditionalOptionsVisibility = Visibility.Collapsed;
                    break;

                case SignatureOperation.ValidateFolder:
                    SigningCertificateVisibility = Visibility.Collapsed;
                    ItemInfoVisibility = Visibility.Collapsed;
                    DestinationFolderVisibility = Visibility.Collapsed;
                    AdditionalOptionsVisibility = Visibility.Collapsed;
                    break;

                default:
                    // Unknown operations are rejected before any child view model is built.
                    throw new ArgumentOutOfRangeException();
            }

            Title = settings.Title;
            SourceGroupBoxHeader = settings.SourceGroupBoxHeader;

            // Otherwise CertificateUserControlViewModel stays null, and Certificate throws before
            // it would read it.
            if (SigningCertificateVisibility == Visibility.Visible)
                CertificateUserControlViewModel = new CertificateUserControlViewModel(x509CertificateProvider);

            _trackerFileServiceClient = settings.TrackerFileServiceClient;
            _sourceSharePointDomainsPath = commonSettings.GetContainerSourceSharePointDomainsPath(userId);
            // A null path yields an empty list, which makes sourceSharePointDomain null below.
            var sharePointDomains = _sourceSharePointDomainsPath != null
                ? SharePointDomains.Read(_sourceSharePointDomainsPath).ToList()
                : new List<SharePointDomain>();
            // Sorted by Host with ordinal comparison; the saved host wins, else the first sorted
            // domain, so hosts B and A with no saved match give A.
            sharePointDomains.Sort((first, second) => string.CompareOrdinal(first.Host, second.Host));
            var sourceSharePointDomain = sharePointDomains.FirstOrDefault(domain =>
                domain.Host == commonSettings.ContainerSourceSharePointHost) ?? sharePointDomains.FirstOrDefault();
            var sourceFolderType = commonSettings.ContainerSourceFolderType;
            // A saved choice that can't be honoured falls back to Local: Implicit without a
            // tracker client, or SharePoint with no known domain.
            if ((sourceFolderType == FolderType.Implicit && _trackerFileServiceClient == null)
                || (sourceFolderType == FolderType.SharePoint && sourceSharePointDomain == null))
            {
                sourceFolderType = FolderType.Local;
            }

            // The handler is attached after the object initializer, so setting FolderType here
            // triggers no reload; InitializeAsync does the first load instead.
            SourceFolderTypeUserControlViewModel = new FolderTypeUserControlViewModel
            {
                FolderType = sourceFolderType,
                ImplicitFolderContent = "DocumentTracker Root Folder",
                ImplicitFolderVisibility = _trackerFileServiceClient != null
                    ? Visibility.Visible
                    : Visibility.Collapsed,
                SharePointFolderVisibility = userId != null ? Visibility.Visible : Visibility.Collapsed
            };
            SourceFolderTypeUserControlViewModel.PropertyChanged +=
                SourceFolderTypeUserControlViewModelOnPropertyChanged;

            // Only the panel matching the chosen folder type starts Visible; SetVisibility keeps
            // that rule when the type changes later.
            SourceLocalFolderUserControlViewModel = new LocalFolderUserControlViewModel(
                commonSettings.ContainerSourceFolderPath, folderDialogService, "Select Source Folder",
                sourceFolderType == FolderType.Local ? Visibility.Visible : Visibility.Collapsed);
            SourceSharePointFolderUserControlViewModel = new SharePointFolderUserControlViewModel(
                appReflectionService, authenticationProviderFactory, messageBoxService, sharePointDomains,
                sourceSharePointDomain,
                sourceFolderType == FolderType.SharePoint ? Visibility.Visible : Visibility.Collapsed, true);
            // Gets ItemInfoVisibility and the operation's label and root item name; its items are
            // filled later through UpdateItemInfosAsync.
            SourceItemInfoUserControlViewModel = new ItemInfoUserControlViewModel(ItemInfoVisibility,
                _settings.ItemInfoLabelContent, _settings.ItemInfoRootItemName);

            SourceLocalFolderUserControlViewModel.PropertyChanged +=
                SourceLocalFolderUserControlViewModelOnPropertyChanged;
            SourceSharePointFolderUserControlViewModel.PropertyChanged +=
                SourceSharePointFolderUserControlViewModelOnPropertyChanged;

            // The destination section exists only for CreateContainer; otherwise the Dest view
            // models stay null, DestFolderType reports Implicit, and no getter reaches them.
            if (DestinationFolderVisibility == Visibility.Visible)
            {
                _destSharePointDomainsPath = commonSettings.GetContainerDestSharePointDomainsPath(userId);
                var destSharePointDomains = _destSharePointDomainsPath != null
                    ? SharePointDomains.Read(_destSharePointDomainsPath).ToList()
                    : new List<SharePointDomain>();
                destSharePointDomains.Sort((first, second) => string.CompareOrdinal(first.Host, second.Host));
                var destSharePointDomain = destSharePointDomains.FirstOrDefault(domain =>
                    domain.Host == commonSettings.ContainerDestSharePointHost) ?? destSharePointDomains.FirstOrDefault();
                // Unlike the source, Implicit needs no tracker client here because it resolves to
                // the source client; only a SharePoint choice without a domain falls back to
                // Local.
                var destFolderType = commonSettings.ContainerDestFolderType;
                if (destFolderType == FolderType.SharePoint && destSharePointDomain == null)
                {
                    destFolderType = FolderType.Local;
                }

                DestFolderTypeUserControlViewModel = new FolderTypeUserControlViewModel
                {
                    FolderType = destFolderType,
                    ImplicitFolderContent = "Source Folder's Parent Folder",
                    SharePointFolderVisibility = userId != null ? Visibility.Visible : Visibility.Collapsed
                };
                DestFolderTypeUserControlViewModel.PropertyChanged +=
                    DestFolderTypeUserControlViewModelOnPropertyChanged;

                DestLocalFolderUserControlViewModel = new LocalFolderUserControlViewModel(
                    commonSettings.ContainerDestFolderPath, folderDialogService, "Select Destination Folder",
                    destFolderType == FolderType.Local ? Visibility.Visible : Visibility.Collapsed);
                DestSharePointFolderUserControlViewModel = new SharePointFolderUserControlViewModel(
                    appReflectionService, authenticationProviderFactory, messageBoxService, destSharePointDomains,
                    destSharePointDomain,
                    destFolderType == FolderType.SharePoint ? Visibility.Visible : Visibility.Collapsed, true);
            }

            // When this section is hidden, CreateMailItem keeps its default of false.
            if (AdditionalOptionsVisibility == Visibility.Visible)
            {
                CreateMailItem = commonSettings.CreateMailItem;
            }

            OkCommand = new RelayCommand<ICloseable>(OnOkExecute, OkCanExecute);
            CancelCommand = new RelayCommand<ICloseable>(OnCancelExecute);
        }

        /// <summary>
        /// Set only by the OK and Cancel commands; raises PropertyChanged only on an actual change.
        /// </summary>
        public bool DialogResult
        {
            get => _dialogResult;
            private set
            {
                if (_dialogResult == value) return;
                _dialogResult = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for ValidateContainer and ValidateFolder, which hide
        /// the certificate section; otherwise returns the selected certificate, which may be null.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get
            {
                if (SigningCertificateVisibility != Visibility.Visible) throw new InvalidOperationException();
                return CertificateUserControlViewModel?.SelectedCertificate;
            }
        }

        public FolderType SourceFolderType => SourceFolderTypeUserControlViewModel.FolderType;

        /// <summary>
        /// Resolved on each read: Local creates a new LocalFileServiceClient over the current
        /// FolderPath, and SharePoint uses the selected folder's client, giving null while no
        /// folder is selected.
        /// </summary>
        public IFileServiceClient SourceFileServiceClient
        {
            get
            {
                switch (SourceFolderType)
                {
                    case FolderType.Implicit:
                        return _trackerFileServiceClient;

                    case FolderType.Local:
                        return new LocalFileServiceClient(new FileSystem(), SourceLocalFolderUserControlViewModel.FolderPath);

                    case FolderType.SharePoint:
                        return SourceSharePointFolderUserControlViewModel.SelectedFolder?.FileServiceClient;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The null-conditional covers the designer constructor, where the item-info view model is
        /// never created.
        /// </summary>
        public IItemInfo SourceItemInfo => SourceItemInfoUserControlViewModel?.SelectedItemInfo;

        /// <summary>
        /// Null unless the source is a SharePoint folder.
        /// </summary>
        public string SourceSharePointHost => SourceSharePointDomain?.Host;

        internal SharePointDomain SourceSharePointDomain
        {
            get
            {
                switch (SourceFolderType)
                {
                    case FolderType.Implicit:
                        return null;

                    case FolderType.Local:
                        return null;

                    case FolderType.SharePoint:
                        return SourceSharePointFolderUserControlViewModel.SelectedDomain;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// When the destination section is hidden, the destination is Implicit, which
        /// DestFileServiceClient maps back to the source client.
        /// </summary>
        public FolderType DestFolderType =>
            DestinationFolderVisibility == Visibility.Visible
                ? DestFolderTypeUserControlViewModel.FolderType
                : FolderType.Implicit;

        /// <summary>
        /// Implicit reuses the source client; Local and SharePoint follow the same per-read rules
        /// as SourceFileServiceClient.
        /// </summary>
        public IFileServiceClient DestFileServiceClient
        {
            get
            {
                switch (DestFolderType)
                {
                    case FolderType.Implicit:
                        return SourceFileServiceClient;

                    case FolderType.Local:
                        return new LocalFileServiceClient(new FileSystem(), DestLocalFolderUserControlViewModel.FolderPath);

                    case FolderType.SharePoint:
                        return DestSharePointFolderUserControlViewModel.SelectedFolder?.FileServiceClient;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The validation operations reuse the source item as destination; the two signing
        /// operations derive a destination root instead.
        /// </summary>
        public IItemInfo DestItemInfo
        {
            get
            {
                switch (_settings.SignatureOperation)
                {
                    case SignatureOperation.CreateContainer:
                        return CreateContainerDestItemInfo;

                    case SignatureOperation.ValidateContainer:
                        return SourceItemInfo;

                    case SignatureOperation.SignFolder:
                        return SignFolderDestItemInfo;

                    case SignatureOperation.ValidateFolder:
                        return SourceItemInfo;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Null when no destination client exists, which keeps OK disabled. For Implicit the client
        /// is the source's, and the item is the folder GetFolderName returns for its root, named by
        /// GetFileName, matching the "Source Folder's Parent Folder" choice; Local and SharePoint
        /// use the chosen root folder itself.
        /// </summary>
        private IItemInfo CreateContainerDestItemInfo
        {
            get
            {
                var destFileServiceClient = DestFileServiceClient;
                if (destFileServiceClient == null) return null;

                // Read before the switch because both branches start from the client's root
                // folder.
                var destRootFolder = destFileServiceClient.Info.RootFolder;

                switch (DestFolderType)
                {
                    case FolderType.Implicit:
                        var parentFolder = destFileServiceClient.Path.GetFolderName(destRootFolder);
                        return new RootItemInfo(destFileServiceClient.Path.GetFileName(parentFolder),
                            parentFolder, destFileServiceClient);

                    case FolderType.Local:
                    case FolderType.SharePoint:
                        return new RootItemInfo(destFileServiceClient.Path.GetFileName(destRootFolder),
                            destRootFolder, destFileServiceClient);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// SignFolder hides the destination section, so DestFolderType is Implicit and
        /// DestFileServiceClient returns the source client; the result is META-INF joined under
        /// that root, so a root R yields R combined with META-INF, named META-INF.
        /// </summary>
        private IItemInfo SignFolderDestItemInfo
        {
            get
            {
                var sourceFileServiceClient = DestFileServiceClient;
                if (sourceFileServiceClient == null) return null;

                var sourceRootFolder = sourceFileServiceClient.Info.RootFolder;
                var rootFolder = sourceFileServiceClient.Path.Combine(sourceRootFolder, "META-INF");
                return new RootItemInfo("META-INF", rootFolder, sourceFileServiceClient);
            }
        }

        public string DestSharePointHost => DestSharePointDomain?.Host;

        /// <summary>
        /// Only CreateContainer can target a different SharePoint site; every other operation
        /// reports the source domain.
        /// </summary>
        internal SharePointDomain DestSharePointDomain
        {
            get
            {
                switch (_settings.SignatureOperation)
                {
                    case SignatureOperation.CreateContainer:
                        return CreateSignatureDestSharePointDomain;

                    case SignatureOperation.ValidateContainer:
                        return SourceSharePointDomain;
                    
                    case SignatureOperation.SignFolder:
                        return SourceSharePointDomain;

                    case SignatureOperation.ValidateFolder:
                        return SourceSharePointDomain;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Implicit means the source's parent, so it shares the source domain, which is null unless
        /// the source is SharePoint; a Local destination has no domain.
        /// </summary>
        private SharePointDomain CreateSignatureDestSharePointDomain
        {
            get
            {
                switch (DestFolderType)
                {
                    case FolderType.Implicit:
                        return SourceSharePointDomain;

                    case FolderType.Local:
                        return null;

                    case FolderType.SharePoint:
                        return DestSharePointFolderUserControlViewModel.SelectedDomain;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Loaded from common settings only when the additional-options section is shown.
        /// </summary>
        public bool CreateMailItem
        {
            get { return _createMailItem; }
            set
            {
                if (_createMailItem == value) return;
                _createMailItem = value;
                RaisePropertyChanged();
            }
        }

        public string Title { get; }

        public string SourceGroupBoxHeader { get; }

        public CertificateUserControlViewModel CertificateUserControlViewModel { get; }

        public FolderTypeUserControlViewModel SourceFolderTypeUserControlViewModel { get; }

        public LocalFolderUserControlViewModel SourceLocalFolderUserControlViewModel { get; }

        public SharePointFolderUserControlViewModel SourceSharePointFolderUserControlViewModel { get; }

        public ItemInfoUserControlViewModel SourceItemInfoUserControlViewModel { get; }

        public FolderTypeUserControlViewModel DestFolderTypeUserControlViewModel { get; }

        public LocalFolderUserControlViewModel DestLocalFolderUserControlViewModel { get; }

        public SharePointFolderUserControlViewModel DestSharePointFolderUserControlViewModel { get; }

        public Visibility SigningCertificateVisibility { get; }

        public Visibility DestinationFolderVisibility { get; }

        public Visibility AdditionalOptionsVisibility { get; }

        public Visibility ItemInfoVisibility { get; }

        public RelayCommand<ICloseable> OkCommand { get; }

        public RelayCommand<ICloseable> CancelCommand { get; }

        /// <summary>
        /// Saves each SharePoint domain list only when that side is SharePoint and has a storage
        /// path, so the pickers' current lists persist; then closes the window and sets
        /// DialogResult.
        /// </summary>
        private void OnOkExecute(ICloseable window)
        {
            if (_sourceSharePointDomainsPath != null && SourceFolderType == FolderType.SharePoint)
            {
                SharePointDomains.Write(_sourceSharePointDomainsPath, SourceSharePointFolderUserControlViewModel.ObservableDomains);
            }

            if (_destSharePointDomainsPath != null && DestFolderType == FolderType.SharePoint)
            {
                SharePointDomains.Write(_destSharePointDomainsPath, DestSharePointFolderUserControlViewModel.ObservableDomains);
            }


            window?.Close();
            DialogResult = true;
        }

        /// <summary>
        /// OK needs both a source item and a derived destination item; DestItemInfo may build a new
        /// client on each check, and the update helpers call RaiseCanExecuteChanged after a reload
        /// so the check reruns.
        /// </summary>
        private bool OkCanExecute(ICloseable window) => SourceItemInfo != null && DestItemInfo != null;

        /// <summary>
        /// Closes without saving any domain list.
        /// </summary>
        private void OnCancelExecute(ICloseable window)
        {
            window?.Close();
            DialogResult = false;
        }

        /// <summary>
        /// Runs for any property change of the folder-type view model, not only FolderType. It
        /// shows the matching panel and reloads the source item list from the newly chosen source;
        /// async void because it is an event handler.
        /// </summary>
        private async void SourceFolderTypeUserControlViewModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            SetVisibility(SourceFolderTypeUserControlViewModel.FolderType, SourceLocalFolderUserControlViewModel,
                SourceSharePointFolderUserControlViewModel);
            switch (SourceFolderTypeUserControlViewModel.FolderType)
            {
                case FolderType.Implicit:
                    await SourceItemInfoUserControlViewModel.UpdateItemInfosAsync(_trackerFileServiceClient, _settings.FilePredicate);
                    break;

                case FolderType.Local:
                    await UpdateSourceLocalItemInfosAsync();
                    break;

                case FolderType.SharePoint:
                    await UpdateSourceSharePointItemInfosAsync();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only swaps panels: DestItemInfo computes the destination item on demand, so there is
        /// nothing to reload.
        /// </summary>
        private void DestFolderTypeUserControlViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetVisibility(DestFolderTypeUserControlViewModel.FolderType, DestLocalFolderUserControlViewModel,
                DestSharePointFolderUserControlViewModel);
        }

        /// <summary>
        /// Keeps at most one of the two panels Visible; Implicit and unknown types hide both.
        /// </summary>
        private static void SetVisibility(FolderType folderType,
            LocalFolderUserControlViewModel localFolderViewModel,
            SharePointFolderUserControlViewModel sharePointViewModel)
        {
            switch (folderType)
            {
                case FolderType.Implicit:
                    localFolderViewModel.Visibility = Visibility.Collapsed;
                    sharePointViewModel.Visibility = Visibility.Collapsed;
                    return;

                case FolderType.Local:
                    localFolderViewModel.Visibility = Visibility.Visible;
                    sharePointViewModel.Visibility = Visibility.Collapsed;
                    return;

                case FolderType.SharePoint:
                    localFolderViewModel.Visibility = Visibility.Collapsed;
                    sharePointViewModel.Visibility = Visibility.Visible;
                    return;

                default:
                    localFolderViewModel.Visibility = Visibility.Collapsed;
                    sharePointViewModel.Visibility = Visibility.Collapsed;
                    return;
            }
        }

        /// <summary>
        /// Reloads only for FolderPath edits while Local is the active source type, so a hidden
        /// local panel can't replace the item list.
        /// </summary>
        private async void SourceLocalFolderUserControlViewModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            if (SourceFolderType != FolderType.Local) return;
            if (e.PropertyName != nameof(SourceLocalFolderUserControlViewModel.FolderPath)) return;

            await UpdateSourceLocalItemInfosAsync();
        }

        /// <summary>
        /// Waits until the SharePoint picker reports Initialized, then reloads on initialization,
        /// visibility or folder selection; other property changes are ignored.
        /// </summary>
        private async void SourceSharePointFolderUserControlViewModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            if (SourceFolderType != FolderType.SharePoint) return;
            if (!SourceSharePointFolderUserControlViewModel.Initialized) return;

            if (e.PropertyName == nameof(SourceSharePointFolderUserControlViewModel.Initialized) ||
                e.PropertyName == nameof(SourceSharePointFolderUserControlViewModel.Visibility) ||
                e.PropertyName == nameof(SourceSharePointFolderUserControlViewModel.SelectedFolder))
            {
                await UpdateSourceSharePointItemInfosAsync();
            }
        }

        /// <summary>
        /// A blank path leaves the current item list and the OK state unchanged.
        /// </summary>
        private async Task UpdateSourceLocalItemInfosAsync()
        {
            if (string.IsNullOrWhiteSpace(SourceLocalFolderUserControlViewModel.FolderPath)) return;

            await SourceItemInfoUserControlViewModel.UpdateItemInfosAsync(SourceFileServiceClient,
                _settings.FilePredicate);

            OkCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Skips the reload when the picker fails to initialize, leaving the previous item list in
        /// place.
        /// </summary>
        private async Task UpdateSourceSharePointItemInfosAsync()
        {
            if (!await TryInitializeSharePointFolderAsync(SourceSharePointFolderUserControlViewModel)) return;

            await SourceItemInfoUserControlViewModel.UpdateItemInfosAsync(SourceFileServiceClient,
                _settings.FilePredicate);

            OkCommand.RaiseCanExecuteChanged();
        }

        private async Task InitializeDestSharePointFolderAsync()
        {
            // The boolean result is discarded; a failure is not reported from here.
            await TryInitializeSharePointFolderAsync(DestSharePointFolderUserControlViewModel);
        }

        /// <summary>
        /// Catches any exception from UpdateAllPropertiesAsync and returns false, so callers can
        /// skip dependent work.
        /// </summary>
        private static async Task<bool> TryInitializeSharePointFolderAsync(
            SharePointFolderUserControlViewModel viewModel)
        {
            try
            {
                await viewModel.UpdateAllPropertiesAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Called after the runtime constructor for the first load. The source list loads first;
        /// the Implicit branch calls RaiseCanExecuteChanged itself because it bypasses the update
        /// helpers that do. Only a SharePoint destination needs loading.
        /// </summary>
        internal async Task InitializeAsync()
        {
            switch (SourceFolderType)
            {
                case FolderType.Implicit:
                    await SourceItemInfoUserControlViewModel.UpdateItemInfosAsync(_trackerFileServiceClient, _settings.FilePredicate);
                    OkCommand.RaiseCanExecuteChanged();
                    break;

                case FolderType.Local:
                    await UpdateSourceLocalItemInfosAsync();
                    break;

                case FolderType.SharePoint:
                    await UpdateSourceSharePointItemInfosAsync();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            switch (DestFolderType)
            {
                case FolderType.SharePoint:
                    await InitializeDestSharePointFolderAsync();
                    break;

                case FolderType.Implicit:
                    break;

                case FolderType.Local:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
