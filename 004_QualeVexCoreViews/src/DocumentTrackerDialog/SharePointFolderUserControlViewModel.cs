/*
 * View model for picking a SharePoint location as a chain of domain, site, library and folder.
 * Only the domain is stored here. The site, library and folder are read from and written to each
 * parent's SelectedChild, so each setter raises notifications for its own level and every level
 * below. The full constructor subscribes to its own PropertyChanged. The first change while
 * visible authenticates and loads the whole chain. Later changes reload the children of whichever
 * level changed, picking the first child wherever none is chosen. Write-only New*Value properties
 * let the view add entries by typed name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using log4net;
using QualeVex.Deployment;
using QualeVex.FileService;
using QualeVex.FileService.Microsoft365.SharePoint;
using QualeVex.Core.Views.Implementation;

namespace QualeVex.Core.Views.DocumentTrackerDialog
{
    internal class SharePointFolderUserControlViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(SharePointFolderUserControlViewModel));

        private readonly IAuthenticationProviderFactory _authenticationProviderFactory;
        private readonly IMessageBoxService _messageBoxService;
        private readonly string _messageBoxCaption;

        public SharePointFolderUserControlViewModel()
            : this(Visibility.Visible)
        {
        }

        public SharePointFolderUserControlViewModel(Visibility visibility)
        {
            // With no factory, AuthenticateUserAsync returns at once. This constructor also never
            // subscribes to PropertyChanged, so nothing is ever loaded.
            _authenticationProviderFactory = null;
            _messageBoxService = new MessageBoxService();
            _messageBoxCaption = String.Empty;

            ObservableDomains = new ObservableCollection<SharePointDomain>();
            SelectedDomain = null;
            Visibility = visibility;
            DomainIsEditable = true;
        }

        public SharePointFolderUserControlViewModel(
            IAppReflectionService appReflectionService,
            IAuthenticationProviderFactory authenticationProviderFactory,
            IMessageBoxService messageBoxService,
            IEnumerable<SharePointDomain> sharePointDomains = null,
            SharePointDomain selectedDomain = null,
            Visibility visibility = Visibility.Visible,
            bool domainIsEditable = true)
        {
            if (appReflectionService is null) throw new ArgumentNullException(nameof(appReflectionService));
            _authenticationProviderFactory = authenticationProviderFactory ?? throw new ArgumentNullException(nameof(authenticationProviderFactory));
            _messageBoxService = messageBoxService ?? throw new ArgumentNullException(nameof(messageBoxService));
            _messageBoxCaption = appReflectionService.Caption;

            // A null list becomes an empty one rather than failing.
            if (sharePointDomains is null) sharePointDomains = Enumerable.Empty<SharePointDomain>();
            ObservableDomains = new ObservableCollection<SharePointDomain>(sharePointDomains);
            // These assignments happen before the subscription below, so their notifications start
            // no loading.
            SelectedDomain = selectedDomain;
            Visibility = visibility;
            DomainIsEditable = domainIsEditable;

            // From here on, every raised property name, including those raised by this class's own
            // setters, reaches SelectedItemOnPropertyChanged.
            PropertyChanged += SelectedItemOnPropertyChanged;
        }

        public Visibility Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value)
                    return;
                _visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }

        public bool DomainIsEditable
        {
            get => _domainIsEditable;
            set
            {
                if (_domainIsEditable == value)
                    return;
                _domainIsEditable = value;
                RaisePropertyChanged("DomainIsEditable");
            }
        }

        public ObservableCollection<SharePointDomain> ObservableDomains { get; }

        public SharePointDomain SelectedDomain
        {
            get => _selectedDomain;
            set
            {
                if (Equals(_selectedDomain, value))
                    return;
                _selectedDomain = value;
                // Each name raised here reaches the handler separately, so one domain change can
                // start several overlapping updates, one per level.
                RaisePropertyChanged("SelectedSite");
                RaisePropertyChanged("SelectedLibrary");
                RaisePropertyChanged("SelectedFolder");
                RaisePropertyChanged("SelectedDomain");
            }
        }

        public SharePointSite SelectedSite
        {
            // Null when no domain is selected.
            get => SelectedDomain?.SelectedChild;
            set
            {
                if (Equals(SelectedSite, value))
                    return;
                // Without a domain, the value is not stored anywhere, but the notifications below
                // are still raised.
                if (SelectedDomain != null)
                    SelectedDomain.SelectedChild = value;
                RaisePropertyChanged("SelectedLibrary");
                RaisePropertyChanged("SelectedFolder");
                RaisePropertyChanged("SelectedSite");
            }
        }

        public SharePointLibrary SelectedLibrary
        {
            // Null whenever the site, or the domain above it, is missing.
            get => SelectedSite?.SelectedChild;
            set
            {
                if (Equals(SelectedLibrary, value))
                    return;
                if (SelectedSite != null)
                    SelectedSite.SelectedChild = value;
                RaisePropertyChanged("SelectedFolder");
                RaisePropertyChanged("SelectedLibrary");
            }
        }

        public SharePointFolder SelectedFolder
        {
            // Null whenever any level above the folder is missing.
            get => SelectedLibrary?.SelectedChild;
            set
            {
                if (Equals(SelectedFolder, value))
                    return;
                if (SelectedLibrary != null)
                    SelectedLibrary.SelectedChild = value;
                RaisePropertyChanged("SelectedFolder");
            }
        }

        /// <summary>
        /// Write-only and fed with a typed host name. A blank value, or a host already in the list
        /// (exact, case-sensitive match on Host), is ignored. Otherwise a new domain is added and
        /// selected, and through the handler that selection triggers authentication.
        /// </summary>
        public string NewDomainValue
        {
            set
            {
                if (String.IsNullOrWhiteSpace(value) ||
                    ObservableDomains.Select(domain => domain.Host).Contains(value))
                    return;

                var newDomain = new SharePointDomain(value);
                ObservableDomains.Add(newDomain);
                SelectedDomain = newDomain;
            }
        }

        public string NewSiteValue
        {
            set
            {
                // Duplicates are detected by comparing each site's ToString() with the typed
                // value.
                if (SelectedDomain is null || String.IsNullOrWhiteSpace(value) ||
                    SelectedDomain.Children.Select(site => site.ToString()).Contains(value))
                    return;

                // AddChild returns the new site, which then becomes the selection.
                SelectedSite = SelectedDomain.AddChild(value);
            }
        }

        public string NewLibraryValue
        {
            set
            {
                if (SelectedSite is null || String.IsNullOrWhiteSpace(value) ||
                    SelectedSite.Children.Select(library => library.ToString()).Contains(value))
                    return;

                SelectedLibrary = SelectedSite.AddChild(value);
            }
        }

        public string NewFolderValue
        {
            set
            {
                if (SelectedLibrary is null || String.IsNullOrWhiteSpace(value) ||
                    SelectedLibrary.Children.Select(folder => folder.ToString()).Contains(value))
                    return;

                SelectedFolder = SelectedLibrary.AddChild(value);
            }
        }

        /// <summary>
        /// Set only by the handler. Changes to it are ignored there, so setting it does not
        /// re-enter the handler.
        /// </summary>
        public bool Initialized
        {
            get => _initialized;
            private set
            {
                if (_initialized == value)
                    return;

                _initialized = value;
                RaisePropertyChanged(nameof(Initialized));
            }
        }

        public bool Initializing
        {
            get => _initializing;
            private set
            {
                if (_initializing == value)
                    return;

                _initializing = value;
                RaisePropertyChanged(nameof(Initializing));
            }
        }

        /// <summary>
        /// Changes are ignored while the control is not visible. The first qualifying change runs a
        /// full load, whatever property actually changed. Initialized becomes true even if that
        /// load throws, so a failed first load is not repeated as a full load. While the first load
        /// is still running, Initializing is true, so further changes take the else branch and run
        /// alongside it.
        /// </summary>
        private async void SelectedItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Visibility != Visibility.Visible || e.PropertyName == "Initializing" || e.PropertyName == "Initialized")
                return;

            if (!Initialized && !Initializing)
            {
                try
                {
                    Initializing = true;
                    await UpdateAllPropertiesAsync();
                }
                finally
                {
                    Initializing = false;
                    Initialized = true;
                }
            }
            else
            {
                await UpdatePropertiesAsync(e.PropertyName);
            }
        }

        internal async Task UpdateAllPropertiesAsync()
        {
            // "Visibility" is used as a sentinel because it matches all three branches of
            // UpdatePropertiesAsync.
            await UpdatePropertiesAsync("Visibility");
        }

        /// <summary>
        /// The branches handle the domain, site and library levels in that order, and a return in
        /// an earlier branch skips the later ones. Traced with "Visibility": authenticate the
        /// domain if needed and load its sites, then pick the first site if none is selected. Next,
        /// load that site's libraries and pick the first, then load the library's folders and pick
        /// the first. Each automatic pick raises notifications that the handler turns into further
        /// incremental updates.
        /// </summary>
        internal async Task UpdatePropertiesAsync(string propertyName)
        {
            if (propertyName == "SelectedDomain" || propertyName == "Visibility")
            {
                var domain = SelectedDomain;
                if (domain is null)
                    return;
                if (!domain.IsUserAuthenticated)
                {
                    await AuthenticateUserAsync(domain);
                    // The user may have chosen another domain while authentication was awaited. In
                    // that case this now-stale update stops.
                    if (domain != SelectedDomain)
                        return;
                }
                // Authentication may have been skipped (another one in progress, or no factory) or
                // may have failed, so the state is checked again.
                if (!domain.IsUserAuthenticated)
                    return;
                await RefreshSharePointSitesAsync(domain);
                // A site is auto-selected only if the domain is still current and no site has been
                // chosen yet.
                if (domain == SelectedDomain && SelectedSite is null)
                    SelectedSite = domain.Children.FirstOrDefault();
            }

            if (propertyName == "SelectedSite" || propertyName == "Visibility")
            {
                var site = SelectedSite;
                if (site is null)
                    return;
                // Sites and libraries are never authenticated here, so an unauthenticated one
                // simply ends the update.
                if (!site.IsUserAuthenticated)
                    return;
                await RefreshSharePointLibrariesAsync(site);
                // As above, a library is auto-picked only for the still-current site when none is
                // selected.
                if (site == SelectedSite && SelectedLibrary is null)
                    SelectedLibrary = site.Children.FirstOrDefault();
            }

            if (propertyName == "SelectedLibrary" || propertyName == "Visibility")
            {
                var library = SelectedLibrary;
                if (library is null)
                    return;
                if (!library.IsUserAuthenticated)
                    return;
                await RefreshSharePointFoldersAsync(library);
                if (library == SelectedLibrary && SelectedFolder is null)
                    SelectedFolder = library.Children.FirstOrDefault();
            }
        }

        /// <summary>
        /// Static, so the flag is shared by all instances. While any instance is authenticating,
        /// every other call returns immediately and leaves its domain unauthenticated.
        /// </summary>
        private static bool _authenticating;
        private SharePointDomain _selectedDomain;
        private bool _initialized;
        private Visibility _visibility;
        private bool _domainIsEditable;
        private bool _initializing;

        private async Task AuthenticateUserAsync(SharePointDomain domain)
        {
            if (_authenticating || _authenticationProviderFactory is null)
                return;

            _authenticating = true;
            try
            {
                if (!domain.IsUserAuthenticated)
                    await domain.AuthenticateUserAsync(_authenticationProviderFactory, null);
            }
            catch (Exception ex)
            {
                // On failure, the error is logged and the user is asked whether to drop the host
                // from the list.
                var message = "Active Directory authentication failed for '" + domain.Host + "'.";
                Log.Error(message, ex);
                message += Environment.NewLine + Environment.NewLine + "Do you want to remove '" + domain.Host + "' from the list?";
                if (_messageBoxService.ShowMessage(message, _messageBoxCaption,
                    MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                {
                    ObservableDomains.Remove(domain);
                }
                // The selection is cleared whether or not the domain was removed. The caller's
                // domain != SelectedDomain check then ends its update, and the update started by
                // this notification finds no domain and stops.
                SelectedDomain = null;
            }
            finally
            {
                // Cleared in finally, so a failed or cancelled attempt never blocks later ones.
                _authenticating = false;
            }
        }

        /// <summary>
        /// Errors are logged as warnings and swallowed. The caller then goes on with whatever
        /// children the domain already holds, which may be none, leaving no site to pick.
        /// </summary>
        private static async Task RefreshSharePointSitesAsync(SharePointDomain domain)
        {
            try
            {
                if (domain.IsUserAuthenticated)
                    await domain.RefreshChildrenAsync();
            }
            catch (Exception ex)
            {
                Log.Warn($"Could not determine sites of domain '{domain.Uri}'.", ex);
            }
        }

        /// <summary>
        /// Same policy as for sites: failures are logged and the existing library list is kept.
        /// </summary>
        private static async Task RefreshSharePointLibrariesAsync(SharePointSite site)
        {
            try
            {
                if (site.IsUserAuthenticated)
                    await site.RefreshChildrenAsync();
            }
            catch (Exception ex)
            {
                Log.Warn($"Could not determine libraries of site '{site.Uri}'.", ex);
            }
        }

        /// <summary>
        /// Same policy again: a failed folder refresh is logged and the update carries on.
        /// </summary>
        private static async Task RefreshSharePointFoldersAsync(SharePointLibrary library)
        {
            try
            {
                if (library.IsUserAuthenticated)
                    await library.RefreshChildrenAsync();
            }
            catch (Exception ex)
            {
                Log.Warn($"Could not determine folders of SharePoint library '{library.Uri}'.", ex);
            }
        }
    }
}
