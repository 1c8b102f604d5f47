/*
 * Drives the document properties dialog, with one tab per TabItemViewModel and each tab owning its
 * own grid view model. Mode picks the title, the OK text and when OK is enabled. Select mode needs
 * at least one selected row in the shown tab; Edit mode needs any tab to be dirty. The load
 * command selects the first tab. OK and Cancel close the window passed as the command parameter
 * and then set DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Autofac.Features.Indexed;
using QualeVex.Core.Windows;
using QualeVex.OpenXml.DocProperties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace QualeVex.Core.Views.DocPropertiesDialog
{
    internal class DocPropertiesDialogViewModel : ViewModelBase, ICustomXmlElementsSelector
    {
        TabItemViewModel _selectedTabItem;
        bool _dialogResult;

        /// <summary>
        /// Builds Select mode with three empty tabs.
        /// </summary>
        public DocPropertiesDialogViewModel()
            : this(DocPropertiesDialogMode.Select, GetDefaultViewModels())
        {
        }

        public DocPropertiesDialogViewModel(
            DocPropertiesDialogMode mode,
            IEnumerable<TabItemViewModel> tabItemViewModels)
        {
            if (tabItemViewModels == null)
            {
                throw new ArgumentNullException(nameof(tabItemViewModels));
            }

            this.Mode = mode;
            // The given sequence is copied into the tab collection.
            this.TabItems = new ObservableCollection<TabItemViewModel>(tabItemViewModels);

            this.OnLoadCommand = new RelayCommand<ICloseable>(this.OnLoadExecute);
            this.OkCommand = new RelayCommand<ICloseable>(this.OnOkExecute, this.OkCanExecute);
            this.CancelCommand = new RelayCommand<ICloseable>(this.OnCancelExecute);
        }

        /// <summary>
        /// The default tabs set only a header and an empty grid; Name stays null.
        /// </summary>
        static IEnumerable<TabItemViewModel> GetDefaultViewModels()
        {
            return new List<TabItemViewModel>
            {
                new TabItemViewModel
                {
                    Header = "General Properties",
                    CustomXmlElementsViewModel = new CustomXmlElementsViewModel()
                },
                new TabItemViewModel
                {
                    Header = "Tabular Form Properties",
                    CustomXmlElementsViewModel = new CustomXmlElementsViewModel()
                },
                new TabItemViewModel
                {
                    Header = "Template Properties",
                    CustomXmlElementsViewModel = new CustomXmlElementsViewModel()
                }
            };
    }

    public ObservableCollection<TabItemViewModel> TabItems { get; }

        public TabItemViewModel SelectedTabItem
        {
            get => this._selectedTabItem;

            set
            {
                if (Equals(this._selectedTabItem, value))
                {
                    return;
                }

                this._selectedTabItem = value;
                // SelectedCustomXmlElements depends on the tab, so it is notified too.
                this.RaisePropertyChanged(nameof(this.SelectedCustomXmlElements));
                this.RaisePropertyChanged(nameof(this.SelectedTabItem));
            }
        }

        /// <summary>
        /// Reads only the shown tab's selection; with no tab selected it gives an empty sequence.
        /// </summary>
        public IEnumerable<CustomXmlElement> SelectedCustomXmlElements => this.SelectedTabItem?.CustomXmlElementsViewModel.SelectedCustomXmlElements ?? Enumerable.Empty<CustomXmlElement>();

        public bool DialogResult
        {
            get => this._dialogResult;
            private set
            {
                if (this._dialogResult == value)
                {
                    return;
                }

                this._dialogResult = value;
                this.RaisePropertyChanged();
            }
        }

        public DocPropertiesDialogMode Mode { get; }

        public string Title
        {
            get
            {
                // Every mode other than Select gets the edit wording; OkButtonText below follows
                // the same rule.
                switch (this.Mode)
                {
                    case DocPropertiesDialogMode.Select:
                        return "Select One or More Content Controls to be Inserted into Document";
                    default:
                        return "Edit Document Properties";
                }
            }
        }

        public string OkButtonText
        {
            get
            {
                switch (this.Mode)
                {
                    case DocPropertiesDialogMode.Select:
                        return "Insert into Document";
                    default:
                        return "Apply Changes";
                }
            }
        }

        public ICommand OnLoadCommand { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Run when the window has loaded: the first tab is selected unless one already is, so
        /// the selection and OK read the rows of the tab that is shown.
        /// </summary>
        void OnLoadExecute(ICloseable window)
        {
            if (this.SelectedTabItem == null)
            {
                this.SelectedTabItem = this.TabItems.FirstOrDefault();
            }
        }

        void OnOkExecute(ICloseable window)
        {
            // The window may be null; DialogResult is set after Close returns.
            window?.Close();
            this.DialogResult = true;
        }

        bool OkCanExecute(ICloseable window)
        {
            // Example: in Edit mode, moving a row in a tab that is not shown still marks that tab
            // dirty and enables OK. The window parameter is not used.
            switch (this.Mode)
            {
                case DocPropertiesDialogMode.Select:
                    return this.SelectedCustomXmlElements.Any();
                case DocPropertiesDialogMode.Edit:
                    return this.TabItems.Any(tabItem => tabItem.CustomXmlElementsViewModel.IsDirty);
                default:
                    return false;
            }
        }

        void OnCancelExecute(ICloseable window)
        {
            window?.Close();
            // DialogResult starts false, so cancelling without an earlier OK raises no change.
            this.DialogResult = false;
        }
    }
}
