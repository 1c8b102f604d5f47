/*
 * Backs the negotiation tracker dialog with a party choice, a tracker type, and source and output
 * folder paths, all seeded from the settings passed in. A single XName records which party's
 * documents count as originals. Two boolean views and the opposite revised tag are derived from
 * it, so setting either boolean moves the shared tag and notifies all of them. Browse commands
 * fill the folder paths through the folder dialog service. OK is enabled only when both folders
 * exist, and the service reads the properties back after the modal dialog ends.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Xml.Linq;
using QualeVex.AppData.Common.Service;
using QualeVex.Core.Views.Implementation;
using QualeVex.OpenXml.DocProperties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace QualeVex.Core.Views.NegotiationTrackerDialog
{
    internal class NegotiationTrackerDialogViewModel : ViewModelBase, INegotiationTrackerDialogResult
    {
        private readonly IFolderDialogService _folderDialogService;
        private bool _dialogResult;
        /// <summary>
        /// Holds DP.firstParty or DP.secondParty once the settings constructor has run. The
        /// parameterless constructor leaves it null.
        /// </summary>
        private XName? _originalPartyTag;
        private NegotiationTrackerType _negotiationTrackerType;
        private string? _negotiationTrackerSourceFolderPath;
        private string? _negotiationTrackerOutputFolderPath;

        public string Title { get; } = "Create NegotiationTracker";

        /// <summary>
        /// Sets only the folder service; the party tag, the paths and the commands stay unset.
        /// </summary>
        public NegotiationTrackerDialogViewModel()
        {
            _folderDialogService = new FolderDialogService();
        }

        public NegotiationTrackerDialogViewModel(ICommonSettings commonSettings, IFolderDialogService folderDialogService)
        {
            if (commonSettings == null)
                throw new ArgumentNullException(nameof(commonSettings));
            _folderDialogService = folderDialogService ?? throw new ArgumentNullException(nameof(folderDialogService));
            // Example: a settings flag of true gives OriginalPartyTag firstParty, RevisedPartyTag
            // secondParty, UseFirstPartyOriginals true and UseSecondPartyOriginals false.
            OriginalPartyTag = (commonSettings.NegotiationTrackerUsesFirstPartyOriginals) ? DP.firstParty : DP.secondParty;
            NegotiationTrackerType = commonSettings.NegotiationTrackerType;
            NegotiationTrackerSourceFolderPath = commonSettings.NegotiationTrackerSourceFolderPath;
            NegotiationTrackerOutputFolderPath = commonSettings.NegotiationTrackerOutputFolderPath;

            BrowseForNegotiationTrackerSourceFolderPath = new RelayCommand(OnBrowseForNegotiationTrackerSourceFolderPath);
            BrowseForNegotiationTrackerOutputFolderPath = new RelayCommand(OnBrowseForNegotiationTrackerOutputFolderPath);
            OkCommand = new RelayCommand<ICloseable>(OnOkExecute, OnOkCanExecute);
            CancelCommand = new RelayCommand<ICloseable>(OnCancelExecute);
        }

        public bool UseFirstPartyOriginals
        {
            get => OriginalPartyTag == DP.firstParty;
            set
            {
                // Setting this to false moves the tag to the second party, so the two booleans
                // stay opposite to each other.
                if (UseFirstPartyOriginals == value)
                    return;
                OriginalPartyTag = value ? DP.firstParty : DP.secondParty;
                RaisePropertyChanged(nameof(UseFirstPartyOriginals));
            }
        }

        public bool UseSecondPartyOriginals
        {
            get => OriginalPartyTag == DP.secondParty;
            set
            {
                if (UseSecondPartyOriginals == value)
                    return;
                OriginalPartyTag = value ? DP.secondParty : DP.firstParty;
                RaisePropertyChanged(nameof(UseSecondPartyOriginals));
            }
        }

        public bool DialogResult
        {
            get => _dialogResult;
            private set
            {
                if (_dialogResult == value)
                    return;
                _dialogResult = value;
                RaisePropertyChanged(nameof(DialogResult));
            }
        }

        public XName OriginalPartyTag
        {
            get => _originalPartyTag!;
            private set
            {
                // XName instances are atomized, so == compares names. On a change, all four
                // dependent properties are notified, which keeps both booleans and RevisedPartyTag
                // in step for the bindings.
                if (_originalPartyTag == value)
                    return;
                _originalPartyTag = value;
                RaisePropertyChanged(nameof(UseFirstPartyOriginals));
                RaisePropertyChanged(nameof(UseSecondPartyOriginals));
                RaisePropertyChanged(nameof(RevisedPartyTag));
                RaisePropertyChanged(nameof(OriginalPartyTag));
            }
        }

        /// <summary>
        /// The opposite of OriginalPartyTag: firstParty maps to secondParty, and anything else maps
        /// to firstParty.
        /// </summary>
        public XName RevisedPartyTag => OriginalPartyTag == DP.firstParty ? DP.secondParty : DP.firstParty;

        public NegotiationTrackerType NegotiationTrackerType
        {
            get => _negotiationTrackerType;
            set
            {
                if (_negotiationTrackerType == value)
                    return;
                _negotiationTrackerType = value;
                RaisePropertyChanged(nameof(NegotiationTrackerType));
            }
        }

        public string? NegotiationTrackerSourceFolderPath
        {
            get => _negotiationTrackerSourceFolderPath;
            set
            {
                if (string.Equals(_negotiationTrackerSourceFolderPath, value, StringComparison.Ordinal))
                    return;
                _negotiationTrackerSourceFolderPath = value;
                RaisePropertyChanged(nameof(NegotiationTrackerSourceFolderPath));
            }
        }

        public string? NegotiationTrackerOutputFolderPath
        {
            get => _negotiationTrackerOutputFolderPath;
            set
            {
                if (string.Equals(_negotiationTrackerOutputFolderPath, value, StringComparison.Ordinal))
                    return;
                _negotiationTrackerOutputFolderPath = value;
                RaisePropertyChanged(nameof(NegotiationTrackerOutputFolderPath));
            }
        }

        public ICommand BrowseForNegotiationTrackerSourceFolderPath { get; }
        public ICommand BrowseForNegotiationTrackerOutputFolderPath { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        private void OnBrowseForNegotiationTrackerSourceFolderPath()
        {
            var path = _folderDialogService.GetFolderName("Select Source Documents Folder",
                NegotiationTrackerSourceFolderPath, false);
            // A null path leaves both the source and output paths unchanged.
            if (path != null)
            {
                NegotiationTrackerSourceFolderPath = path;
                // GetDirectoryName returns null for a root such as C:\, and in that case the root
                // itself serves as the parent.
                var parentFolderPath = Path.GetDirectoryName(path) ?? path;
                // The output path follows the parent of the chosen source unless the output is
                // already set and is a plain string prefix of that parent. Example: the source
                // C:\Deals\Acme\Drafts gives the parent C:\Deals\Acme. An output of C:\Deals is
                // kept, while an output of D:\Out is replaced by C:\Deals\Acme.
                if (string.IsNullOrEmpty(NegotiationTrackerOutputFolderPath) ||
                    !parentFolderPath.StartsWith(NegotiationTrackerOutputFolderPath))
                    NegotiationTrackerOutputFolderPath = parentFolderPath;
            }
        }

        private void OnBrowseForNegotiationTrackerOutputFolderPath()
        {
            // The output browser starts at the current output folder, or at the source folder when
            // no output is set yet.
            var initialDirectory = string.IsNullOrEmpty(NegotiationTrackerOutputFolderPath)
                ? NegotiationTrackerSourceFolderPath
                : NegotiationTrackerOutputFolderPath;
            var path = _folderDialogService.GetFolderName("Select NegotiationTracker Output Folder", initialDirectory,
                true);
            if (path != null)
                NegotiationTrackerOutputFolderPath = path;
        }

        /// <summary>
        /// Closes the window before setting DialogResult. The service reads the result only after
        /// the modal call returns, which happens once this handler has finished.
        /// </summary>
        private void OnOkExecute(ICloseable? window)
        {
            window?.Close();
            DialogResult = true;
        }

        /// <summary>
        /// OK stays disabled until both paths name existing folders. Directory.Exists returns false
        /// for null or empty paths.
        /// </summary>
        private bool OnOkCanExecute(ICloseable? window)
        {
            return Directory.Exists(NegotiationTrackerSourceFolderPath) &&
                   Directory.Exists(NegotiationTrackerOutputFolderPath);
        }

        /// <summary>
        /// Cancel records false, so the service neither saves settings nor returns a result.
        /// </summary>
        private void OnCancelExecute(ICloseable? window)
        {
            window?.Close();
            DialogResult = false;
        }

    }
}
